/*
 * Plain holder for cStat, xMotivo, nProt and Mensagem, with the request and response XML kept as
 * strings rather than as XmlDocument.
 */
namespace Veltatec.NFe.Client.Results
{
    public class NFeRecepcaoEventoManifestacaoDestinatarioResult
    {
        public int cStat { get; set; }

        public string xMotivo { get; set; }

        public string nProt { get; set; }

        public string Mensagem { get; set; }

        public string XmlRequest { get; set; }

        public string XmlResponse { get; set; }
    }
}
