/*
 * Request shape with lowercase JSON-style names for CPF/CNPJ, provider and order id.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Models
{
    public class OprSysReq
    {
        public string cpfCnpj { get; set; }

        public string provider { get; set; }

        public string idPedido { get; set; }
    }
}
