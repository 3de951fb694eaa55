/*
 * Pickup operations: Retirar is 0 and Retirado is 1, then the two cancellations sit at 10 and 11,
 * leaving 2–9 unused; the default reads as Retirar.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.RetirarItem
{
    public enum RetirarItemOperacaoEnum
    {
        [Description("Retirar")]
        Retirar = 0,
        [Description("Retirado")]
        Retirado = 1,
        [Description("Cancelado Retirada")]
        CanceladoRetirada = 10,
        [Description("Cancelado Retirada")]
        CanceladoVenda = 11
    }
}
