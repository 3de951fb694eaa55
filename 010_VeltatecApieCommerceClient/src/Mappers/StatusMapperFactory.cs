/*
 * Picks the status mapper for a provider. Values outside the two named members get
 * DefaultStatusMapper, which always returns INVALID.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    public static class StatusMapperFactory
    {
        public static IStatusMapper Create(TipoProvider provider)
        {
            switch (provider)
            {
                case TipoProvider.ZeDelivery:
                    return new ZeDeliveryStatusMapper();

                case TipoProvider.VipCommerce:
                    return new VipCommerceStatusMapper();
            }

            return new DefaultStatusMapper();
        }
    }
}
