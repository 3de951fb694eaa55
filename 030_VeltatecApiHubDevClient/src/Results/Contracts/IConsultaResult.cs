/*
 * Lets one validation method in ConsultaHelper check any lookup result's status and payload,
 * whatever its type.
 */
namespace Veltatec.Api.HubDev.Client.Results.Contracts
{
	public interface IConsultaResult<T>
	{
		string Status { get; set; }

		T Result { get; set; }
	}
}
