/*
 * Account-creation payload that CriarAccount serializes to JSON and then Base64-encodes. The
 * JsonProperty names set the keys Newtonsoft.Json writes, and the base class keeps Cnpj out of it.
 */
using Newtonsoft.Json;

namespace Veltatec.Api.Pix.Client.Arguments
{
    public class CriaAccountArgs : BaseArgs
    {
        internal CriaAccountArgs() : base()
        {
        }

        public CriaAccountArgs(string cnpj) : base(cnpj)
        {
        }

        [JsonProperty(PropertyName = "ideClient")]
        public string IdeClient { get; set; }

        [JsonProperty(PropertyName = "bankCode")]
        public string BancoId { get; set; }

        [JsonProperty(PropertyName = "pixKey")]
        public string ChavePix { get; set; }

        [JsonProperty(PropertyName = "clientId")]
        public string ClientId { get; set; }

        [JsonProperty(PropertyName = "clientKey")]
        public string ClientKey { get; set; }

        [JsonProperty(PropertyName = "clientSecret")]
        public string ClientSecretId { get; set; }

        /// <summary>
        /// The certificate, its private key and its password travel as plain strings inside the
        /// encoded payload.
        /// </summary>
        [JsonProperty(PropertyName = "certificateKey")]
        public string CertificadoChavePrivada { get; set; }

        [JsonProperty(PropertyName = "certificate")]
        public string Certificado { get; set; }

        [JsonProperty(PropertyName = "passCertificate")]
        public string CertificadoSenha { get; set; }

        /// <summary>
        /// Both values are fixed defaults with private setters, so callers cannot change them, yet
        /// they are written into every account payload.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; private set; } = "0";

        [JsonProperty(PropertyName = "informarCertificate")]
        public string InformarCertificado { get; private set; } = "S";

    }
}
