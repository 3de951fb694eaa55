/*
 * Carries the order id needed to accept one order, on top of the CNPJ and provider from BaseArgs.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Arguments
{
    public class AceitarPedidoArgs : BaseArgs
    {
        public string IdePedido { get; set; }

        public AceitarPedidoArgs(string cnpj, TipoProvider provider, string idePedido) : base(cnpj, provider)
        {
            IdePedido = idePedido;
        }
    }
}
