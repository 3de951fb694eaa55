/*
 * Fallback payment mapper for unknown providers: any text, null included, maps to Dinheiro.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    public class DefaultFormaPagamentoMapper : IFormaPagamentoMapper
    {
        public FormaPagamentoPedido Map(string platformPayment)
        {
            return FormaPagamentoPedido.Dinheiro;
        }
    }
}
