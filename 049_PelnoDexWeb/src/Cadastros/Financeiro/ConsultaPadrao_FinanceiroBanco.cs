/*
 * Hides the Incluir menu entry of the shared query screen when the bank query page loads, so no
 * new bank can be started from it.
 */
using PelnoDex.Web.Consultas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class ConsultaPadrao_FinanceiroBanco : ConsultaCadastroPadrao
    {
        /// <summary>
        /// Adds nothing to the base constructor; the page-specific behavior is all in
        /// PageLoadLogic.
        /// </summary>
        public ConsultaPadrao_FinanceiroBanco(WPCadastro page, WMCadastro master) : base(page, master)  
        {
            
        }

        public override void PageLoadLogic()
        {
            Master.CadastroConsulta.MenuIncluir.Visible = false;
        }
    }
}
