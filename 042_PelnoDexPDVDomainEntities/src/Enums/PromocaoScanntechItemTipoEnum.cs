namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Role of an item in a Scanntech promotion.
    /// </summary>
    public enum PromocaoScanntechItemTipoEnum
    {
    }
}
