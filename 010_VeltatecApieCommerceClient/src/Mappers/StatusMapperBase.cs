using Veltatec.Api.eCommerce.Client.Enums;
using System.Collections.Generic;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    /// <summary>
    /// As with the payment base, each subclass fills its own map.
    /// </summary>
    public abstract class StatusMapperBase : IStatusMapper
    {
        protected IReadOnlyDictionary<string, StatusPedido> MapDict { get; set; }

        public virtual StatusPedido Map(string platformStatus)
        {
            if (MapDict is null || platformStatus is null)
            {
                return StatusPedido.INVALID;
            }

            // An unknown status yields 0 (INVALID). A null status is guarded above and yields INVALID.
            return MapDict.TryGetValue(platformStatus, out var status) ? status : 0;
        }
    }
}
