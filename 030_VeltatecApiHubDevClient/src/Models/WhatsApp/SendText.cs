/*
 * Defines the request body for sending a WhatsApp text. WhatsAppHelper.SendText posts it, with
 * texto already Base64-encoded by that method.
 */
using System.Net.Mime;
using Veltatec.Base.Utils;

namespace Veltatec.Api.HubDev.Client.Models.WhatsApp
{
    public class SendText
    {
        public string cpfCnpj { get; set; }
        public string ideInstancia { get; set; }
        public string numero { get; set; }
        public string texto { get; set; }  
    }

    /// <summary>
    /// Groups several SendText entries under one CPF/CNPJ and instance id.
    /// </summary>
    public class SendTextList
    {
        public string cpfCnpj { get; set; }
        public string ideInstancia { get; set; }
        public SendText[] sendText { get; set; }
    }
}
