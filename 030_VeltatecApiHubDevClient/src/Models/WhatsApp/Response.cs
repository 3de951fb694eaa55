/*
 * Models the JSON payload nested in ResponseAPI.json for the QR-code call. That call reads base64
 * for the image and message for the failure reason.
 */
namespace Veltatec.Api.HubDev.Client.Models.WhatsApp
{
    public class Response
    {
        public string status { get; set; }
        public string message { get; set; }
        public string expiracao { get; set; }
        public string base64 { get; set; }
        public string  ide { get; set; }
    }
}
