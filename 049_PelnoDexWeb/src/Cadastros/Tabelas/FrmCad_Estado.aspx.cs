/*
 * Page built on the WPCadastro base that hides the MenuAcoes menu of the master's CadastroConsulta
 * after the base load has run.
 */
using System;

namespace PelnoDex.Web.Cadastros.Tabelas
{
    public partial class FrmCad_Estado : Gui.Web.Pages.WPCadastro
    {
        public new Gui.Master.Pages.WMCadastro Master
        {
            get { return (Gui.Master.Pages.WMCadastro)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // This runs after base.Page_Load, so the hidden state is the last value set during
            // this load.
            Master.CadastroConsulta.MenuAcoes.Visible = false;
        }
    }
}
