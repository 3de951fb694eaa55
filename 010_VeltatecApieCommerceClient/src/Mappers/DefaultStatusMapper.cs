/*
 * Fallback status mapper for unknown providers: any text, null included, maps to INVALID.
 */
using Veltatec.Api.eCommerce.Client.Enums;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    public class DefaultStatusMapper : IStatusMapper
    {
        public StatusPedido Map(string platformStatus)
        {
            return StatusPedido.INVALID;
        }
    }
}
