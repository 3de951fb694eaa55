/*
 * Loads FastReport templates from disk and prepares them for printing. The central LoadReport
 * overload opens the file and decides whether to graft the shared page header onto it. It then
 * calls AdjustReportConnectionsAndDataTables and resets the template's built-in parameters from
 * the report record, user and company. The other overloads resolve the "Rpt" folder or push
 * caller-supplied values on top of that result. AddAutoHeader must run before the adjustment step,
 * because the adjustment takes the header report's first table and attaches it to the main
 * report's connections. ReportToPDFStream renders a loaded report to a rewound PDF stream.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using FastReport;
using FastReport.Data;
using FastReport.Export.Pdf;
using FastReport.Utils;
using Newtonsoft.Json;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Hosting;

namespace PelnoDex.Business.Utils
{
    public static class ReportBusinessUtils
    {
        // Report query strings
        public const string REPORT_HEADER_NAME = "PageHeader";
        /// <summary>
        /// Resolves to "PageHeader.frx". The landscape variant below is spelled out rather than
        /// derived from the name.
        /// </summary>
        public const string REPORT_HEADER_FILE_NAME = REPORT_HEADER_NAME + ".frx";
        public const string REPORT_HEADER_LANDSCAPE_FILE_NAME = "PageHeaderLandscape.frx";
        public const string PRINT_REPORT_HEADER = "PrintReportHeader";
        public const string PAGE_FOOTER_NAME = "PageFooter";
        public const string PAGE_FOOTER_FILE_NAME = PAGE_FOOTER_NAME + ".frx";
        public const string PAGE_FOOTER_LANDSCAPE_FILE_NAME = "PageFooterLandscape.frx";
        public const string PRINT_PAGE_FOOTER = "PrintPageFooter";
        public const string QUERY_STRING_REPORT_XML = "ReportXml";
        public const string QUERY_STRING_REPORT_ID = "ReportId";
        public const string QUERY_STRING_REPORT_URL = "ReportURL";
        /// <summary>
        /// Same path as QUERY_STRING_REPORT_PRINT_URL.
        /// </summary>
        public const string QUERY_STRING_REPORT_DEFAULT_URL = "~/Relatorios/FrmPrintReport.aspx";
        public const string QUERY_STRING_REPORT_RESOURCE = "ReportResource";
        public const string QUERY_STRING_ETIQUETA_ID = "EtiquetaId";
        public const string QUERY_STRING_REPORT_PRINT_URL = "~/Relatorios/FrmPrintReport.aspx";
        public const string QUERY_STRING_REPORT_SHELL_URL = "~/Relatorios/FrmShellReport.aspx";
        public const string QUERY_STRING_REPORT_EXPORT_URL = "~/Relatorios/FrmExportReport.aspx";
        public const string QUERY_STRING_PARAMETERS = "Parameters";
        // Reports properties
        public const string REPORT_EMPTY_STRING = "";
        public const string REPORT_EXTENSION = ".frx";
        /// <summary>
        /// The folder-less LoadReport overloads hard-code this same "Rpt" folder in their MapPath
        /// call.
        /// </summary>
        public const string REPORT_FOLDER = "Rpt";
        public const string REPORT_FOLDER_VERSIONED = "VersionedReports";
        public const string REPORT_META_FOLDER = "~/Relatorios/";
        // FastReport paramaters names
        public const string REPORT_PARAMETER_DESCRIPTION = "ReportDescription";
        public const string REPORT_PARAMETER_COMMENTS = "ReportComments";
        /// <summary>
        /// Same name that EtiquetaBusinessUtils writes, so label and report templates share the
        /// company and user parameter names.
        /// </summary>
        public const string REPORT_PARAMETER_EMPRESA = "cEmpresa";
        public const string REPORT_PARAMETER_FILTROS1 = "Filtros1";
        public const string REPORT_PARAMETER_FILTROS2 = "Filtros2";
        public const string REPORT_PARAMETER_USUARIO = "cUsuario";
        public const string REPORT_PARAMETER_REPORT_ID = "cRelatorio";
        public const string REPORT_PARAMETER_TOTAL_PAGES = "TotalPages";
        /// <summary>
        /// Of the four Auto* names, only this one is read here. Its Description, not its Value,
        /// decides the header.
        /// </summary>
        public const string REPORT_PARAMETER_AUTO_HEADER = "AutoHeader";
        public const string REPORT_PARAMETER_AUTO_HEADER_LANDSCAPE = "AutoHeaderLandscape";
        public const string REPORT_PARAMETER_AUTO_FOOTER = "AutoFooter";
        public const string REPORT_PARAMETER_AUTO_FOOTER_LANDSCAPE = "AutoFooterLandscape";
        public const string REPORT_PARAMETER_ORDER_BY = "OrderBy";
        public const string REPORT_PARAMETER_ORDER_BY_ASC = "radioOrderByAsc";
        public const string REPORT_PARAMETER_ORDER_BY_DESC = "radioOrderByDesc";
        public const string REPORT_PARAMETER_HIDE_FILTER_TEXT = "HideFilterText";
        public const string REPORT_PARAMETER_FIELD_TB_DISCRET_VALUE = "TB";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE = "TYPE";
        public const string REPORT_PARAMETER_FIELD_ENUM_DISCRET_VALUE = "ENUM";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_COMBO = "COMBO";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_SEARCH = "SEARCH";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_NUMBER = "NUMBER";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_INTEGER = "INTEGER";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_TEXT = "TEXT";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_DATE = "DATE";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_CHECK = "CHECK";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_COMBO_NULL = "COMBO_NULL";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_COMBO_ITEMS = "ITEMS";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_COMBO_ENUM = "COMBO_ENUM";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_HIDE = "HIDE";
        public const string REPORT_PARAMETER_FIELD_TYPE_DISCRET_VALUE_LONG_TEXT = "LONGTEXT";
        public const string QUERY_STRING_EMAIL_PARA_ENVIO = "EmailParaEnvio";

        /// <summary>
        /// Reports are looked up under the web root's Rpt folder. No user or company is passed, so
        /// only a template AutoHeader parameter can enable the header.
        /// </summary>
        public static Report LoadReport(
            RelatorioVO relatorio,
            bool autoHeader = false)
        {
            return LoadReport(
                HostingEnvironment.MapPath(@"~\Rpt"),
                relatorio,
                autoHeader);
        }

        public static Report LoadReport(
            RelatorioVO relatorio,
            Dictionary<string, ParameterItem> parameters,
            bool autoHeader = false)
        {
            return LoadReport(
                HostingEnvironment.MapPath(@"~\Rpt"),
                relatorio,
                parameters,
                autoHeader);
        }

        /// <summary>
        /// Only this parameterised overload forwards usuario and empresa, so it is the one through
        /// which the caller's autoHeader flag can take effect.
        /// </summary>
        public static Report LoadReport(
            string folder,
            RelatorioVO relatorio,
            Dictionary<string, ParameterItem> parameters,
            bool autoHeader = false,
            UsuarioVO usuario = null,
            EmpresaVO empresa = null)
        {
            Report report = LoadReport(
                folder,
                relatorio,
                autoHeader,
                usuario,
                empresa);

            foreach (KeyValuePair<string, ParameterItem> parameter in parameters)
            {
                try
                {
                    // Any failure while assigning, such as a key the template does not define, is
                    // rethrown as an exception naming the key and report Id. The original
                    // exception is not attached.
                    report.GetParameter(parameter.Key).Value = parameter.Value.Value;
                }
                catch
                {
                    throw new Exception(
                        string.Format(
                            @"O parametro [{0}] não está presente no relatório ID[{1}], verifique se foi cadastrado o relatório correto.",
                            parameter.Key,
                            relatorio.Id
                        )
                    );
                }
            }

            return report;
        }

        public static Report LoadReport(
            string folder,
            RelatorioVO relatorio,
            Dictionary<string, object> parameters,
            bool autoHeader = false)
        {
            Report report = LoadReport(
                folder,
                relatorio,
                autoHeader);

            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                // Unlike the ParameterItem overload, failures here are not rewrapped. Values are
                // assigned after LoadReport's resets, so they override them.
                report.GetParameter(parameter.Key).Value = parameter.Value;
            }

            return report;
        }

        public static Report LoadReport(
            string folder,
            RelatorioVO relatorio,
            bool autoHeader = false,
            UsuarioVO usuario = null,
            EmpresaVO empresa = null)
        {
            // Rejects a null report record before relatorio.Path is read for the file path.
            if (relatorio == null)
            {
                throw new ArgumentNullException("relatorio");
            }

            // Path.Combine joins the folder and the record's relative Path; an absolute Path would
            // replace the folder.
            using (FileStream fileStream = new FileStream(Path.Combine(folder, relatorio.Path), FileMode.Open, FileAccess.Read))
            {
                Report report = new Report();
                report.Load(fileStream);
                fileStream.Close();

                // Resolve whether to use auto header
                bool useAutoHeader = autoHeader && usuario != null && empresa != null;
                // When the template defines AutoHeader, its Description converted to a boolean
                // replaces the caller-derived decision in both directions. For example, autoHeader
                // = false still gets a header if that conversion yields true.
                Parameter autoHeaderParam = report.Parameters.FindByName(REPORT_PARAMETER_AUTO_HEADER);
                if (autoHeaderParam != null)
                {
                    useAutoHeader = Veltatec.Base.Utils.ConvertibleUtils.ToBoolean(autoHeaderParam.Description);
                }

                Report pageHeaderReport = null;
                if (useAutoHeader)
                {
                    // Must run before the adjustment below, which reads the returned header
                    // report's first connection table.
                    pageHeaderReport = AddAutoHeader(report);
                }

                // Adjust report connections and data tables.
                AdjustReportConnectionsAndDataTables(report, pageHeaderReport, useAutoHeader, false);

                if (report.Parameters.Count > 0)
                {
                    // The loop walks a list taken from the report's Parameters collection.
                    var parameters = report.Parameters.Cast<Parameter>().ToList();
                    foreach (Parameter parameter in parameters)
                    {
                        // Script parameters for FastReport to configure
                        // current report. There is more custom paramaters
                        // that shoud be set to configure the report.
                        parameter.Expression = REPORT_EMPTY_STRING;

                        switch (parameter.Name)
                        {
                            case REPORT_PARAMETER_DESCRIPTION:
                                parameter.Clear();
                                parameter.Value = relatorio.Descricao;
                                break;
                            case REPORT_PARAMETER_REPORT_ID:
                                parameter.Clear();
                                parameter.Value = relatorio.Id;
                                break;
                            case REPORT_PARAMETER_FILTROS1:
                            case REPORT_PARAMETER_FILTROS2:
                                parameter.Clear();
                                parameter.Value = REPORT_EMPTY_STRING;
                                break;
                            // With no user passed, cUsuario keeps its template value, although its
                            // expression was already cleared above.
                            case REPORT_PARAMETER_USUARIO:
                                if (usuario != null)
                                {
                                    parameter.Clear();
                                    parameter.Value = usuario.Id;
                                }
                                break;
                            case REPORT_PARAMETER_EMPRESA:
                                if (empresa != null)
                                {
                                    parameter.Clear();
                                    parameter.Value = empresa.Id;
                                }
                                break;
                            // TotalPages starts at 0 for each load.
                            case REPORT_PARAMETER_TOTAL_PAGES:
                                parameter.Clear();
                                parameter.Value = 0;
                                break;
                            default:
                                break;
                        }
                    }
                }

                return report;
            }
        }

        /// <summary>
        /// Repoints each non-XML connection at the application's current connection string. When a
        /// header flag is set, it also adds the header report's first table to that connection.
        /// Precondition: if either flag is true, pageHeaderReport must be non-null and have at
        /// least one connection with one table.
        /// </summary>
        public static void AdjustReportConnectionsAndDataTables(
           Report report,
           Report pageHeaderReport,
           bool autoHeader,
           bool autoHeaderLandscape)
        {
            foreach (DataConnectionBase connection in report.Dictionary.Connections)
            {
                // Only a timeout of exactly 30 is raised to 60; any other value set in the
                // template is kept.
                if (connection.CommandTimeout == 30) connection.CommandTimeout = 60;

                if (!(connection is XmlDataConnection))
                {
                    //Adjust FastReport connections.
                    connection.ConnectionString = EntityManagerHelper.GetCurrentConfiguration().GetConnectionString();
                    if (autoHeader)
                    {
                        // The same header table object is added to each non-XML connection in
                        // turn.
                        connection.Tables.Add(pageHeaderReport.Dictionary.Connections[0].Tables[0]);
                    }
                    else if (autoHeaderLandscape)
                    {
                        connection.Tables.Add(pageHeaderReport.Dictionary.Connections[0].Tables[0]);
                    }
                }

                // Runs for every connection, XML ones included.
                foreach (TableDataSource tableDataSource in connection.Tables)
                {
                    foreach (CommandParameter sqlParameter in tableDataSource.Parameters)
                    {
                        //Veltatec use empty strings as paramaters for SQL Queri
                        if (!StringUtils.IsEmpty(sqlParameter.DefaultValue))
                        {
                            // Any non-empty default is blanked, so queries start from empty-string
                            // parameters until values are supplied.
                            sqlParameter.DefaultValue = REPORT_EMPTY_STRING;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Convert a FastReport.Report into a PDF MemoryStream.
        /// </summary>
        public static MemoryStream ReportToPDFStream(Report report)
        {
            // Always prepares the report before exporting.
            return ReportToPDFStream(report, true);
        }

        /// <summary>
        ///     Convert a FastReport.Report into a PDF MemoryStream. &lt;prepareReport&gt;
        ///     indicates if the report should be conver before translate into PDF,
        ///     sometimes a report already rendered can not be prepared again.  
        /// </summary>
        public static MemoryStream ReportToPDFStream(Report report, bool prepareReport)
        {
            MemoryStream stream = new MemoryStream { Position = 0 };
            if (prepareReport)
            {
                // Pass false for a report that is already prepared.
                report.Prepare();
            }
            report.Export(new PDFExport(), stream);

            // Rewound so the caller can read the PDF from the first byte. The caller owns and
            // disposes the stream.
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }

        /// <summary>
        /// Replaces the first page's ReportTitle band with the one from ~/Relatorios/PageHeader.frx
        /// and moves the old title's Child band under it. It then copies the header's parameters
        /// into the report and returns the header report for AdjustReportConnectionsAndDataTables.
        /// </summary>
        public static Report AddAutoHeader(Report report)
        {
            Report reportPageHeader = new Report();
            reportPageHeader.Load(HostingEnvironment.MapPath(@"~/Relatorios/" + @"/" + REPORT_HEADER_FILE_NAME));

            FastReport.ReportTitleBand reportTitle = ((FastReport.ReportPage)reportPageHeader.Pages[0]).ReportTitle;
            FastReport.ReportPage report1Page = (FastReport.ReportPage)report.Pages[0];

            // Without this, a child band hanging off the report's own title would be lost when the
            // title is replaced.
            if (report1Page.ReportTitle != null)
            {
                reportTitle.Child = report1Page.ReportTitle.Child;
            }

            report1Page.ReportTitle = reportTitle;
            // Fixed at 2 cm in report units, whatever height the header file defines.
            report1Page.ReportTitle.Height = 2f * Units.Centimeters;

            //Join paramaters and connections
            foreach (Parameter parameter in reportPageHeader.Parameters.ToArray())
            {
                report.Parameters.Add(parameter);
            }

            return reportPageHeader;
        }

        /// <summary>
        /// Same steps as AddAutoHeader but loads PageHeaderLandscape.frx. LoadReport never calls
        /// it; its result suits the autoHeaderLandscape branch of
        /// AdjustReportConnectionsAndDataTables.
        /// </summary>
        public static Report AddAutoHeaderLandscape(Report report)
        {
            Report reportPageHeader = new Report();
            reportPageHeader.Load(HostingEnvironment.MapPath(@"~/Relatorios/" + @"/" + REPORT_HEADER_LANDSCAPE_FILE_NAME));

            FastReport.ReportTitleBand reportTitle = ((FastReport.ReportPage)reportPageHeader.Pages[0]).ReportTitle;
            FastReport.ReportPage report1Page = (FastReport.ReportPage)report.Pages[0];

            if (report1Page.ReportTitle != null)
            {
                reportTitle.Child = report1Page.ReportTitle.Child;
            }

            report1Page.ReportTitle = reportTitle;
            report1Page.ReportTitle.Height = 2f * Units.Centimeters;

            //Join paramaters and connections
            foreach (Parameter parameter in reportPageHeader.Parameters.ToArray())
            {
                report.Parameters.Add(parameter);
            }

            return reportPageHeader;
        }

        /// <summary>
        /// Loads ~/Relatorios/PageFooter.frx and assigns its first page's PageFooter band to the
        /// PageFooter of each page in the report. It then copies the footer's parameters across and
        /// returns the footer report.
        /// </summary>
        public static Report AddAutoFooter(Report report)
        {
            Report reportAutoFooter = new Report();
            reportAutoFooter.Load(HostingEnvironment.MapPath(@"~/Relatorios/" + @"/" + PAGE_FOOTER_FILE_NAME));

            foreach (FastReport.ReportPage reportPage in report.Pages)
            {
                // The band object is taken from the footer file's first page only, whatever the
                // number of pages in the target.
                reportPage.PageFooter = ((FastReport.ReportPage)reportAutoFooter.Pages[0]).PageFooter;
            }

            //Join paramaters and connections
            foreach (Parameter parameter in reportAutoFooter.Parameters.ToArray())
            {
                report.Parameters.Add(parameter);
            }

            return reportAutoFooter;
        }

        /// <summary>
        /// Same as AddAutoFooter but loads PageFooterLandscape.frx.
        /// </summary>
        public static Report AddAutoFooterautoFooterLandscape(Report report)
        {
            Report reportAutoFooter = new Report();
            reportAutoFooter.Load(HostingEnvironment.MapPath(@"~/Relatorios/" + @"/" + PAGE_FOOTER_LANDSCAPE_FILE_NAME));

            foreach (FastReport.ReportPage reportPage in report.Pages)
            {
                reportPage.PageFooter = ((FastReport.ReportPage)reportAutoFooter.Pages[0]).PageFooter;
            }

            //Join paramaters and connections
            foreach (Parameter parameter in reportAutoFooter.Parameters.ToArray())
            {
                // Added parameters keep their names, so the report then holds both its own
                // parameters and the footer's.
                report.Parameters.Add(parameter);
            }

            return reportAutoFooter;
        }
    }
}
