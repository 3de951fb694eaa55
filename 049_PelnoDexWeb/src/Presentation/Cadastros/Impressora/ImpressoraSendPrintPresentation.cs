/*
 * Carries a print request as settable properties: report id, printer name, string-keyed
 * ParameterItem values and an ordering string.
 */
using PelnoDex.Business.Reports;
using PelnoDex.Web.Gui.Web.Pages;
using System.Collections.Generic;

namespace PelnoDex.Web.Presentation.Cadastros.Impressora
{
    public class ImpressoraSendPrintPresentation
    {
        public int RelatorioId
        {
            get;
            set;
        }

        public string Impressora
        {
            get;
            set;
        }

        /// <summary>
        /// No initializer, so this dictionary stays null until assigned.
        /// </summary>
        public Dictionary<string, ParameterItem> ParameterDictionary
        {
            get;
            set;
        }

        public string OrderByString
        {
            get;
            set;
        }
    }
}
