/*
 * Order platforms; HubDeliveryHelper converts these through EnumUtils.Description before putting
 * them in requests.
 */
using System.ComponentModel;

namespace Veltatec.Api.eCommerce.Client.Enums
{
    public enum TipoProvider
    {
        [Description("HUBDELIVERY")]
        ZeDelivery = 1,

        [Description("VIPCOMMERCE")]
        VipCommerce = 2
    }
}
