namespace PelnoDex.Web.Cadastros.Desenvolvedor {
    
    
    public partial class FrmCad_Desenvolvedor {
    }
}
