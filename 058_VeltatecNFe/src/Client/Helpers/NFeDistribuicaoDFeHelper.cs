/*
 * Wraps the DF-e distribution call of ISefazServico in two extension methods.
 * EfetuarNFeDistDFeInteresse pages through the distribution feed from a starting NSU. It unzips
 * each returned document, keeps only resNFe summaries with tpNF and cSitNFe equal to 1, counts
 * them and hands each one to an optional callback. EfetuarNFeDistDFeDownload queries a single
 * access key with NSU "0" and returns the first unzipped procNFe document it finds. Both methods
 * treat 138 as the only status that carries documents, and both throw InvalidOperationException
 * when a 138 reply has no lote entries.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Veltatec.Base.Utils;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe;
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe.Schemas;
using Veltatec.NFe.Util.Utils;

namespace Veltatec.NFe.Client.Helpers
{
    public static class NFeDistribuicaoDFeHelper
    {
        /// <summary>
        /// Documents are streamed through onDocumentosLocalizados rather than stored. The returned
        /// result holds only a status, a message and the number of documents delivered. Each page's
        /// ultNSU becomes the starting NSU of the next request.
        /// </summary>
        public static NFeDistDFeInteresseResult EfetuarNFeDistDFeInteresse(
            this ISefazServico service, string ultNSU, string cnpj, X509Certificate2 certificado,
            Action<NFeDistDFeInteresseLoteResult> onDocumentosLocalizados = null)
        {
            NFeDistDFeInteresseResult returnResult = new NFeDistDFeInteresseResult();

            bool repetir = true;

            while (repetir)
            {
                try
                {
                    RetDistDFeInt retDistDFeIntResult = service.NFeDistribuicaoDFe(cnpj, null, ultNSU, certificado).RetornoServico;

                    // Status and message are overwritten on every page until the first document is
                    // counted. So a first 138 page whose entries were all filtered out, followed
                    // by a page with another status, leaves that later status in the result.
                    if (returnResult.Count == 0)
                    {
                        returnResult.cStat = retDistDFeIntResult.cStat;
                        returnResult.xMotivo = retDistDFeIntResult.xMotivo;
                    }

                    if (retDistDFeIntResult.cStat == 138) // 138 - Documento(s) localizado(s)
                    {
                        if (retDistDFeIntResult.loteDistDFeInt == null || retDistDFeIntResult.loteDistDFeInt.Length == 0)
                        {
                            throw new InvalidOperationException("Falha no Processamento da Requisição de Distribuição de DF-e.");
                        }

                        foreach (var loteDistDFeInt in retDistDFeIntResult.loteDistDFeInt)
                        {
                            #region Preencher NFeDistDFeInteresseLoteResult

                            string schema = loteDistDFeInt.schema;
                            string xml = CompressUtils.UnZip(loteDistDFeInt.XmlNfe);
                            string nsu = Convert.ToString(loteDistDFeInt.NSU);

                            string chNFe = null;
                            DateTime? dhEmi = null;
                            DateTime? dhRecbto = null;
                            decimal vNF = 0;
                            string xNome = null;

                            // Only resNFe summaries with tpNF 1 and cSitNFe 1 fill chNFe. Other
                            // summaries, and any schema other than resNFe or procNFe, leave chNFe
                            // null and are skipped at the IsNullOrEmpty check below.
                            if (schema.StartsWith("resNFe"))
                            {
                                resNFe resNFe = SerializerUtils.XmlDeserialize<resNFe>(xml);
                                if (resNFe.tpNF == 1 && resNFe.cSitNFe == 1)
                                {
                                    chNFe = resNFe.chNFe;
                                    dhEmi = resNFe.dhEmi;
                                    dhRecbto = resNFe.dhRecbto;
                                    xNome = resNFe.xNome;
                                    vNF = resNFe.vNF;
                                }
                            }
                            else if (schema.StartsWith("procNFe"))
                            {
                                continue;
                            }

                            if (string.IsNullOrEmpty(chNFe))
                            {
                                continue;
                            }

                            NFeDistDFeInteresseLoteResult nFeDistDFeInteresseLoteResult = new NFeDistDFeInteresseLoteResult
                            {
                                NSU = nsu,
                                chNFe = chNFe,
                                dhEmi = dhEmi,
                                dhRecbto = dhRecbto,
                                xNome = xNome,
                                vNF = vNF
                            };
                            // Count drives both the status capture at the top of the loop and the
                            // partial-result return in the catch block.
                            returnResult.Count++;

                            onDocumentosLocalizados?.Invoke(nFeDistDFeInteresseLoteResult);

                            #endregion
                        }
                    }
                    else
                    {
                        // Se o cStat não for 138 (Documento(s) localizado(s)) deverá finalizar o download.
                        break;
                    }

                    // The next request resumes from the ultNSU this reply reports, and the loop
                    // repeats while that value does not exceed maxNSU. The loop also ends through
                    // the break on any status other than 138, or through an exception.
                    ultNSU = Convert.ToString(retDistDFeIntResult.ultNSU);

                    repetir = retDistDFeIntResult.ultNSU <= retDistDFeIntResult.maxNSU;
                }
                catch (WebException)
                {
                    // A network failure after at least one document was delivered returns what was
                    // gathered so far. With nothing delivered, the WebException propagates to the
                    // caller.
                    if (returnResult.Count > 0) { return returnResult; }

                    throw;
                }
            }

            return returnResult;
        }

        public static NFeDistDFeDownloadResult EfetuarNFeDistDFeDownload(
            this ISefazServico service, string chNFe, string cnpj, X509Certificate2 certificado)
        {
            // A key-specific query passes the access key and "0" as the NSU instead of paging by
            // NSU.
            RetDistDFeInt retDistDFeIntResult = service.NFeDistribuicaoDFe(cnpj, chNFe, "0", certificado).RetornoServico;

            var result = new NFeDistDFeDownloadResult
            {
                cStat = retDistDFeIntResult.cStat,
                xMotivo = retDistDFeIntResult.xMotivo
            };

            if (retDistDFeIntResult.cStat == 138)
            {
                if (retDistDFeIntResult.loteDistDFeInt == null || retDistDFeIntResult.loteDistDFeInt.Length == 0)
                {
                    throw new InvalidOperationException("Falha no Processamento da Requisição de Distribuição de DF-e.");
                }

                for (int i = 0; i < retDistDFeIntResult.loteDistDFeInt.Length; i++)
                {
                    var loteDistDFeInt = retDistDFeIntResult.loteDistDFeInt[i];

                    string schema = loteDistDFeInt.schema;
                    string xml = CompressUtils.UnZip(loteDistDFeInt.XmlNfe);

                    if (schema.StartsWith("procNFe"))
                    {
                        // The first procNFe entry ends the search. It returns a new result built
                        // from that XML alone, and the result object prepared above is not used.
                        return new NFeDistDFeDownloadResult(xml);
                    }
                }

                // Reaching here with status 138 means no entry had a procNFe schema. The status is
                // then replaced by 633, with a message attributing it to missing recipient
                // manifestation.
                if (string.IsNullOrEmpty(result.NFeProcXml))
                {
                    result.cStat = 633;
                    result.xMotivo = "NF-e indisponível para download devido a ausência de Manifestação do Destinatário.";
                }
            }

            return result;
        }
    }
}
