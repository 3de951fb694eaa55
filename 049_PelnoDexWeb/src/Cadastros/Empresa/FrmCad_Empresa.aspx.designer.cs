namespace PelnoDex.Web.Cadastros.Empresa {
    
    
    public partial class FrmCad_Empresa {
    }
}
