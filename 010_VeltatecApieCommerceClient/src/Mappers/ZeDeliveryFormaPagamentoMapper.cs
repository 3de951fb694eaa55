/*
 * Fills the payment map for ZeDelivery text. Every "Online" variant collapses to Online, and plain
 * "Pix" and "Cartao" map to their own kinds.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using System;
using System.Collections.Generic;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    /// <summary>
    /// Payment map of the ZeDelivery platform.
    /// </summary>
    public class ZeDeliveryFormaPagamentoMapper : FormaPagamentoMapperBase
    {
        public ZeDeliveryFormaPagamentoMapper()
        {
            // A map that is already set is left as it is.
            if (MapDict != null)
            {
                return;
            }

            // Keys compare case-insensitively, so "online pix" gives Online. Text without accents
            // is expected; "Cartão" with an accent is not a key.
            MapDict = new Dictionary<string, FormaPagamentoPedido>(StringComparer.OrdinalIgnoreCase)
            {
                ["Dinheiro"] = FormaPagamentoPedido.Dinheiro,
                ["Online"] = FormaPagamentoPedido.Online,
                ["Online Credito"] = FormaPagamentoPedido.Online,
                ["Online Nubank"] = FormaPagamentoPedido.Online,
                ["Online Pix"] = FormaPagamentoPedido.Online,
                ["Cartao"] = FormaPagamentoPedido.Cartao,
                ["Pix"] = FormaPagamentoPedido.Pix
            };
        }
    }
}
