/*
 * Base page that decrypts the query string into a dictionary and reads PageId during init. On the
 * first load it sets the title and client-side input behaviour. On every load it redirects to
 * login when the session has no user or company, and it reads MenuId. A digit-only menu id records
 * a menu favourite, and one of the form "R" plus digits records a report favourite; both happen
 * only on the first, non-postback request.
 */
namespace PelnoDex.Web.Gui.Web.Pages
{
	using System;
	using System.Collections.Generic;

	using PelnoDex.Business.Sistema;
	using PelnoDex.Common.Sistema;
	using PelnoDex.Core;
	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.Seguranca;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Sistema;
	using PelnoDex.Domain.Entities.Sistema.Relatorio;
	using PelnoDex.Web.Gui.Controls.Generic;
	using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.Util.Css;
    using PelnoDex.Web.UI.Utils;

    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Manager;

    using Ext.Net;

    using System.Text.RegularExpressions;

    public class WPGenerica : CustomPage
    {
        public const string QUERY_STRING_PAGE_ID = "PageId";
        public const string QUERY_STRING_MENU_ID = "MenuId";

        /// <summary>
        /// Holds decrypted values, while PageId and MenuId below are read from the raw query
        /// string.
        /// </summary>
        protected Dictionary<string, string> QueryStringParsed { get; set; }

        public virtual int PageId { get; set; }

        public virtual int? MenuId { get; set; }

        public virtual int? RelatorioId { get; set; }

        private void ParseQueryString()
        {
            if (QueryStringParsed == null)
            {
                QueryStringParsed = new Dictionary<string, string>();
            }

            // AllKeys can contain a null key for a value without a name, such as "?abc", and that
            // entry is skipped. A key already in the dictionary would make Add throw
            // ArgumentException.
            foreach (string key in Request.QueryString.AllKeys)
            {
                if (key != null)
                {
                    var value = EncryptUtils.Decrypt(Request.QueryString[key]);
                    QueryStringParsed.Add(key, value);
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ParseQueryString();

            // Runs after ParseQueryString, but converts the raw, undecrypted PageId value.
            if (!StringUtils.IsEmpty(Request.QueryString[QUERY_STRING_PAGE_ID]))
            {
                PageId = ConvertibleUtils.ToInteger(Request.QueryString[QUERY_STRING_PAGE_ID]);
            }
        }

        public void SetTitleVersion()
        {
            var versao = AssemblyUtils.GetFormattedVersion(null);
            // Produces the application name, " - " and the formatted assembly version.
            Title = GlobalObjetos.Sistema.ApplicationName + " - " + versao;
        }

        protected virtual void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitleVersion();
                CssUtils.AddChildPagesCss(this);
                AtivarTabulacaoDinamicaJQuery();
                DesabilitarAutocompleteGoogleChrome();
            }

            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

            // Example: an ApplicationPath of "/app/" is trimmed to "/app" and the login URL is
            // appended, then opened in the top frame with a trailing "/".
            var scriptLogin = string.Format("<script>window.open('{0}/','_top');</script>", Request.ApplicationPath.TrimEnd('/') + GlobalObjetos.Sistema.LoginUrl);

            // Only a first request with no authentication and an empty session gets the redirect
            // here; the next check applies to postbacks too.
            if (!IsPostBack && !Request.IsAuthenticated && Session.Count == 0)
            {
                Response.Write(scriptLogin);
                return;
            }

            if (empresa == null || usuario == null)
            {
                Response.Write(scriptLogin);
                return;
            }

            var menuId = "";
            if (!StringUtils.IsEmpty(Request.QueryString[QUERY_STRING_MENU_ID]))
            {
                menuId = FormaterUtils.FormatString(Request.QueryString[QUERY_STRING_MENU_ID]);
                // Only an all-digit menu id sets MenuId, so "42" gives 42 while "R12" leaves it
                // null.
                if (Regex.IsMatch(menuId, @"^\d+$"))
                {
                    MenuId = ConvertibleUtils.ToInteger(menuId);
                }
            }

            // MenuId is set before this return so postbacks still see it, but favourites are
            // counted only once, on the initial GET.
            if (IsPostBack)
            {
                return;
            }

            if (Regex.IsMatch(menuId, @"^\d+$"))
            {
                var menu = new MenuVO();
                menu.SetEntityId(MenuId);
                menu.MakeLoaded();
                FavoritosBusiness.ComputarFavoritos(usuario, menu);
            }

            if (Regex.IsMatch(menuId, @"^R\d+$"))
            {
                // Example: "R12" has its first character removed, giving RelatorioId 12.
                RelatorioId = ConvertibleUtils.ToInteger(menuId.Substring(1));
                var relatorio = new RelatorioVO();
                relatorio.SetEntityId(RelatorioId);
                relatorio.MakeLoaded();
                FavoritosBusiness.ComputarFavoritosRelatorio(usuario, relatorio);
            }
        }

        private static void AtivarTabulacaoDinamicaJQuery()
        {
            // Binds keyup on every non-button input to the client function tabByEnter, which must
            // be defined in the page scripts.
            ControlUtils.Call("$(':input:not(:button)').on('keyup', tabByEnter);");
        }

        private static void DesabilitarAutocompleteGoogleChrome()
        {
            // Only inputs already rendered when the script runs get these attributes.
            ControlUtils.Call("$(':input').attr('autocapitalize', 'none');");
            ControlUtils.Call("$(':input').attr('autocomplete', 'off');");
            ControlUtils.Call("$(':input').attr('autocorrect', 'off');");
        }
    }
}
