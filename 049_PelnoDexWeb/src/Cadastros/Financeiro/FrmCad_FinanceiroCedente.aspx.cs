using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using System;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroCedente : WPCadastro
    {
        /// <summary>
        /// The Page_Load.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // All behaviour comes from the WPCadastro base page; this override adds nothing.
            base.Page_Load(sender, e);
        }

        /// <summary>
        /// Gets the master page.
        /// </summary>
        public new WMCadastro Master
        {
            // Typed access to the master page; fails with a cast error if the page uses another
            // master.
            get
            {
                return (WMCadastro)base.Master;
            }
        }
    }
}
