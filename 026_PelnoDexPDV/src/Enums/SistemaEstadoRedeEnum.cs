namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// State of the link to the back office.
    /// </summary>
    public enum SistemaEstadoRedeEnum
    {
        Conectando,
        OnLine,
        OffLine,
        Desconectado
    }
}
