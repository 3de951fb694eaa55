namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Situation of a receivable title.
    /// </summary>
    public enum FinanceiroContasReceberSituacaoEnum
    {
    }
}
