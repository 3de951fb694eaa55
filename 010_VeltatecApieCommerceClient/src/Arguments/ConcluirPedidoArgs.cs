/*
 * Carries the order id and coupon number for concluding an order, plus the CNPJ and provider from
 * BaseArgs.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Arguments
{
    public class ConcluirPedidoArgs : BaseArgs
    {
        public string IdePedido { get; set; }

        public string NCupom { get; set; }

        public ConcluirPedidoArgs(string cnpj, TipoProvider provider, string idePedido, string nCupom) : base(cnpj, provider)
        {
            IdePedido = idePedido;
            NCupom = nCupom;
        }
    }
}
