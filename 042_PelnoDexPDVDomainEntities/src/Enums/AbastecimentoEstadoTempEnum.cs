namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// State of a dispensing read from the pump and not yet sold.
    /// </summary>
    public enum AbastecimentoEstadoTempEnum
    {
        EmAberto = 0,
        EmVenda = 1,
        Liberado = 2,
    }
}
