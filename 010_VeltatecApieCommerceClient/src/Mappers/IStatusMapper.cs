/*
 * Turns a platform's status text into a StatusPedido.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    public interface IStatusMapper
    {
        StatusPedido Map(string platformStatus);
    }
}
