namespace Veltatec.Api.Pix.Client.Consts
{
    /// <summary>
    /// Classe <see cref="Urls"/> destinada a armazenar as Urls utilizadas pela Veltatec Hub Bank API.
    /// </summary>
    public static class Urls
    {
        /// <summary>
        /// Base for the charge, refund, client and account operations; each resource is appended to
        /// it.
        /// </summary>
        public const string VELTATEC_PIX_API = @"https://app.pixservice.example/pixapi/api";

        /// <summary>
        /// Used only for the availability check.
        /// </summary>
        public const string VELTATEC_HUB_DEV_API = @"https://app.pixservice.example/hubdev/api";
    }
}
