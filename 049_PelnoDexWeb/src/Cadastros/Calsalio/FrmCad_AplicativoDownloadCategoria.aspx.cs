/*
 * List page for download categories with no logic of its own: Page_Load only defers to WPCadastro,
 * and Master exposes the master page as WMCadastro.
 */
namespace PelnoDex.Web.Cadastros.Calsalio
{
    using System;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;

    public partial class FrmCad_AplicativoDownloadCategoria : WPCadastro
    {
        #region Protected methods
        /// <summary>
        /// Evento chamado quando a página carregado
        /// </summary>
        /// <param name="sender">Objeto sender</param>
        /// <param name="e">Objeto EventArgs que contém os dados do evento</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base call keeps the inherited load steps, which are everything this page does.
            base.Page_Load(sender, e);
        }
        #endregion

        /// <summary>
        /// Propriedade que obtém o master page.
        /// </summary>
        public WMCadastro Master { get { return (WMCadastro)base.Master; } }
    }
}
