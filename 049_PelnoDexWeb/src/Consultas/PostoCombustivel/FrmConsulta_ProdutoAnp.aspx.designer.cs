namespace PelnoDex.Web.Consultas.PostoCombustivel {
    
    
    public partial class FrmConsulta_ProdutoAnp {
        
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
