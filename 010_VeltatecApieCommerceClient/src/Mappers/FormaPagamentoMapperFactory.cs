/*
 * Picks the payment mapper for a provider. Any value that is not one of the two named members,
 * such as a cast 0, gets DefaultFormaPagamentoMapper.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    public static class FormaPagamentoMapperFactory
    {
        public static IFormaPagamentoMapper Create(TipoProvider provider)
        {
            switch (provider)
            {
                case TipoProvider.ZeDelivery:
                    return new ZeDeliveryFormaPagamentoMapper();

                case TipoProvider.VipCommerce:
                    return new VipCommerceFormaPagamentoMapper();
            }

            return new DefaultFormaPagamentoMapper();
        }
    }
}
