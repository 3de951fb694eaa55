namespace PelnoDex.Web.Consultas.NotaFiscal {
    
    
    public partial class FrmConsulta_FrmNotaFiscalFornecedor {
        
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
