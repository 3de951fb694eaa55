/*
 * Issuer details for sending NFe mail: company name and e-mail address, plus the SMTP host, login,
 * port and SSL setting to send through.
 */
namespace Veltatec.NFe.Monitor.BusinessArgs
{
    public class EmitenteNFeBusinessArgs
    {
        public string Razao { get; set; }
        public string Email { get; set; }

        public string SmtpHost { get; set; }
        public string SmtpUserName { get; set; }
        public string SmtpPassword { get; set; }
        public int SmtpPort { get; set; }
        public bool SmtpEnableSsl { get; set; }
    }
}
