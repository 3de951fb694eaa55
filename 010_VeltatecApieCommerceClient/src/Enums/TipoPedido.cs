/*
 * Order delivery types; Pedido falls back to Comum whenever Tipo cannot be parsed.
 */
namespace Veltatec.Api.eCommerce.Client.Enums
{
    public enum TipoPedido
    {
        Comum = 0,

        Retirada = 1,

        Turbo = 2
    }
}
