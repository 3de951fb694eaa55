namespace PelnoDex.Web.Cadastros.CentralCredito
{
    /// <summary>
    /// Classe FrmCad_CredenciadoPessoaFisica
    /// </summary>
    public partial class FrmCad_CredenciadoPessoaFisica
    {
    
    }
}
