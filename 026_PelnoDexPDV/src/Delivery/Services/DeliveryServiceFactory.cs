/*
 * Picks the delivery service for a sale, a raw provider number or a provider enum. Each overload
 * narrows to the next until the switch builds a new service instance.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using PelnoDex.PDV.Delivery.Helpers;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System;

namespace PelnoDex.PDV.Delivery.Services
{
    public static class DeliveryServiceFactory
    {
        public static IDeliveryService GetService(VendaVO venda)
        {
            // A null sale passes a null provider on to the int? overload.
            return GetService(venda?.DeliveryProvider);
        }

        public static IDeliveryService GetService(int? provider)
        {
            return GetService(DeliveryHelper.GetProvider(provider));
        }

        public static IDeliveryService GetService(TipoProvider provider)
        {
            switch (provider)
            {
                case TipoProvider.ZeDelivery:
                    return new ZeDeliveryService();
                case TipoProvider.VipCommerce:
                    return new VipCommerceService();
                default:
                    // Any provider other than ZeDelivery or VipCommerce ends here with
                    // NotSupportedException.
                    throw new NotSupportedException($"Provider {provider} not supported.");
            }
        }
    }
}
