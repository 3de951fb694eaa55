/*
 * Carries the report and its named parameter items, keyed by string, that are handed along when a
 * report is prepared for printing.
 */
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using System.Collections.Generic;

namespace PelnoDex.Web.Gui.Master.Pages.Sistema
{
    public class PrepareImpressaoArgs
    {
        public RelatorioVO Relatorio { get; set; }
        public IDictionary<string, ParameterItem> SpecificParameterList { get; set; }
    }
}
