/*
 * Carries the order id sent with an order query, plus the CNPJ and provider from BaseArgs.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Arguments
{
    public class ConsultarPedidosArgs : BaseArgs
    {
        public string IdePedido { get; set; }

        public ConsultarPedidosArgs(string cnpj, TipoProvider provider, string idePedido) : base(cnpj, provider)
        {
            IdePedido = idePedido;
        }
    }
}
