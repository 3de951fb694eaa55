/*
 * Page code-behind on WPCadastro: Page_Load only calls the base load, and Master is typed as
 * WMCadastro through a cast.
 */
namespace PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas
{
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using System;
    
    public partial class FrmCad_EnergiaTipoLigacao : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
    }
}
