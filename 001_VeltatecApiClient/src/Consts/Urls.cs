/*
 * Holds the base addresses of the main API and the NFE API that ClientHelper sends its requests
 * to.
 */
namespace Veltatec.Api.Client.Consts
{
    public static class Urls
    {
        public const string VELTATEC_API = "https://app.erp-backend.example/mainapi/api";
        public const string VELTATEC_NFE_API = "https://app.erp-backend.example/mainapinfe/api";
    }
}
