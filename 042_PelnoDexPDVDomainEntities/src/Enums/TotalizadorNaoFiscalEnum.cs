namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Non-fiscal totaliser a non-fiscal entry is recorded under.
    /// </summary>
    public enum TotalizadorNaoFiscalEnum
    {
        Sangria = 0,
        Suprimento = 1,
        RecebimentoTitulo = 2,
        RecebimentoAtendimento = 3,
        RecargaCelular = 4,
    }
}
