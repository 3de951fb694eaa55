namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Where the cancellation of a sale stands in its way to the back office (VendaVO.EstadoCancelamento).
    /// </summary>
    public enum VendaEstadoCancelamento
    {
        PENDENTE = 0,
        ENVIANDO = 1,
    }
}
