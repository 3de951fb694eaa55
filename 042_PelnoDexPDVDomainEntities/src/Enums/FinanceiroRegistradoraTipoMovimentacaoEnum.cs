namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Kind of a cash register movement row.
    /// </summary>
    public enum FinanceiroRegistradoraTipoMovimentacaoEnum
    {
    }
}
