namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Whether a tab is free or holds an open attendance.
    /// </summary>
    public enum ComandaEstado
    {
        Livre = 0,
        Aberta = 1,
    }
}
