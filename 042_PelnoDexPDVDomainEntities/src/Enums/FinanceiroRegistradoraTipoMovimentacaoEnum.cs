namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Direction of a cash register movement: money in or money out.
    /// </summary>
    public enum FinanceiroRegistradoraTipoMovimentacaoEnum
    {
        Credito = 0,
        Debito = 1,
    }
}
