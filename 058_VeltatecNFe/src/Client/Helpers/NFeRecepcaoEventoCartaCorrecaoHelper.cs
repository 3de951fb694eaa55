/*
 * Sends a correction-letter event for an NF-e through ISefazServico. It first queries the note's
 * protocol, so a note that is not authorized, or one that already has a registered correction with
 * the same sequence, is answered without a new submission. The result starts from the query
 * status. That status is then overwritten either by the already registered event or by the
 * submission response and its first returned event.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Model.Servicos.Consulta;
using Veltatec.NFe.Model.Servicos.Evento;
using Veltatec.NFe.Util.Utils;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Veltatec.NFe.Client.Helpers
{
    public static class NFeRecepcaoEventoCartaCorrecaoHelper
    {
        public static NFeRecepcaoEventoCartaCorrecaoResult EfetuarCartaCorrecao(this ISefazServico service,
                                                                                 int sequenciaEvento,
                                                                                 string chNFe,
                                                                                 string correcao,
                                                                                 string cnpj,
                                                                                 X509Certificate2 certificado)
        {
            // The query's cStat and xMotivo seed the result, so an early return still reports the
            // status that stopped the submission.
            var retConsSitNFe =
                service.NFeConsultaProtocolo(chNFe, certificado).RetornoServico as RetConsSitNFe;

            var result = new NFeRecepcaoEventoCartaCorrecaoResult
                         {
                             cStat = retConsSitNFe.cStat,
                             xMotivo = retConsSitNFe.xMotivo,
                             Mensagem = $"{DateTime.Now} - {retConsSitNFe.cStat} - {retConsSitNFe.xMotivo}"
                         };

            // Only codes accepted by NFeStatusHelper.IsAutorizada (100 or 150) go further. A null
            // or other code returns the query status unchanged.
            if (!NFeStatusHelper.IsAutorizada(retConsSitNFe.cStat)) return result;

            if (retConsSitNFe.procEventoNFe != null)
            {
                // Matching both the correction event type and nSeqEvento means a retry with the
                // same sequence returns the registered correction instead of sending it again. A
                // different sequence falls through to a new submission.
                var procEvento = Array.Find(retConsSitNFe.procEventoNFe,
                    p =>
                            p.evento?.infEvento?.tpEvento == TipoEvento.CartaCorrecao &&
                            p.evento.infEvento.nSeqEvento == sequenciaEvento);

                if (procEvento != null)
                {
                    var infEvento = procEvento.retEvento.infEvento;
                    var detEvento = procEvento?.evento?.infEvento?.detEvento;
                    // dhRegEvento is parsed with the pt-BR culture and replaces DateTime.Now in
                    // Mensagem, so the message carries the registration time.
                    var dataReg = ConvertibleUtils.ToDateTime(infEvento.dhRegEvento, CultureUtils.PT_BR);

                    result.cStat = infEvento.cStat;
                    result.xMotivo = infEvento.xMotivo;
                    result.Mensagem = $"{dataReg} - {infEvento.cStat} - {infEvento.xMotivo}";
                    result.nProt = infEvento.nProt;
                    result.dhRegEvento = dataReg;
                    result.descEvento = detEvento?.descEvento;
                    result.xCorrecao = detEvento?.xCorrecao;
                    result.xCondUso = detEvento?.xCondUso;

                    return result;
                }
            }

            var serie = NFeUtils.GetSerieFromChave(chNFe);
            var numeroNF = NFeUtils.GetNumeroFromChave(chNFe);
            // The lote id is the série concatenated with the number padded by PadLeftZero(9),
            // parsed as a long. With série "1" and padded number "000000123" it is 1000000123.
            var protocoloXML = service.NFeRecepcaoEventoCartaCorrecao(correcao,
                                   cnpj,
                                   chNFe,
                                   sequenciaEvento,
                                   Convert.ToInt64(serie + numeroNF.PadLeftZero(9)), certificado);

            var retEnvEvento = protocoloXML.RetornoServico;

            result.cStat = retEnvEvento.cStat;
            result.xMotivo = retEnvEvento.xMotivo;
            result.Mensagem = $"{DateTime.Now} - {retEnvEvento.cStat} - {retEnvEvento.xMotivo}";

            // Event details are copied only when cStat is 128 and at least one retEvento came
            // back. Otherwise the batch-level status from the lines above stays in the result.
            if (retEnvEvento.cStat == 128 && retEnvEvento.retEvento?.Length > 0)
            {
                var retEvento = retEnvEvento.retEvento.FirstOrDefault();

                var infEvento = retEvento?.infEvento;
                if (infEvento != null)
                {
                    // descEvento, xCorrecao and xCondUso are read from the first event of the
                    // deserialized request XML that was sent. Status, protocol and registration
                    // time come from the first returned event.
                    var envEvento = SerializerUtils.XmlDeserialize<envEvento>(protocoloXML.XmlRequest.OuterXml);
                    var detEvento = envEvento?.evento?.FirstOrDefault()?.infEvento?.detEvento;

                    var dataReg = ConvertibleUtils.ToDateTime(infEvento.dhRegEvento, CultureUtils.PT_BR);

                    result.cStat = infEvento.cStat;
                    result.xMotivo = infEvento.xMotivo;
                    result.Mensagem = $"{dataReg} - {infEvento.cStat} - {infEvento.xMotivo}";
                    result.nProt = infEvento.nProt;
                    result.dhRegEvento = dataReg;
                    result.descEvento = detEvento?.descEvento;
                    result.xCorrecao = detEvento?.xCorrecao;
                    result.xCondUso = detEvento?.xCondUso;
                }
            }

            return result;
        }
    }
}
