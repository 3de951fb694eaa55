namespace PelnoDex.PDV.Delivery.Enums
{
    /// <summary>
    /// Which search filter of the delivery panel changed.
    /// </summary>
    public enum DeliveryFiltrosPesquisaTipo
    {
        ConsultaAutomatica,
        SomenteDataAtual,
        CheckedStatus,
        CheckedTipos
    }
}
