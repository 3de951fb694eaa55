/*
 * Normalized order states, each with a Portuguese display Description; the status mappers and
 * Pedido map platform text onto these.
 */
using System.ComponentModel;

namespace Veltatec.Api.eCommerce.Client.Enums
{
    public enum StatusPedido
    {
        /// <summary>
        /// INVALID is 0, the fallback that mappers and parsing return for unknown or missing text.
        /// </summary>
        [Description("Inválido")]
        INVALID = 0,

        [Description("Criado")]
        CREATED = 1,

        [Description("Aceito")]
        CONFIRMED = 2,

        [Description("Faturando")]
        INVOICING = 3,

        [Description("Desconsiderado")]
        DISREGARDED = 4,

        [Description("Saiu Entrega")]
        DISPATCHED = 5,

        [Description("Concluído")]
        CONCLUDED = 6,

        [Description("Cancelado")]
        CANCELLED = 7
    }
}
