using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Xunit;

// The pages run in an ASP.NET application domain made while the tests run: Mono's runtime was seen to
// crash when that domain is made while other tests run on other threads, so these run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelnoDex.Tests
{
    /// <summary>
    /// Runs a page for one GET inside an ASP.NET application domain (the page reads web
    /// configuration as it runs) and gives back the HTML it wrote. The application's bin folder is
    /// the test output folder; the ERP entities are mapped onto the test database there too.
    /// </summary>
    public class PaginaHost : MarshalByRefObject
    {
        private static PaginaHost host;

        public static string Executar<TPagina>(string url, params object[] args) where TPagina : Page
        {
            if (host == null)
            {
                // One folder per test output folder, kept between runs
                string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
                string raiz = Path.Combine(Path.GetTempPath(), "pelnodex-paginas-" + (uint)bin.GetHashCode());
                if (!Directory.Exists(Path.Combine(raiz, "bin")))
                {
                    Directory.CreateDirectory(raiz);
                    File.Copy("/etc/mono/4.5/web.config", Path.Combine(raiz, "web.config"), true);
                    using (var ln = System.Diagnostics.Process.Start("ln", $"-sfn \"{bin}\" \"{Path.Combine(raiz, "bin")}\""))
                        ln.WaitForExit();
                }
                host = (PaginaHost)ApplicationHost.CreateApplicationHost(typeof(PaginaHost), "/", raiz);
            }
            return host.ExecutarNoDominio(typeof(TPagina).AssemblyQualifiedName, url, args);
        }

        public string ExecutarNoDominio(string pagina, string url, object[] args)
        {
            BusinessFixture.Registrar();
            var html = new StringWriter();
            var context = new HttpContext(new SimpleWorkerRequest(url, "", html));
            HttpContext.Current = context;
            try
            {
                var page = (Page)Activator.CreateInstance(Type.GetType(pagina), args);
                page.ProcessRequest(context);
                context.Response.Flush();
            }
            catch (Exception ex)
            {
                // Not every exception crosses back to the test's domain
                throw new InvalidOperationException((ex.InnerException ?? ex).ToString());
            }
            return html.ToString();
        }

        public override object InitializeLifetimeService() => null;
    }
}
