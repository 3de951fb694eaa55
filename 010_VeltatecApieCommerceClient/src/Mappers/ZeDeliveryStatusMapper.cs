/*
 * Fills the status map for ZeDelivery, whose keys match StatusPedido member names.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using System;
using System.Collections.Generic;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    /// <summary>
    /// Status map of the ZeDelivery platform.
    /// </summary>
    public class ZeDeliveryStatusMapper : StatusMapperBase
    {
        public ZeDeliveryStatusMapper()
        {
            // A map that is already set is left as it is.
            if (MapDict != null)
            {
                return;
            }

            // INVOICING and INVALID have no key. Through StatusMapperBase.Map, "INVOICING" or any
            // unlisted text yields INVALID, and "cancelled" in lower case still gives CANCELLED.
            MapDict = new Dictionary<string, StatusPedido>(StringComparer.OrdinalIgnoreCase)
            {
                ["CREATED"] = StatusPedido.CREATED,
                ["CONFIRMED"] = StatusPedido.CONFIRMED,
                ["DISREGARDED"] = StatusPedido.DISREGARDED,
                ["DISPATCHED"] = StatusPedido.DISPATCHED,
                ["CONCLUDED"] = StatusPedido.CONCLUDED,
                ["CANCELLED"] = StatusPedido.CANCELLED
            };
        }
    }
}
