/*
 * Models the generic HubDev reply shared by the XML and WhatsApp calls. status decides success,
 * erro carries the failure reason, and the other fields are read depending on the endpoint.
 */
namespace Veltatec.Api.HubDev.Client.Models.WhatsApp
{
    public class ResponseAPI
    {
        public bool status { get; set; }
        public string operacao { get; set; }
        public string descricao { get; set; }
        public string erro { get; set; }
        public string json { get; set; }
        public string xml { get; set; }
        public string pdf { get; set; }
        /// <summary>
        /// These two are read only by the SendXML call. The WhatsApp calls use descricao, or json
        /// for the QR code.
        /// </summary>
        public string idSendXML { get; set; }
        public bool isProcessado { get; set; }
        public string hostapi { get; set; }
        public string request { get; set; }
        public string statuscode { get; set; }
    }
}
