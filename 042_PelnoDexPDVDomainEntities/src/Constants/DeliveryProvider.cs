namespace PelnoDex.PDV.Domain.Constants
{
    /// <summary>
    /// Delivery hubs a sale can come from, as stored in VendaVO.DeliveryProvider; the numbers are
    /// those of the e-commerce client's TipoProvider.
    /// </summary>
    public static class DeliveryProvider
    {
        public const int ZeDelivery = 1;

        public const int VipCommerce = 2;
    }
}
