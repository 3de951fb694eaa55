/*
 * Names the data-sync menu's send action and its four kinds of receiving.
 */
namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Data-sync menu actions.
    /// </summary>
    public enum MenuDataSyncItemEnum
    {
        Envio,
        RecebimentoParcial,
        RecebimentoTotal,
        RecebimentoPorDemanda,
        RecebimentoPorHorarioAgendado
    }
}
