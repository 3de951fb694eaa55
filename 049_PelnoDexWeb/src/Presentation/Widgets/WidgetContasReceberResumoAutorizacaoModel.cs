using PelnoDex.Business;

namespace PelnoDex.Web.Presentation.Widgets
{
    /// <summary>
    /// Data for a dashboard button: the menu and page ids, the page URL, and the button caption.
    /// </summary>
    public class WidgetContasReceberResumoAutorizacaoModel
    {
        /// <summary>
        /// Id do menu onde esta a janela que se deseja abrir
        /// </summary>
        public int MenuId
        {
            get;
            set;
        }

        /// <summary>
        /// Id da janela que se deseja abrir
        /// </summary>
        public int PageId
        {
            get;
            set;
        }

        /// <summary>
        /// Url da janela que se deseja abrir
        /// </summary>
        public string PageUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Descrição do botão
        /// </summary>
        public string Descricao
        {
            get;
            set;
        }
    }
}
