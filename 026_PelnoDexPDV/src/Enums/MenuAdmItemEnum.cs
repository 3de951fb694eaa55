namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Administration menu actions that need a free till.
    /// </summary>
    public enum MenuAdmItemEnum
    {
        RegistradoraAbertura,
        RegistradoraEncerramento,
        AdmTef,
        RecargaCelular
    }
}
