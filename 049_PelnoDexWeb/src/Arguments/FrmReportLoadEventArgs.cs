/*
 * Load arguments for report forms, adding the report entity and its URL to the inherited title.
 */
using PelnoDex.Domain.Entities.Sistema.Relatorio;

namespace PelnoDex.Web.Arguments
{
    public class FrmReportLoadEventArgs : FrmGenericoLoadEventArgs
    {
        public RelatorioVO ReportEntity { get; set; }

        public string ReportURL { get; set; }
    }
}
