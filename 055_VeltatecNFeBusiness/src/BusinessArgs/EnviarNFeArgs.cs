/*
 * Carries one invoice's model, series, number, access key, issue time and XML for sending, plus a
 * receipt number, as plain settable properties with no checks.
 */
using System;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class EnviarNFeArgs
    {
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public string Numero { get; set; }
        public string Chave { get; set; }

        public DateTime Emissao { get; set; }
        public string XmlNFe { get; set; }

        public string NumeroRecibo { get; set; }
    }
}
