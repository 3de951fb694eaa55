/*
 * Holds a flat set of string properties whose lowercase names serialize to JSON keys unchanged
 * under Newtonsoft's default settings.
 */
namespace Veltatec.Api.Pix.Client.Models
{
    public class Create
    {
        public string ideClient { get; set; }

        public string bankCode { get; set; }

        public string pixKey { get; set; }

        public string clientId { get; set; }

        public string clientKey { get; set; }

        public string clientSecret { get; set; }

        public string status { get; set; }

        /// <summary>
        /// Typed as a string, like status, not as a boolean.
        /// </summary>
        public string informarCertificate { get; set; }

        public string certificate { get; set; }

        public string certificateKey { get; set; }

        public string passCertificate { get; set; }
    }
}
