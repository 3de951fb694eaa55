namespace PelnoDex.Web.Consultas.Financeiro.Registradora {
    
    
    public partial class FrmConsulta_FinanceiroRegistradoraAbertura {

        /// <summary>
        /// Master property.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master {
            get {
                return ((PelnoDex.Web.Gui.Master.Pages.WMCadastro)(base.Master));
            }
        }
    }
}
