namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Why the sale lookup was opened.
    /// </summary>
    public enum VendaTipoConsultaEnum
    {
        Padrao,
        Cancelamento,
        ClonarItens,
        EmissaoNFe,
        ReenvioSistemaGestor
    }
}
