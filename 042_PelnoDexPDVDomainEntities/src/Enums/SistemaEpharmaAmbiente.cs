namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// e-Pharma environment the PDV talks to; each has its own URL in the preferences.
    /// </summary>
    public enum SistemaEpharmaAmbiente
    {
        Homologacao = 0,
        Producao = 1,
    }
}
