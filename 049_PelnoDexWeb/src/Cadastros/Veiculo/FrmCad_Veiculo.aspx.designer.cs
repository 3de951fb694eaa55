namespace PelnoDex.Web.Cadastros.Veiculo
{
    /// <summary>
    /// Classe FrmCad_Veiculo
    /// </summary>
    public partial class FrmCad_Veiculo
    {
    
    }
}
