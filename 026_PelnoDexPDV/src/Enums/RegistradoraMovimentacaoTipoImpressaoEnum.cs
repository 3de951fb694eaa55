/*
 * Lists the till-movement report layouts, each with display text in a Description attribute;
 * implicit values run from Sintetico at zero to ParcialFrentista at four.
 */
using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Till-movement report layouts.
    /// </summary>
    public enum RegistradoraMovimentacaoTipoImpressaoEnum
    {
        [Description("Sintético")]
        Sintetico,
        [Description("Analítico")]
        Analitico,
        [Description("Saldos")]
        Saldos,
        [Description("Parcial")]
        Parcial,
        [Description("Parcial por Frentista")]
        ParcialFrentista
    }
}
