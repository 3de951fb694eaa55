/*
 * Payment kinds that the payment mappers turn platform payment text into.
 */
namespace Veltatec.Api.eCommerce.Client.Enums
{
    public enum FormaPagamentoPedido
    {
        Dinheiro = 0,
        Cartao = 1,
        Pix = 2,
        Online = 3
    }
}
