/*
 * Web API endpoints that print comandas on printers installed on the web server. One endpoint
 * lists those printers with the preferred printer first. The other prepares a FastReport report,
 * logs it and sends it to a named printer without a dialog. The constructor reads the company, the
 * user and the server utility from HttpContext.Current and has no exception handling, so it needs
 * a current context with a session.
 */
using Veltatec.Base.Utils;
using Newtonsoft.Json.Linq;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.MVC.Filters;
using PelnoDex.Web.Presentation.Cadastros.Impressora;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace PelnoDex.Web.MVC.Controllers
{
    [AuthenticationApiFilter]
    public class ImpressoraComandaController : System.Web.Http.ApiController
    {
        protected Domain.Entities.Cadastro.Tabelas.EmpresaVO Empresa { get; set; }
        protected Domain.Entities.Cadastro.Seguranca.UsuarioVO Usuario { get; set; }
        protected HttpServerUtility HttpServerUtility { get; set; }

        public ImpressoraComandaController()
        {
            Empresa = PageUtils.GetEmpresaLogada(HttpContext.Current.Session);
            Usuario = PageUtils.GetUsuarioLogado(HttpContext.Current.Session);
            HttpServerUtility = HttpContext.Current.Server;
        }

        [HttpPost]
        public IHttpActionResult GetInstalledPrinters()
        {
            // The user's saved comanda printer path takes priority. If there is no saved
            // preference (a null VO or a null Caminho), the server's default printer name from a
            // new PrinterSettings is used.
            ImpressoraComandaVO impressoraComandaVO = PreferenciaUsuarioComandaBusiness.GetImpressoraPadraoComanda(PageUtils.GetEmpresaLogada(HttpContext.Current.Session), Usuario);
            List<string> printers = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
            PrinterSettings settings = new PrinterSettings();
            string impressoraPadrao = impressoraComandaVO?.Caminho ?? settings.PrinterName;

            // This moves the chosen printer to index 0, so [A, B, C] with default B becomes [B, A,
            // C]. If the printer is not installed, Remove does nothing and the printer is still
            // inserted first.
            if (!impressoraPadrao.IsEmpty())
            {
                printers.Remove(impressoraPadrao);
                printers.Insert(0, impressoraPadrao);
            }
            
            return Json(printers);
        }

        [HttpPost]
        public IHttpActionResult SendPrint(ImpressoraSendPrintPresentation impressoraSendPrintViewModel)
        {
            RelatorioVO relatorioVO = ReportUtils.GetRelatorio(impressoraSendPrintViewModel.RelatorioId, true);

            int relatorioID = relatorioVO.Id.ToInteger();
            Dictionary<string, ParameterItem> parameterItems = impressoraSendPrintViewModel.ParameterDictionary;
            string orderByString = impressoraSendPrintViewModel.OrderByString;
            string impressora = impressoraSendPrintViewModel.Impressora;

            FastReport.Report report = ReportUtils.GetReportPreparedFromWebApi(HttpServerUtility, Empresa, Usuario, relatorioVO, parameterItems, orderByString, true);

            string serializedParameters = ReportUtils.GetParameterDicitonarySerialized(parameterItems);
            // The log entry is inserted after the report is prepared and before printing is
            // attempted.
            ReportLogUtils.InsertReportLog(Empresa.Id.ToDouble(), Usuario.Id.ToDouble(), relatorioID, null, relatorioVO.Path, relatorioVO.IsMatricial, serializedParameters, impressora, null);

            using (report)
            {
                report.PrintSettings.Printer = impressora;
                // With the dialog off, PrintPrepared prints straight to the named printer on the
                // server. The using block disposes the report afterwards.
                report.PrintSettings.ShowDialog = false;
                report.PrintPrepared();
            }

            // Any exception from the steps above propagates to the caller instead of producing
            // this response.
            return Json("OK");
        }
    }
}
