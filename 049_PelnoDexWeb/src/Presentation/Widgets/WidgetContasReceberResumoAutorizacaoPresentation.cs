/*
 * Holds a single string, Tipo, naming the summary type; it starts null.
 */
using PelnoDex.Business;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Presentation.Widgets
{
    public class WidgetContasReceberResumoAutorizacaoPresentation
    {
        /// <summary>
        /// Tipo do resumo
        /// </summary>
        public string Tipo
        {
            get;
            set;
        }
    }
}
