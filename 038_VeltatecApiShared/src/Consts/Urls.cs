/*
 * Holds the base addresses of the vendor's API services as compile-time constants. HTTP helpers
 * take one of them as urlBase and append a resource path, as StatusHelper does with the hub
 * address.
 */
namespace Veltatec.Api.Shared.Consts
{
    public static class Urls
    {
        public const string VELTATEC_API = "https://app.vendor.example/ergonapi/api";

        public const string VELTATEC_NFE_API = "https://app.vendor.example/ergonapinfe/api";

        public const string VELTATEC_PIX_API = "https://app.vendor.example/ergonapipix/api";

        public const string VELTATEC_BOLETO_API = "https://app.vendor.example/ergonapiboleto/api";

        public const string VELTATEC_HUB_DEV_API = "https://app.vendor.example/ergonhubdev/api";

        public const string VELTATEC_E_COMMERCE_API = "https://app.vendor.example/ergonapiecommerce/api";
    }
}
