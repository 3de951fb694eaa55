/*
 * Holds the settings shared by service requests: service version, environment, release package,
 * server path, a Type, the XML validation and technical-responsible flags, the signing
 * certificate, and the token id with its CSC. InfNFeArgs inherits these, so every invoice request
 * carries them.
 */
using Veltatec.NFe.Model.Enums;
using System;
using System.Security.Cryptography.X509Certificates;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfArgs
    {
        public VersaoServico Versao { get; set; }

        public TipoAmbiente TipoAmbiente { get; set; }

        public PacoteLiberacao PacoteLiberacao { get; set; }

        public string ServerPath { get; set; }

        public Type Type { get; set; }

        public bool IsValidarXml { get; set; }

        public bool IsRequerResponsavelTecnico { get; set; }

        public X509Certificate2 Certificado { get; set; }

        public string cIdToken { get; set; }

        public string Csc { get; set; }
    }
}
