namespace PelnoDex.Web.Consultas.Fornecedor {
    
    
    public partial class FrmCad_FornecedorConsulta {
        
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
