namespace PelnoDex.Web.Cadastros.Pessoa
{
    
    
    public partial class FrmCad_PessoaFone
    {
    }
}
