/*
 * Holds the CNPJ and provider that every request args type passes on; Cnpj is fixed by the public
 * constructor.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Arguments
{
    public class BaseArgs
    {
        public string Cnpj { get; }

        public TipoProvider Provider { get; set; }

        /// <summary>
        /// The parameterless constructor is internal, so outside code must supply both values.
        /// </summary>
        internal BaseArgs()
        {
        }

        public BaseArgs(string cnpj, TipoProvider provider)
        {
            Cnpj = cnpj;
            Provider = provider;
        }
    }
}
