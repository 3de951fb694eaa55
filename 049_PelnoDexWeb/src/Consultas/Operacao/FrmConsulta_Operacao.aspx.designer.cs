namespace PelnoDex.Web.Consultas.Operacao {
    
    
    public partial class FrmConsulta_Operacao {
        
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
