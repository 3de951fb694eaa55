namespace PelnoDex.Web.Consultas.Calsalio {
    
    
    public partial class FrmConsulta_FrmContratoCalsalio {
        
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
