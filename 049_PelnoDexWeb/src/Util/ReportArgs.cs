/*
 * Carries report settings as strings. When built, it resolves the localization, report and label
 * folders from app-relative paths to physical server paths.
 */
using System.Web;

namespace PelnoDex.Web.Util
{
    public class ReportArgs
    {
        /// <summary>
        /// Used only by the constructor's MapPath calls in this class.
        /// </summary>
        private HttpServerUtility _httpServerUtility;

        public string Parameters { get; set; }
        public string ReportXml { get; set; }
        public string ReportResource { get; set; }
        public string EtiquetaId { get; set; }
        public string ReportId { get; set; }
        public string UsuarioLogadoId { get; set; }
        public string EmpresaLogadaId { get; set; }
        public string AutoHeader { get; set; }
        public string AutoHeaderLandscape { get; set; }
        public string AutoFooter { get; set; }
        public string AutoFooterLandscape { get; set; }
        public string OrderBy { get; set; }
        public string MapPathEtiquetaFolder { get; set; }
        public string MapPathFastReportLocalization { get; set; }
        public string MapPathReportFolder { get; set; }

        /// <summary>
        /// The three folder properties are filled here through MapPath and stay settable
        /// afterwards. All other properties start null.
        /// </summary>
        public ReportArgs(HttpServerUtility httpServerUtility)
        {
            this._httpServerUtility = httpServerUtility;
            MapPathFastReportLocalization = _httpServerUtility.MapPath("~/Relatorios/FastReportLocalization");
            MapPathReportFolder = _httpServerUtility.MapPath("~/Rpt");
            MapPathEtiquetaFolder = _httpServerUtility.MapPath("~/Etiquetas");
        }
    }
}
