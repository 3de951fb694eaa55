/*
 * Common base for every request argument type; it carries the Cnpj and maps each concrete argument
 * type to its resource name.
 */
using Newtonsoft.Json;

namespace Veltatec.Api.Pix.Client.Arguments
{
    public class BaseArgs
    {
        /// <summary>
        /// Leaves Cnpj null, and only code inside this assembly can call it.
        /// </summary>
        internal BaseArgs()
        {
        }

        public BaseArgs(string cnpj)
        {
            Cnpj = cnpj;
        }

        /// <summary>
        /// Newtonsoft.Json leaves this out of its output, so CriarAccount's encoded payload omits
        /// it; PixHelper sends it as cpfCnpj instead.
        /// </summary>
        [JsonIgnore]
        public string Cnpj { get; }

        /// <summary>
        /// Resource of the Pix API that these arguments are posted to.
        /// </summary>
        public string Resource => this switch
        {
            GeraCobrancaArgs _ => "createcob",
            ConsultaCobrancaArgs _ => "statuscob",
            EstornaCobrancaArgs _ => "devolcob",
            CriaClientArgs _ => "createclient",
            CriaAccountArgs _ => "createaccount",
            _ => null
        };
    }
}
