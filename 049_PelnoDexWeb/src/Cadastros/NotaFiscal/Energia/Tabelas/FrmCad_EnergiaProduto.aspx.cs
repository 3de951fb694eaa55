/*
 * Page code-behind on WPCadastro: Page_Load defers to the base load, and Master returns the master
 * page cast to WMCadastro, throwing if the master is of another type.
 */
namespace PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas
{
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Delegates;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using System;
    
    public partial class FrmCad_EnergiaProduto : WPCadastro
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
