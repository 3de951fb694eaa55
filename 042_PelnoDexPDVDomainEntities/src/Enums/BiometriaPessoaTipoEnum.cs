namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Kind of person a fingerprint belongs to.
    /// </summary>
    public enum BiometriaPessoaTipoEnum
    {
        Supervisor = 1,
    }
}
