namespace PelnoDex.PDV.Epharma.Enums
{
    /// <summary>
    /// Whether the e-Pharma authorisation asks for a copy of the prescription.
    /// </summary>
    public enum CopiaReceitaEnum
    {
        ExigeReceita = 1,
        ReceitaOpcional = 2
    }
}
