/*
 * Sends a recipient-manifestation event for an NF-e and maps the SEFAZ reply into a result that
 * also carries the raw request and response XML. No protocol query precedes the submission, so
 * every call reaches the service.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Util.Utils;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Veltatec.NFe.Client.Helpers
{
    public static class NFeRecepcaoEventoManifestacaoDestinatarioHelper
    {
        public static NFeRecepcaoEventoManifestacaoDestinatarioResult
            EfetuarManifestacaoDestinatario(this ISefazServico service,
                                            int sequenciaEvento,
                                            string chaveNFe,
                                            TipoEventoManifestacaoDestinatario tipoEvento,
                                            string justificativa,
                                            string cnpj,
                                            X509Certificate2 certificado)
        {
            var result = new NFeRecepcaoEventoManifestacaoDestinatarioResult();

            var serie = NFeUtils.GetSerieFromChave(chaveNFe);
            var numeroNF = NFeUtils.GetNumeroFromChave(chaveNFe);

            // Série concatenated with the padded number, parsed as a long. For example, série "1"
            // and padded number "000000123" give lote 1000000123.
            var lote = Convert.ToInt64(serie + numeroNF.PadLeftZero(9));

            var protocoloXML = service.NFeRecepcaoEventoManifestacaoDestinatario(justificativa,
                                    cnpj,
                                    chaveNFe,
                                    sequenciaEvento,
                                    lote,
                                    tipoEvento, certificado);

            var retEnvEvento = protocoloXML.RetornoServico;
            
            result.cStat = retEnvEvento.cStat;
            result.xMotivo = retEnvEvento.xMotivo;
            // Both XML strings are stored before any status check, so they are available even when
            // the event is rejected.
            result.XmlRequest = protocoloXML.XmlRequest.OuterXml;
            result.XmlResponse = protocoloXML.XmlResponse.OuterXml;
            result.Mensagem = $"{DateTime.Now} - {retEnvEvento.cStat} - {retEnvEvento.xMotivo}";

            // Only cStat 128 with a non-empty retEvento lets the first event's status, protocol
            // and registration time replace the batch-level values. Otherwise nProt is left unset
            // and Mensagem keeps DateTime.Now.
            if (retEnvEvento.cStat == 128 && retEnvEvento.retEvento?.Length > 0)
            {
                var infEvento = retEnvEvento.retEvento.FirstOrDefault()?.infEvento;

                if (infEvento != null)
                {
                    result.cStat = infEvento.cStat;
                    result.nProt = infEvento.nProt;
                    result.xMotivo = infEvento.xMotivo;
                    result.Mensagem =
                        $"{ConvertibleUtils.ToDateTime(infEvento.dhRegEvento, CultureUtils.PT_BR)} - {infEvento.cStat} - {infEvento.xMotivo}";
                }
            }

            return result;
        }
    }
}
