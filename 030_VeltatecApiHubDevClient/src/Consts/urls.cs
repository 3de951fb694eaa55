namespace Veltatec.Api.HubDev.Client.Consts
{
    /// <summary>
    /// Base address passed as urlBase to the request helpers.
    /// </summary>
    public static class Urls
    {
        public const string VELTATEC_HUB_DEV_API = "https://app.vendor.example/hubdev/api";
    }
}
