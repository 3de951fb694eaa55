/*
 * Plain property bags with only public string properties and no validation or logic, so each
 * property stays null until the caller sets it.
 */
namespace Veltatec.Api.HubDev.Client.Models.WhatsApp
{
    public class CreateInstance
    {
        public string cpfCnpj { get; set; }
        public string nome { get; set; }
        public string ide { get; set; }
    }
    public class QrCodInstance
    {
        public string cpfCnpj { get; set; }
        public string ide { get; set; }
    }
    public class SendPdf
    {
        public string cpfCnpj { get; set; }
        /// <summary>
        /// Named ideInstancia here, while the other two classes name theirs ide.
        /// </summary>
        public string ideInstancia { get; set; }
        public string numero { get; set; }
        public string texto { get; set; }
        public string base64 { get; set; }
    }
}
