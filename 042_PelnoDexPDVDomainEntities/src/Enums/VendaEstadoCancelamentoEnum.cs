namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Cancellation state of a sale.
    /// </summary>
    public enum VendaEstadoCancelamentoEnum
    {
        NaoCancelada = 0,
    }
}
