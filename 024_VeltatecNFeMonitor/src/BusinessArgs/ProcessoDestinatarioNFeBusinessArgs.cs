/*
 * Carries what is needed to send one NFe to its recipients: the note's model, series, number and
 * key, the issuer with its mail server, the target addresses, and the XML and PDF file names. Each
 * EmailConfig pairs an address with whether the PDF is sent too. EmailConfigComparer treats two
 * entries as equal when their addresses match, so a set or Distinct built with it keeps one entry
 * per address.
 */
using System.Collections.Generic;

namespace Veltatec.NFe.Monitor.BusinessArgs
{
    internal class ProcessoDestinatarioNFeBusinessArgs
    {
        //NFeBusinessArgs
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public string Numero { get; set; }
        public string Chave { get; set; }
        
        //EmitenteNFeBusinessArgs
        public EmitenteNFeBusinessArgs Emitente { get; set; }

        //NFeEnvioEmailBusinessArgs
        public IList<EmailConfig> Emails { get; set; }
        public string XmlNFeDestinatarioFileName { get; set; }
        public string PdfNFeDestinatarioFileName { get; set; }
        public string XmlNFeFileName { get; set; }
        public string PdfNFeFileName { get; set; }

        public ProcessoDestinatarioNFeBusinessArgs()
        {
            // Starts empty so addresses can be added without a null check.
            Emails = new List<EmailConfig>();
        }
    }

    internal class EmailConfig
    {
        public string Email { get; set; }
        public bool IsEnviarPdf { get; set; }

        public EmailConfig()
        {
        }

        public EmailConfig(string email, bool isEnviarPdf)
        {
            Email = email;
            IsEnviarPdf = isEnviarPdf;
        }

        public override string ToString()
        {
            return Email ?? base.ToString();
        }
    }

    internal class EmailConfigComparer : EqualityComparer<EmailConfig>
    {
        public override bool Equals(EmailConfig config1, EmailConfig config2)
        {
            if (config1 == null && config2 == null)
                return true;
            if (config1 == null || config2 == null)
                return false;
            // Ordinal, case-sensitive match on the address only; IsEnviarPdf is ignored, so the
            // same address with different PDF flags counts as one.
            return config1.Email == config2.Email;
        }

        public override int GetHashCode(EmailConfig config)
        {
            return config.Email.Length.GetHashCode();
        }
    }
}
