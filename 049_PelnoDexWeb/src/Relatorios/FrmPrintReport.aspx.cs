/*
 * Builds FastReport reports from an encrypted JSON payload and sends them to the browser. The
 * payload maps each report id to its parameters. Each report is prepared through ReportUtils,
 * using a copy of the query string rewritten for that one report. With an export parameter, the
 * viewer writes HTML, Excel, text or PDF. Otherwise all reports go out as PDF, the print is
 * logged, and for dot-matrix reports the user is told and the parent container is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using Veltatec.Base.Utils;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using FastReport.Web;
using PelnoDex.Business.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Web.UI.Utils;
using System.Collections.Specialized;

namespace PelnoDex.Web.Relatorios
{
    public partial class FrmPrintReport : WPReport
    {
        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Page.Header.Controls.Add(new LiteralControl(@"
                <script src=""" + ControlUtils.ResolveUrl(this.Page, "~/Scripts/jquery.min.js", "") + @"""></script>
                <script src=""" + ControlUtils.ResolveUrl(this.Page, "~/Scripts/PScript.1.2025.11.1.js", "") + @"""></script>
                <script src=""" + ControlUtils.ResolveUrl(this.Page, "~/Scripts/ExtHelper.1.2025.11.1.js", "") + @"""></script>
            "));

            List<FastReport.Report> reportList = new List<FastReport.Report>();

            if (Request.QueryString.Count > 0)
            {
                try
                {
                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                    var empLogada = PageUtils.GetEmpresaLogada(Page);
                    // This top-level ReportId is used later for the dot-matrix lookup and the log;
                    // the per-report ids come from the payload keys.
                    var reportId = ConvertibleUtils.ToDouble(Request.QueryString["ReportId"]);
                    var strParameters = EncryptUtils.Decrypt(Request.QueryString["Parameters"]);
                    String reportUID = null;

                    var ser = new JavaScriptSerializer();
                    // The serializer's default JSON length limit is lifted so large parameter
                    // payloads still deserialize.
                    ser.MaxJsonLength = int.MaxValue;
                    // The outer key is a report id, and the inner dictionary maps parameter names
                    // to ParameterItem objects whose Value is read below.
                    var reportParametersList = ser.Deserialize<Dictionary<string, Dictionary<string, ParameterItem>>>(strParameters);

                    // A copy is needed because Request.QueryString cannot be modified. Each pass
                    // overwrites ReportId and Parameters, so GetReportPrepared sees only the
                    // current report and its re-encrypted parameters.
                    NameValueCollection queryStringParameters = new NameValueCollection(this.Request.QueryString);
                    foreach (var reportParameters in reportParametersList)
                    {
                        var currentParameters = reportParameters.Value;
                        queryStringParameters["ReportId"] = reportParameters.Key;
                        queryStringParameters["Parameters"] = EncryptUtils.Encrypt(ser.Serialize(reportParameters.Value));

                        ReportArgs args = new ReportArgs(Server);
                        args.UsuarioLogadoId = usuarioLogado.Id.ToString();
                        args.EmpresaLogadaId = empLogada.Id.ToString();

                        //Caso tenha a opção de EmpresaId, ela é priorizada, a app poderá enviar as empresas selecionadas pelo usuário mesmo com os parâmetros ocultos.
                        if (currentParameters.ContainsKey("cEmpresa"))
                        {
                            args.EmpresaLogadaId = currentParameters["cEmpresa"].Value;
                        }

                        // If one report fails to prepare, the whole batch stops: the exception
                        // goes to the catch at the end.
                        var rep = ReportUtils.GetReportPrepared(queryStringParameters, args, true);
                        if (rep == null)
                        {
                            throw new Exception("O arquivo do relatório " + args.ReportId + " inexistente.");
                        }

                        reportList.Add(rep);

                        // The parameters are flattened to a name-to-value dictionary. reportUID is
                        // reassigned on each pass, so only the last report's parameters are kept
                        // for the log.
                        var dictParemeters =
                            currentParameters
                            .Select(x => new { Key = x.Key, Value = x.Value.Value })
                            .ToDictionary(x => x.Key, x => x.Value);
                        reportUID = Ext.Net.JSON.Serialize(dictParemeters);
                    }

                    // The viewer gets a report only when exactly one was prepared; the PDF path
                    // receives the whole list instead.
                    if (reportList.Count == 1)
                    {
                        this.reportViewer.Report = reportList.First();
                    }

                    this.reportViewer.State = ReportState.Done;
                    // Any export value other than html, excel or txt falls through to PDF.
                    var export = Request["export"];
                    if (export != null)
                    {
                        switch (export)
                        {
                            case "html":
                                this.reportViewer.EmbedPictures = true;
                                this.reportViewer.ExportHtml(System.Web.HttpContext.Current, false, false);
                                break;
                            case "excel":
                                this.reportViewer.ExportExcel2007(System.Web.HttpContext.Current);
                                break;
                            case "txt":
                                this.reportViewer.ExportText(System.Web.HttpContext.Current);
                                break;
                            default:
                                this.reportViewer.ExportPdf(System.Web.HttpContext.Current, false, false, false);
                                break;
                        }
                    }
                    else
                    {
                        // If no entity is found, the report counts as not dot-matrix and no log
                        // entry is written.
                        var relatorioEntity = ReportUtils.GetRelatorio(ConvertibleUtils.ToInteger(reportId));
                        var isMatricial = relatorioEntity?.IsMatricial ?? false;
                        // A GUID is generated only for dot-matrix reports; PrintPdf returns the
                        // GUID that is then logged.
                        var guid = isMatricial ? FastReport.Web.WebUtils.GetGUID() : null;

                        guid = this.PrintPdf(reportList, guid);

                        if (relatorioEntity != null)
                        {
                            ReportLogUtils.InsertReportLog(ConvertibleUtils.ToDouble(empLogada.Id), ConvertibleUtils.ToDouble(usuarioLogado.Id), reportId, guid, relatorioEntity.Path, isMatricial, reportUID, null);
                        }

                        if (isMatricial)
                        {
                            // For dot-matrix output nothing is shown in the frame, so a message
                            // box confirms the print and the parent control is closed.
                            ControlUtils.Call(@"
                                " + ControlUtils.MessageBoxScript("Impressão enviada para impressora matricial.") + @";
                                " + ControlUtils.GetDestroyParentControl("parent") + @";
                            ");
                        }
                    }
                }
                catch (Exception error)
                {
                    ControlUtils.ShowApplicationError(error.Message);
                    // On any failure the parent container is closed after the error message.
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl("parent"));
                }
            }
        }

        /// <summary>
        /// Sends the list to ReportUtils.ExportPdf with the viewer and the current HTTP context,
        /// and returns the GUID that call produces.
        /// </summary>
        string PrintPdf(List<FastReport.Report> reportList, String guid)
        {
            return ReportUtils.ExportPdf(this.reportViewer, reportList, System.Web.HttpContext.Current, true, false, guid);
        }

        #endregion

        #region Métodos

        #endregion

        #region Seletores

        #endregion
    }
}
