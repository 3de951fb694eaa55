namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// What a non-fiscal payment settles.
    /// </summary>
    public enum PagamentoNaoFiscalTipoEnum
    {
        Atendimento,
        ContasReceber
    }
}
