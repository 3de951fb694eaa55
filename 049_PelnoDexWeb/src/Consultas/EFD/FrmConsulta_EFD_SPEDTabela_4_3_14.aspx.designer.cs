namespace PelnoDex.Web.Consultas.EFD {
    
    
    public partial class FrmConsulta_EFD_SPEDTabela_4_3_14 {
        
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
