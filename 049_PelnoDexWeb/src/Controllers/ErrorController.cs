/*
 * Builds an HTML error page for an exception and the request that raised it, outside the normal
 * MVC pipeline. RenderViewToString copies the query string, cookies and headers into dictionaries
 * and gathers client and session details through GetInfoCollection. It then creates an
 * ErrorController by hand, gives it a ControllerContext with route values for Error/ErrorPage, and
 * renders the Razor view into a string. GetSource and HtmlEncodeAndReplaceLineBreaks build HTML
 * fragments, and the Mail helpers write padded plain-text lines and section titles into a
 * StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using PelnoDex.Web.Controllers.Generic;
using PelnoDex.Web.Models.Error;
using System.Web.Routing;
using System.IO;
using System.Web;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Base;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Web.Controllers
{
    /// <summary>
    /// When custom errors are enabled, exceptions from this controller's own actions go through
    /// MVC's HandleError filter.
    /// </summary>
    [System.Web.Mvc.HandleError()]
    public class ErrorController : Controller
    {
        /// <summary>
        /// Only one level of InnerException is unwrapped: for an exception wrapping B, which wraps
        /// C, the details describe B, and an exception with no inner one is described itself.
        /// </summary>
        public static string RenderViewToString(HttpContext context, Exception exception)
        {
            Exception innerException = exception.InnerException ?? exception;
            var detailsProvider = new ExceptionDetailsProvider();

            var requestQuery = context.Request;
            var queryDictionary = new Dictionary<string, string>();
            for (var queryIndex = 0; queryIndex < requestQuery.QueryString.Count; queryIndex++)
            {
                var key = requestQuery.QueryString.GetKey(queryIndex);
                if (!key.IsEmpty())
                {
                    queryDictionary.Add(key, requestQuery.QueryString.Get(queryIndex));
                }
            }

            var cookiesDictionary = new Dictionary<string, string>();
            for (int cookieIndex = 0; cookieIndex < requestQuery.Cookies.Count; cookieIndex++)
            {
                // Duplicate cookie names in a request overwrite the earlier entry, so the last
                // value is shown.
                cookiesDictionary[requestQuery.Cookies.GetKey(cookieIndex)] = requestQuery.Cookies.Get(cookieIndex).Value;
            }

            var headerDictionary = new Dictionary<string, string>();
            for (int headerIndex = 0; headerIndex < requestQuery.Headers.Count; headerIndex++)
            {
                headerDictionary.Add(requestQuery.Headers.GetKey(headerIndex), requestQuery.Headers.Get(headerIndex));
            }

            //Informações do erro

            var controller = new ErrorController();
            // This controller is not created by MVC; the same instance renders the view below once
            // it has a ControllerContext.
            var infos = controller.GetInfoCollection(context);

            var model = new ErrorPageModel()
            {
                ErrorDetails = detailsProvider.GetDetails(innerException),
                Infos = infos,
                Query = queryDictionary,
                Cookies = cookiesDictionary,
                Headers = headerDictionary
            };

            var rd = new RouteData();
            rd.Values.Add("controller", "Error");
            rd.Values.Add("action", "ErrorPage");

            // Must be set before rendering, because RenderRazorViewToString passes
            // ControllerContext to the view engine and to the ViewContext.
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(context), rd, controller);

            return controller.RenderRazorViewToString("~/Views/Error/ErrorPage.cshtml", model);
        }

        /// <summary>
        /// Renders a view with the given model into a string instead of the response;
        /// ControllerContext must already be set.
        /// </summary>
        public string RenderRazorViewToString(string viewName, object model)
        {
            ViewData.Model = model;
            using (var sw = new StringWriter())
            {
                // The view is looked up as a partial view, so no _ViewStart layout is applied.
                var viewResult = ViewEngines.Engines.FindPartialView(ControllerContext, viewName);
                var viewContext = new ViewContext(ControllerContext, viewResult.View, ViewData, TempData, sw);
                viewResult.View.Render(viewContext, sw);
                viewResult.ViewEngine.ReleaseView(ControllerContext, viewResult.View);
                return sw.GetStringBuilder().ToString();
            }
        }

        /// <summary>
        /// Each entry is added only when its value is present, except the version line, which is
        /// always added.
        /// </summary>
        private Dictionary<string, string> GetInfoCollection(HttpContext context)
        {
            var collection = new Dictionary<string, string>();
            var ipAddress = this.GetIPAddress(context.Request);
            if (!ipAddress.IsEmpty())
            {
                collection.Add("Endereço IP", ipAddress);
            }
            var browser = GetUserEnvironment(context.Request);
            if (!browser.IsEmpty())
            {
                collection.Add("Browser", browser);
            }
            if (!context.Request.UserAgent.IsEmpty())
            {
                collection.Add("Ambiente", context.Request.UserAgent);
            }

            // Session can be null at some pipeline stages, so the logged-in user and company are
            // read only when it exists.
            if (context.Session != null)
            {
                var usuarioLogado = PageUtils.TryGetUsuarioLogado(context.Session);
                if (usuarioLogado != null)
                {
                    collection.Add("Usuário", string.Format("{0} - {1}", usuarioLogado.Id, usuarioLogado.Nome));
                }
                var empresaLogada = PageUtils.TryGetEmpresaLogada(context.Session);
                if (empresaLogada != null)
                {
                    // The null-conditional chain leaves the name blank when the company has no
                    // legal-person or person record, giving for example "7 - ".
                    collection.Add("Empresa", string.Format("{0} - {1}", empresaLogada.Id, empresaLogada.PessoaJuridica?.Pessoa?.NomeRazao));
                }
            }

            collection.Add("Versão Veltatec", "1.2025.11.1");

            return collection;
        }

        /// <summary>
        /// Takes the first entry of the comma-separated X-Forwarded-For list, so "a, b" yields "a",
        /// untrimmed; without that header, REMOTE_ADDR is used.
        /// </summary>
        public string GetIPAddress(HttpRequest request)
        {
            var result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (!string.IsNullOrEmpty(result))
            {
                var ipAddresses = result.Split(',');
                if (ipAddresses.Length > 0)
                {
                    return ipAddresses[0];
                }
            }
            return request.ServerVariables["REMOTE_ADDR"];
        }

        public string GetUserEnvironment(HttpRequest request)
        {
            var browser = request.Browser;
            return string.Format("{0} {1}", browser.Browser, browser.Version);
        }

        public static string GetSource(string filePath, int lineNumber, int errorRange = 4)
        {
            if (File.Exists(filePath))
            {
                var source = new StringBuilder();
                using (var fileReader = File.OpenText(filePath))
                {
                    var currentLine = 1;
                    while (true)
                    {
                        var line = fileReader.ReadLine();
                        if (line == null)
                            break;

                        if (currentLine == lineNumber)
                            source.Append("<font color=red>");

                        // Prevent too much source to be added
                        if ((currentLine >= (lineNumber - errorRange)) && !(currentLine > (lineNumber + errorRange)))
                        {
                            source.Append(line);
                            if (!(currentLine == (lineNumber + errorRange)))
                            {
                                source.Append("<br>");
                            }
                        }

                        if (currentLine == lineNumber)
                            source.Append("</font>");

                        if (currentLine > (lineNumber + errorRange))
                            break;

                        currentLine++;
                    }
                }
                return source.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// CRLF pairs are split first so that each counts as one break, then any lone CR or LF is
        /// split. Each piece is HTML-encoded, and the pieces are joined with &lt;br /&gt; and a
        /// newline. For "a\r\nb\nc" this gives a, b and c separated by two breaks.
        /// </summary>
        public static string HtmlEncodeAndReplaceLineBreaks(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }
            return string.Join("<br />" + Environment.NewLine,
                    input.Split(new[] { "\r\n" }, StringSplitOptions.None)
                         .SelectMany(s => s.Split(new[] { '\r', '\n' }, StringSplitOptions.None))
                         .Select(x => HttpUtility.HtmlEncode(x)));
        }

        #region Mail

        /// <summary>
        /// Pads "name:" with dots up to 30 characters, then adds a space and the value. "Usuário"
        /// (7 characters) gets 23 dots, and names of 30 or more characters get none. With an empty
        /// name, only the value is written.
        /// </summary>
        public static void MailAppendLine(StringBuilder stringBuilder, string name, string value)
        {
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder();
            }
            var totalChars = 30;
            if (!name.IsEmpty())
            {
                stringBuilder.AppendLine(name + ":" + new string('.', Math.Max(0, totalChars - name.Length)) + " " + value);
            }
            else
            {
                stringBuilder.AppendLine(value);
            }
        }
        /// <summary>
        /// Writes two blank lines, a title line led by equals signs, and one more blank line to
        /// separate sections.
        /// </summary>
        public static void MailAppendTitle(StringBuilder stringBuilder, string title)
        {
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("============== " + title);
            stringBuilder.AppendLine();
        }

        #endregion
    }
}
