/*
 * Fills the status map that StatusMapperBase.Map reads for VipCommerce status text. Many
 * in-progress stages map to CONFIRMED. "Em faturamento" maps to INVOICING, the logistics and
 * delivery stages map to DISPATCHED, and only "Entregue" maps to CONCLUDED.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using System;
using System.Collections.Generic;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    /// <summary>
    /// Status map of the VipCommerce platform.
    /// </summary>
    public class VipCommerceStatusMapper : StatusMapperBase
    {
        public VipCommerceStatusMapper()
        {
            // A map that is already set is left as it is.
            if (MapDict != null)
            {
                return;
            }

            // Keys compare case-insensitively but accents must match exactly. For example, "em
            // entrega" gives DISPATCHED, but "Separacao" without accents is no key, so the base
            // Map returns INVALID. "Finalizada" maps to CONFIRMED, not CONCLUDED. "Cancelada",
            // "Cancelamento Solicitado" and "Entrega não realizada" all map to CANCELLED.
            MapDict = new Dictionary<string, StatusPedido>(StringComparer.OrdinalIgnoreCase)
            {
                ["Atendimento"] = StatusPedido.CREATED,
                ["Separação"] = StatusPedido.CONFIRMED,
                ["Empacotamento"] = StatusPedido.CONFIRMED,
                ["Faturamento"] = StatusPedido.CONFIRMED,
                ["Logística"] = StatusPedido.CONFIRMED,
                ["Expedição"] = StatusPedido.CONFIRMED,
                ["Entrega"] = StatusPedido.CONFIRMED,
                ["Finalizada"] = StatusPedido.CONFIRMED,
                ["Em atendimento"] = StatusPedido.CONFIRMED,
                ["Em separação"] = StatusPedido.CONFIRMED,
                ["Em processo"] = StatusPedido.CONFIRMED,
                ["Cancelada"] = StatusPedido.CANCELLED,
                ["Em empacotamento"] = StatusPedido.CONFIRMED,
                ["Em faturamento"] = StatusPedido.INVOICING,
                ["Em logística"] = StatusPedido.DISPATCHED,
                ["Em entrega"] = StatusPedido.DISPATCHED,
                ["Entregue"] = StatusPedido.CONCLUDED,
                ["Cancelamento Solicitado"] = StatusPedido.CANCELLED,
                ["Carregamento"] = StatusPedido.CONFIRMED,
                ["Aguardando Carregamento"] = StatusPedido.CONFIRMED,
                ["Em carregamento"] = StatusPedido.CONFIRMED,
                ["Entrega não realizada"] = StatusPedido.CANCELLED
            };
        }
    }
}
