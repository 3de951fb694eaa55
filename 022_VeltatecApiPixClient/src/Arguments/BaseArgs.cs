using Newtonsoft.Json;

namespace Veltatec.Api.Pix.Client.Arguments
{
    public class BaseArgs
    {
        internal BaseArgs()
        {
        }

        public BaseArgs(string cnpj)
        {
            Cnpj = cnpj;
        }

        /// <summary>
        /// Excluded from JSON output. Each request copies it into cpfCnpj explicitly.
        /// </summary>
        [JsonIgnore]
        public string Cnpj { get; }
    }
}
