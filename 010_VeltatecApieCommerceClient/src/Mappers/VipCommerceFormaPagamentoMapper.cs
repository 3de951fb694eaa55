/*
 * Fills the payment map for VipCommerce text; each new instance builds its own dictionary in the
 * constructor.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using System;
using System.Collections.Generic;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    /// <summary>
    /// Payment map of the VipCommerce platform.
    /// </summary>
    public class VipCommerceFormaPagamentoMapper : FormaPagamentoMapperBase
    {
        public VipCommerceFormaPagamentoMapper()
        {
            // A map that is already set is left as it is.
            if (MapDict != null)
            {
                return;
            }

            // Keys compare case-insensitively, so "DINHEIRO" matches. Debit and credit paid on
            // delivery both map to Cartao, and text such as "Pix" is not a key here.
            MapDict = new Dictionary<string, FormaPagamentoPedido>(StringComparer.OrdinalIgnoreCase)
            {
                ["Dinheiro"] = FormaPagamentoPedido.Dinheiro,
                ["Debito - Pagamento na Entrega"] = FormaPagamentoPedido.Cartao,
                ["Credito - Pagamento na Entrega"] = FormaPagamentoPedido.Cartao,
            };
        }
    }
}
