/*
 * Wraps the shared HttpClientUtils with the fixed HubDev API base address, so the helpers pass
 * only a resource path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.Api.Shared.Utils;

namespace Veltatec.Api.HubDev.Client.Helpers
{
	internal static class HubDevHttpClientUtils
	{
		/// <summary>
		/// Uses a 30-second timeout. Any unsuccessful call is reduced to a null return, with no
		/// exception or error detail, and callers must check for null.
		/// </summary>
		public static async Task<T> GetXmlAsync<T>(string resource, CancellationToken cancellationToken = default) where T : class
		{
			(bool isSuccessful, T result) = await HttpClientUtils.GetXmlAsync<T>("https://app.hubdev.example/api",
				resource, TimeSpan.FromSeconds(30), cancellationToken);

			if (!isSuccessful)
			{
				return null;
			}

			return result;
		}

		/// <summary>
		/// Passes no timeout, which leaves the timeout to whatever default
		/// HttpClientUtils.PostJsonAsync applies.
		/// </summary>
		public static Task<T> PostJsonAsync<T>(string resource, object obj, CancellationToken cancellationToken = default) where T : class
			=> HttpClientUtils.PostJsonAsync<T>("https://app.hubdev.example/api", resource, obj, cancellationToken:cancellationToken);
	}
}
