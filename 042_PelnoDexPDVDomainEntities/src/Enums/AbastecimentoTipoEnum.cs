namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Kind of a fuel dispensing: a sale or a pump calibration.
    /// </summary>
    public enum AbastecimentoTipoEnum
    {
        Venda = 0,
        Aferiacao = 1,
    }
}
