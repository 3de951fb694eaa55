/*
 * Checks whether the hub service answers. Status sends a HEAD request to its status resource and
 * yields true only for a success status.
 */
using Veltatec.Api.Shared.Consts;
using Veltatec.Api.Shared.Utils;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Api.Shared.Helpers
{
    public static class StatusHelper
    {
        public static async Task<bool> Status(CancellationToken cancellationToken = default)
        {
            return await HttpClientUtils.HeadAsync(Urls.VELTATEC_HUB_DEV_API, "status", cancellationToken);
        }
    }
}
