/*
 * Holds one string property, Ide, with no serialization attributes.
 */
namespace Veltatec.Api.HubDev.Client.Results.WhatsApp
{
    public class CreateInstanceResult
    {
        public string Ide { get; set; }
    }
}
