/*
 * Turns a platform's payment text into a FormaPagamentoPedido.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    public interface IFormaPagamentoMapper
    {
        FormaPagamentoPedido Map(string platformPayment);
    }
}
