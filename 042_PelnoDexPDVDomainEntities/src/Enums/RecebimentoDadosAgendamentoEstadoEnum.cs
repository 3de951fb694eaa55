namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// State of a scheduled data receipt.
    /// </summary>
    public enum RecebimentoDadosAgendamentoEstadoEnum
    {
        EmEspera = 0,
        Concretizado = 1,
        Expirado = 2,
    }
}
