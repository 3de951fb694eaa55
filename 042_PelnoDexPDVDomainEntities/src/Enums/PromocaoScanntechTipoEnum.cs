namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Kind of a Scanntech promotion.
    /// </summary>
    public enum PromocaoScanntechTipoEnum
    {
    }
}
