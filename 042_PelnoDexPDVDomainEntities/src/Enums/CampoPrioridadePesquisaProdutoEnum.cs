namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Field tried first when a product is searched by code.
    /// </summary>
    public enum CampoPrioridadePesquisaProdutoEnum
    {
        CodigoEan = 0,
    }
}
