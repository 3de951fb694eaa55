/*
 * Page built on WPCadastro that adds no behaviour of its own: Page_Load only defers to the base,
 * and Master re-exposes the inherited master page cast to WMCadastro.
 */
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using System;

namespace PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas
{
    public partial class FrmCad_EnergiaCodigoConsumo : WPCadastro
    {
        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
