/*
 * Builds the XML documents exchanged with the NF-e/NFC-e web services: status query, batch
 * submission, receipt and situation queries, number-range voiding (inutilização), the
 * cancellation, correction-letter and recipient-manifestation events, the distribution query and
 * the processed-invoice wrapper. Each service method fills a model object and signs it with the
 * certificate when the message carries a signature. It then serializes the model through
 * SerializerUtils and, only when asked, validates the result against the XSD located from type,
 * version and serverPath. Invoice generation starts from InfNFeArgs: the private Create* methods
 * turn each argument group into its model part. The assembled model then goes to the overload that
 * checks certificate and recipient rules, fills key, check digit, Id, version and technical
 * responsible, signs, adds the NFC-e QR code and validates. In homologation, several fields are
 * overwritten with fixed texts saying the document has no fiscal value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Veltatec.NFe.Util.Extensions;
using Veltatec.NFe.SchemaXML.Utils;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.BusinessArgs.InfNFeCobranca;
using Veltatec.NFe.Business.BusinessArgs.InfNFeDetProduto;
using Veltatec.NFe.Business.BusinessArgs.InfNFeTransp;
using Veltatec.NFe.Business.Extensions;
using Veltatec.NFe.Business.Utils;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe;
using Veltatec.NFe.Model.InfNFe.Cobranca;
using Veltatec.NFe.Model.InfNFe.Destinatario;
using Veltatec.NFe.Model.InfNFe.Detalhe;
using Veltatec.NFe.Model.InfNFe.Detalhe.ProdutoEspecifico;
using Veltatec.NFe.Model.InfNFe.Detalhe.ProdutoEspecifico.Combustiveis;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Federal;
using Veltatec.NFe.Model.InfNFe.Emitente;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.InfNFe.Observacoes;
using Veltatec.NFe.Model.InfNFe.Pagamento;
using Veltatec.NFe.Model.InfNFe.ResponsavelTecnico;
using Veltatec.NFe.Model.InfNFe.Total;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs;
using Veltatec.NFe.Model.InfNFe.Transporte;
using Veltatec.NFe.Model.Servicos.Autorizacao;
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe;
using Veltatec.NFe.Model.Servicos.Evento;
using Veltatec.NFe.Model.Servicos.Inutilizacao;
using Veltatec.NFe.Model.Servicos.Recepcao.Retorno;
using Veltatec.NFe.Model.Servicos.Status;
using Veltatec.NFe.Model.Servicos.Consulta;
using Veltatec.NFe.RT;
using Veltatec.NFe.Util.Utils;
using Veltatec.NFe.Common.Utils;

namespace Veltatec.NFe.Business.Helpers
{
    /// <summary>
    /// Funções Auxiliares para documentos xml referentes às Notas Fiscais Eletrônicas
    /// </summary>
    /// <remarks>Documentado em 18/05/2014</remarks>
    public static partial class XmlDocumentHelper
    {
        #region Constants

        private const string NFE_EMITIDA_EM_CONTINGENCIA_IDE_JUST = "EMITIDA EM CONTINGENCIA";
        /// <summary>
        /// Recipient name that CreateDest writes into every homologation invoice, replacing
        /// whatever name was supplied.
        /// </summary>
        private const string NFE_EMITIDA_EM_HOMOLOGACAO_DESTINATARIO_NOME = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
        /// <summary>
        /// Replaces the description of the first item only (index 0) when CreateDet runs in
        /// homologation; later items keep their own text.
        /// </summary>
        private const string NFE_EMITIDA_EM_HOMOLOGACAO_PRODUTO_DESCRICAO = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
        /// <summary>
        /// CreateInfAdic writes this into infAdFisco and puts it in front of infCpl whenever the
        /// environment is homologation.
        /// </summary>
        private const string NFE_EMITIDA_EM_HOMOLOGACAO_INF_ADICIONAIS = "**SEM VALIDADE FISCAL AMBIENTE DE HOMOLOGACAO**";

        #endregion

        #region Servicos XML

        #region GetConsStatServXml

        /// <summary>
        /// Gerar o XML do arquivo consStatServ.xml
        /// </summary>
        /// <parma name="ambiente">1 - Produção ; 2 - Homologação</parma>
        /// <param name="uf"></param>
        /// <param name="versaoServico"></param>
        /// <param name="type"></param>
        /// <param name="serverPath"></param>
        /// <param name="isValidarXml"></param>
        /// <returns></returns>
        /// <remarks>Documentado em 18/05/2014</remarks>
        public static XmlDocument GetConsStatServXml(int ambiente, Estado uf, VersaoServico versaoServico, Type type, string serverPath, bool isValidarXml = false)
        {
            // The enum Description of the version is used twice, as the versao attribute and as
            // the key for locating the XSD, so the message and the schema always refer to the same
            // version text.
            var versaoServicoDesc = versaoServico.Description();
            // ambiente is the numeric environment code (1 production, 2 homologation, per the
            // method's doc), converted to TipoAmbiente by value.
            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);

            var consStatServ = new ConsStatServ
                                   {
                                       tpAmb = tpAmb,
                                       cUF = uf,
                                       versao = versaoServicoDesc
                                   };
            var doc = SerializerUtils.XmlSerialize(consStatServ);

            // Validation is opt-in here (default false); the root element name comes from the
            // model's root attribute, so it matches the element the serializer wrote.
            if (isValidarXml)
            {
                string xsd = XsdUtils.GetXsdConsStatServ(type, versaoServicoDesc, serverPath);
                string rootAttributeName = consStatServ.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(doc, xsd, rootAttributeName);
            }

            return doc;
        }

        #endregion GetConsStatServXml

        #region GetEnviNFeXml

        /// <summary>
        /// Gerar o EnviNfe
        /// </summary>
        /// <param name="uf"></param>
        /// <param name="versaoServico"></param>
        /// <param name="idLote"></param>
        /// <param name="indSinc"></param>
        /// <param name="nfeXml"></param>
        /// <param name="type"></param>
        /// <param name="serverPath"></param>
        /// <param name="isValidarXml"></param>
        /// <returns></returns>
        /// <remarks>Documentado em 18/05/2014</remarks>
        public static XmlDocument GetEnviNFeXml(Estado uf, VersaoServico versaoServico, long idLote, IndicadorSincronizacao indSinc, string nfeXml, Type type, string serverPath
            , bool isValidarXml = false)
        {
            var versaoServicoDesc = versaoServico.Description();

            // The invoice text is deserialized into the model so it can be embedded inside the
            // enviNFe batch and written out again as one document; this method adds no signature
            // of its own.
            var nfe = SerializerUtils.XmlDeserialize<Veltatec.NFe.Model.NFe>(nfeXml);
            var enviNfe = new EnviNFe(versaoServicoDesc, idLote, indSinc, nfe);
            // The serializer receives a flag that is true only when the target state is PR, so the
            // output for that state can differ from the output for every other state.
            var isPr = uf == Estado.PR;
            var doc = SerializerUtils.XmlSerialize(enviNfe, isPr);

            if (isValidarXml)
            {
                // The batch XSD is chosen from the same version text written into the enviNFe
                // versao attribute.
                string xsd = XsdUtils.GetXsdEnviarLoteNFe(type, versaoServicoDesc, serverPath);
                string rootAttributeName = enviNfe.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(doc, xsd, rootAttributeName);
            }

            return doc;
        }

        #endregion GetEnviNFeXml

        #region GetConsReciNFeXml

        /// <summary>
        /// Gerar o XML do arquivo consReciNFe.xml
        /// </summary>
        /// <param name="versaoServico"></param>
        /// <param name="ambiente"></param>
        /// <param name="nRec"></param>
        /// <param name="type"></param>
        /// <param name="serverPath"></param>
        /// <param name="isValidarXml"></param>
        /// <returns></returns>
        public static XmlDocument GetConsReciNFeXml(VersaoServico versaoServico, int ambiente, string nRec, Type type, string serverPath, bool isValidarXml = false)
        {
            var versaoServicoDesc = versaoServico.Description();
            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);

            // nRec is the receipt number taken as given; it is not trimmed or checked here, and
            // only the schema validation below, if requested, would reject a malformed value.
            var consReciNfe = new ConsReciNFe
            {
                versao = versaoServicoDesc,
                tpAmb = tpAmb,
                nRec = nRec
            };
            var doc = SerializerUtils.XmlSerialize(consReciNfe);

            if (isValidarXml)
            {
                string xsd = XsdUtils.GetXsdConsReciNFe(type, versaoServicoDesc, serverPath);
                string rootAttributeName = consReciNfe.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(doc, xsd, rootAttributeName);
            }

            return doc;
        }

        #endregion GetConsReciNFeXml

        #region GetConsSitNFeXml

        /// <summary>
        /// Gerar o XML do arquivo consSitNFe.xml
        /// </summary>
        /// <param name="versaoServico"></param>
        /// <param name="ambiente"></param>
        /// <param name="chNFe"></param>
        /// <param name="type"></param>
        /// <param name="serverPath"></param>
        /// <param name="isValidarXml"></param>
        /// <returns></returns>
        /// <remarks>Documentado em 18/05/2014</remarks>
        public static XmlDocument GetConsSitNFeXml(VersaoServico versaoServico, int ambiente, string chNFe, Type type, string serverPath, bool isValidarXml = false)
        {
            var versaoServicoDesc = versaoServico.Description();
            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);

            // chNFe is passed through as given, so any check of its length or digits is left to
            // the optional schema validation.
            var consSitNfe = new ConsSitNFe
            {
                versao = versaoServicoDesc,
                tpAmb = tpAmb,
                chNFe = chNFe
            };

            var doc = SerializerUtils.XmlSerialize(consSitNfe);

            if (isValidarXml)
            {
                string xsd = XsdUtils.GetXsdConsSitNFe(type, versaoServicoDesc, serverPath);
                string rootAttributeName = consSitNfe.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(doc, xsd, rootAttributeName);
            }

            return doc;
        }

        #endregion GetConsSitNFeXml

        #region GetInutNFeXml

        /// <summary>
        /// Gerar o XML do arquivo inutNFe.xml
        /// </summary>
        /// <param name="versaoServico"></param>
        /// <param name="ambiente"></param>
        /// <param name="uf"></param>
        /// <param name="cnpj"></param>
        /// <param name="modelo"></param>
        /// <param name="serie"></param>
        /// <param name="nNFIni"></param>
        /// <param name="nNFFin"></param>
        /// <param name="xJust"></param>
        /// <param name="certificado"></param>
        /// <param name="type"></param>
        /// <param name="serverPath"></param>
        /// <param name="isValidarXml"></param>
        /// <returns></returns>
        /// <remarks>Documentado em 18/05/2014</remarks>
        public static XmlDocument GetInutNFeXml(VersaoServico versaoServico, int ambiente, Estado uf, string cnpj, string modelo, string serie, int nNFIni, int nNFFin
            , string xJust, X509Certificate2 certificado, Type type, string serverPath, bool isValidarXml = true)
        {
            var versaoServicoDesc = versaoServico.Description();

            // The CNPJ is reduced to digits before it enters the Id, so a masked value with dots,
            // slash and dash contributes only its 14 digits.
            cnpj = StringUtils.OnlyNumericChars(cnpj);

            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);

            // modelo arrives as a string code: the enum parsed from it fills the mod field, while
            // the raw string is concatenated into the Id below.
            var mod = EnumUtils.GetEnumByValue<ModeloDocumento>(modelo);

            // Two-digit year from the local clock, parsed to an integer; the same value feeds both
            // the Id and the ano field, so the two always agree.
            var anoAtual = System.DateTime.Now.ToString("yy").ToInteger();

            //ID + cUF + ano (2 dígitos) + CNPJ + modelo + série + nNFIni + nNFFin
            var id = "ID" +
                     ((int)uf) +
                     anoAtual +
                     cnpj +
                     modelo +
                     serie.PadLeft(3, '0') +
                     Convert.ToString(nNFIni).PadLeft(9, '0') +
                     Convert.ToString(nNFFin).PadLeft(9, '0');

            // Example of the Id built above: state code 35, year YY, a 14-digit CNPJ, modelo "55",
            // serie "1" padded to "001", nNFIni 10 padded to "000000010" and nNFFin 20 padded to
            // "000000020" give "ID35YY" + CNPJ + "55001000000010000000020".
            var infInut = new InfInut
                              {
                                  Id = id,
                                  tpAmb = tpAmb,
                                  cUF = uf,
                                  ano = anoAtual,
                                  CNPJ = cnpj.OnlyNumericChars(),
                                  mod = mod,
                                  serie = serie.ToInteger(),
                                  nNFIni = nNFIni,
                                  nNFFin = nNFFin,
                                  xJust = xJust
                              };

            var inutNfe = new InutNFe
                              {
                                  versao = versaoServicoDesc,
                                  infInut = infInut
                              };

            // The signature references infInut.Id, so the Id must already be final when signing
            // happens; serialization comes after so the written document includes the Signature
            // element.
            inutNfe.Signature = AssinaturaUtils.GetSignature<InutNFe>(inutNfe, infInut.Id, certificado);

            var doc = SerializerUtils.XmlSerialize(inutNfe);

            // Unlike the other service builders, this method validates by default (isValidarXml =
            // true), and it reads the root name from the serialized document rather than from the
            // model.
            if (isValidarXml)
            {
                string xsd = XsdUtils.GetXsdInutNFe(type, versaoServicoDesc, serverPath);
                string rootAttributeName = doc.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(doc, xsd, rootAttributeName);
            }

            return doc;
        }

        #endregion GetInutNFeXml

        #region GetEnvEventoCancelamentoXml

        /// <summary>
        /// Builds the infEvento shared by the cancellation, correction-letter and manifestation
        /// builders; each caller supplies its own event code and already-filled detEvento.
        /// </summary>
        private static infEvento CreateInfEvento(Estado ufOrgao, int ambiente, string cnpj, int tpEvento, string chNFe, int nSeqEvento, detEvento detEvento, string verEvento)
        {
            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);
            // Id layout is "ID" + event code + access key + sequence padded to two characters.
            // Example: code 110111, key K and nSeqEvento 1 give "ID110111K01"; the event date is
            // the local time at call time, with its UTC offset.
            string id = "ID" + tpEvento + chNFe + FormaterUtils.FormatInteger(nSeqEvento).PadLeft(2, '0');
            return new infEvento(cnpj)
            {
                Id = id,
                cOrgao = ufOrgao,
                tpAmb = tpAmb,
                chNFe = chNFe,
                dhEvento = FormaterUtils.FormatDate(System.DateTime.Now, "yyyy-MM-ddTHH:mm:sszzz"),
                tpEvento = tpEvento,
                nSeqEvento = nSeqEvento,
                verEvento = verEvento,
                detEvento = detEvento
            };
        }

        /// <summary>
        /// Builds and signs a cancellation event batch (event code 110111) for an authorized
        /// invoice identified by chNFe and its authorization protocol nProt.
        /// </summary>
        public static XmlDocument GetEnvEventoCancelamentoXml(VersaoServico versaoServico, string nProt, string xJust, Estado ufOrgao, int ambiente, string cnpj, string chNFe, int nSeqEvento
            , long idLote, X509Certificate2 certificado, string serverPath, bool isValidarXml = false)
        {
            // The justification is cleaned of special characters and trimmed before any check, so
            // the limits below apply to the cleaned text: an input that reaches 15 characters only
            // through surrounding spaces is rejected.
            xJust = xJust == null ? null : StringUtils.RemoveSpecials(xJust)?.Trim();
            // Null or empty, under 15 and over 255 characters each throw before any model object
            // is built or signed.
            if (string.IsNullOrEmpty(xJust))
            {
                throw new Exception("A justificativa para 'Cancelamento' não pode ser nula.");
            }
            if (xJust.Length < 15)
            {
                throw new Exception("A justificativa para 'Cancelamento' deve conter no mínimo 15 caracteres.");
            }
            if (xJust.Length > 255)
            {
                throw new Exception("A justificativa para 'Cancelamento' deve conter no máximo 255 caracteres.");
            }

            // One version text serves as the event version, the detail version and the batch
            // version.
            var verEvento = versaoServico.Description();
            var detEvento = new detEvento
                                {
                                    versao = verEvento,
                                    descEvento = @"Cancelamento",
                                    nProt = nProt,
                                    xJust = xJust
                                };
            // 110111 is the event code for this cancellation, written into both tpEvento and the
            // Id prefix by CreateInfEvento.
            var infEvento = CreateInfEvento(ufOrgao, ambiente, cnpj, 110111, chNFe, nSeqEvento, detEvento, verEvento);

            var evento = new Veltatec.NFe.Model.Servicos.Evento.evento
                                      {
                                          versao = verEvento,
                                          infEvento = infEvento
                                      };

            // The signature references infEvento.Id, so it covers the event body; the envEvento
            // batch is created only after signing, so the batch carries the signed event.
            evento.Signature = AssinaturaUtils.GetSignature<Veltatec.NFe.Model.Servicos.Evento.evento>(evento, evento.infEvento.Id, certificado);

            var envEvento = new envEvento(verEvento, idLote, evento);

            var doc = SerializerUtils.XmlSerialize(envEvento);

            if (isValidarXml)
            {
                // The cancellation XSD locator takes only version and serverPath; no type
                // parameter is involved here, unlike the invoice and query builders.
                string xsd = XsdUtils.GetXsdEnvEventoCancNFe(verEvento, serverPath);
                string rootAttributeName = envEvento.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(doc, xsd, rootAttributeName);
            }

            return doc;
        }

        #endregion GetEnvEventoCancelamentoXml

        #region GetEnvEventoEventoCartaCorrecaoXml

        /// <summary>
        /// Builds and signs a correction-letter event batch (event code 110110) whose free text is
        /// xCorrecao.
        /// </summary>
        public static XmlDocument GetEnvEventoEventoCartaCorrecaoXml(VersaoServico versaoServico, string xCorrecao, Estado ufOrgao, int ambiente, string cnpj, string chNFe, int nSeqEvento
            , long idLote, X509Certificate2 certificado, string serverPath, bool isValidarXml = false)
        {
            // Cleaning and trimming happen before the checks, exactly as for the cancellation
            // justification.
            xCorrecao = xCorrecao == null ? null : StringUtils.RemoveSpecials(xCorrecao)?.Trim();
            if (string.IsNullOrEmpty(xCorrecao))
            {
                throw new Exception("O texto livre para 'Carta de Correção' não pode ser nula.");
            }
            if (xCorrecao.Length < 15)
            {
                throw new Exception("O texto livre para 'Carta de Correção' deve conter no mínimo 15 caracteres.");
            }
            // The correction text allows up to 1000 characters, against 255 for justifications;
            // the minimum is the same 15.
            if (xCorrecao.Length > 1000)
            {
                throw new Exception("O texto livre para 'Carta de Correção' deve conter no máximo 1000 caracteres.");
            }

            var verEvento = versaoServico.Description();
            // The detail carries the fixed conditions-of-use text xCondUso next to the caller's
            // correction text; descEvento is written without accents.
            var detEvento = new detEvento
                                {
                                    versao = verEvento,
                                    descEvento = "Carta de Correcao",
                                    xCondUso = "A Carta de Correcao e disciplinada pelo paragrafo 1o-A do art. 7o do Convenio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularizacao " +
                                               "de erro ocorrido na emissao de documento fiscal, desde que o erro nao esteja relacionado com: I - as variaveis que determinam o valor do imposto tais como: " +
                                               "base de calculo, aliquota, diferenca de preco, quantidade, valor da operacao ou da prestacao; II - a correcao de dados cadastrais que implique mudanca do " +
                                               "remetente ou do destinatario; III - a data de emissao ou de saida.",
                                    xCorrecao = xCorrecao
                                };
            // 110110 is the correction-letter event code used for both tpEvento and the Id.
            var infEvento = CreateInfEvento(ufOrgao, ambiente, cnpj, 110110, chNFe, nSeqEvento, detEvento, verEvento);

            var evento = new Veltatec.NFe.Model.Servicos.Evento.evento
            {
                versao = verEvento,
                infEvento = infEvento
            };

            // Signing must come after infEvento is complete, because the signature covers the
            // element named by infEvento.Id.
            evento.Signature = AssinaturaUtils.GetSignature<Veltatec.NFe.Model.Servicos.Evento.evento>(evento, evento.infEvento.Id, certificado);

            var envEvento = new envEvento(verEvento, idLote, evento);

            var doc = SerializerUtils.XmlSerialize(envEvento);

            if (isValidarXml)
            {
                string xsd = XsdUtils.GetXsdEnvCCe(verEvento, serverPath);
                string rootAttributeName = envEvento.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(doc, xsd, rootAttributeName);
            }

            return doc;
        }

        #endregion GetEnvEventoEventoCartaCorrecaoXml

        #region GetEnvEventoManifestacaoDestinatarioXml

        /// <summary>
        /// Manifestação do Destinatário da NF-e
        /// </summary>
        /// <param name="versaoServico"></param>
        /// <param name="xJust"></param>
        /// <param name="ufOrgao"></param>
        /// <param name="ambiente"></param>
        /// <param name="cnpj"></param>
        /// <param name="tipoEvento"></param>
        /// <param name="chNFe"></param>
        /// <param name="nSeqEvento"></param>
        /// <param name="idLote"></param>
        /// <param name="certificado"></param>
        /// <param name="serverPath"></param>
        /// <param name="isValidarXml"></param>
        /// <returns></returns>
        public static XmlDocument GetEnvEventoManifestacaoDestinatarioXml(VersaoServico versaoServico, string xJust, Estado ufOrgao, int ambiente, string cnpj, TipoEventoManifestacaoDestinatario tipoEvento
            , string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, string serverPath, bool isValidarXml = false)
        {
            // The justification is kept only for OperacaoNaoRealizada; for every other
            // manifestation type it is forced to null, so a justification sent with, for example,
            // a confirmation event is dropped without error.
            xJust = tipoEvento != TipoEventoManifestacaoDestinatario.OperacaoNaoRealizada ? null : xJust == null ? null : StringUtils.RemoveSpecials(xJust)?.Trim();

            // The enum Description becomes both descEvento and the label quoted in the error
            // messages below.
            var descricao = tipoEvento.Description();

            // Only OperacaoNaoRealizada requires a justification, with the same 15–255 character
            // rule as cancellation; the other types pass with xJust null.
            if (tipoEvento == TipoEventoManifestacaoDestinatario.OperacaoNaoRealizada)
            {
                if (string.IsNullOrEmpty(xJust))
                {
                    throw new Exception($"A justificativa para '{descricao}' não pode ser nula.");
                }
                if (xJust.Length < 15)
                {
                    throw new Exception($"A justificativa para '{descricao}' deve conter no mínimo 15 caracteres.");
                }
                if (xJust.Length > 255)
                {
                    throw new Exception($"A justificativa para '{descricao}' deve conter no máximo 255 caracteres.");
                }
            }

            var verEvento = versaoServico.Description();

            var detEvento = new detEvento
            {
                versao = verEvento,
                descEvento = descricao,
                xJust = xJust
            };

            // The manifestation enum's numeric value is itself the event code passed to
            // CreateInfEvento.
            var infEvento = CreateInfEvento(ufOrgao, ambiente, cnpj, (int)tipoEvento, chNFe, nSeqEvento, detEvento, verEvento);

            var evento = new Veltatec.NFe.Model.Servicos.Evento.evento
            {
                versao = verEvento,
                infEvento = infEvento
            };

            evento.Signature = AssinaturaUtils.GetSignature<Veltatec.NFe.Model.Servicos.Evento.evento>(evento, evento.infEvento.Id, certificado);

            var envEvento = new envEvento(verEvento, idLote, evento);

            var doc = SerializerUtils.XmlSerialize(envEvento);

            if (isValidarXml)
            {
                // Manifestation events are validated against the recipient-confirmation XSD for
                // the event version.
                string xsd = XsdUtils.GetXsdEnvConfRecebto(verEvento, serverPath);
                string rootAttributeName = envEvento.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(doc, xsd, rootAttributeName);
            }

            return doc;
        }

        #endregion GetEnvEventoManifestacaoDestinatarioXml

        #region GetDistDFeIntXml

        /// <summary>
        /// Gerar o XML do arquivo distDFeInt.xml
        /// </summary>
        /// <param name="versaoServico"></param>
        /// <param name="ambiente"></param>
        /// <param name="ufAutor"></param>
        /// <param name="cnpj"></param>
        /// <param name="chNFe"></param>
        /// <param name="ultNSU"></param>
        /// <param name="serverPath"></param>
        /// <param name="isValidarXml"></param>
        /// <returns></returns>
        public static XmlDocument GetDistDFeIntXml(VersaoServico versaoServico, int ambiente, Estado ufAutor, string cnpj, string chNFe, string ultNSU, string serverPath, bool isValidarXml = false)
        {
            // ambiente is converted by value exactly as in the other builders; the CNPJ is reduced
            // to digits before it is stored.
            var tipoAmbiente = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);
            var versao = versaoServico.Description();

            var distDFe = new distDFeInt
            {
                versao = versao,
                tpAmb = tipoAmbiente,
                cUFAutor = ufAutor,
                CNPJ = StringUtils.OnlyNumericChars(cnpj)
            };

            // The two query forms are exclusive: a non-empty access key produces a consChNFe
            // query, and otherwise the query asks by last NSU; the document never carries both.
            if (!string.IsNullOrEmpty(chNFe))
            {
                distDFe.consChNFe = new consChNFe
                {
                    chNFe = chNFe
                };
            }
            else
            {
                // ultNSU is left-padded with zeros to 15 characters, for example "123" becomes
                // "000000000000123".
                distDFe.distNSU = new distNSU
                {
                    ultNSU = ultNSU.PadLeft(15, '0')
                };
            }

            var doc = SerializerUtils.XmlSerialize(distDFe);

            if (isValidarXml)
            {
                var xsd = XsdUtils.GetXsdDistDFeInt(versao, serverPath);
                // The root name is read from the serialized document, as in GetInutNFeXml.
                var rootAttributeName = doc.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(doc, xsd, rootAttributeName);
            }

            return doc;
        }

        #endregion GetDistDFeIntXml

        #endregion Servicos XML

        #region ProcNFeXml

        #region GerarNFeProcXml

        /// <summary>
        /// Gera a NFe Proc.
        /// </summary>
        /// <param name="nfeXml"></param>
        /// <param name="protNFe"></param>
        /// <param name="versao"></param>
        /// <returns></returns>
        public static XmlDocument GerarNFeProcXml(string nfeXml, ProtNFe protNFe, VersaoServico versao)
        {
            // Wraps an invoice and its authorization protocol in an nfeProc document whose versao
            // is the enum Description.
            var nfeProc = new NFeProc {versao = versao.Description()};

            // The invoice is deserialized and then serialized again inside nfeProc, so the output
            // is regenerated from the model rather than copied from nfeXml character by character.
            var nfe = SerializerUtils.XmlDeserialize<Veltatec.NFe.Model.NFe>(nfeXml);

            nfeProc.NFe = nfe;
            nfeProc.protNFe = protNFe;

            var doc = SerializerUtils.XmlSerialize(nfeProc);

            return doc;
        }

        #endregion GerarNFeProcXml

        #endregion ProcNFeXml

        #region NFeXml

        /// <summary>
        /// Validates an already built invoice document against the NF-e XSD for the given version;
        /// the root name comes from the NFe model type, not from the document.
        /// </summary>
        public static void ValidarNFeXml(VersaoServico versao, Type type, string serverPath, XmlDocument xml)
        {
            var xsd = XsdUtils.GetXsdNFe(type, versao.Description(), serverPath);
            var rootName = NFeUtils.GetRootAttributeName(typeof(Veltatec.NFe.Model.NFe));
            XmlValidatorUtils.ValidarXml(xml, xsd, rootName);
        }

        #region GerarAssinarValidarNFeXml

        /// <summary>
        /// Completes, signs and serializes an invoice model. If chNFe is given, it is used as the
        /// access key; otherwise a key is generated from ide. It returns the key, the document
        /// serialized before signing and the signed document with any QR-code group.
        /// </summary>
        public static (string chNFe, XmlDocument doc, XmlDocument docValidado) GerarAssinarValidarNFeXml(InfArgs args, Veltatec.NFe.Model.NFe nfe, string chNFe = null)
        {
            infNFe infNFe = nfe.infNFe;
            emit emitente = infNFe.emit;
            // The emitter document is the CNPJ or, when absent, the CPF; its first eight
            // characters are compared with those of the certificate's CNPJ.
            var cnpj = emitente.CNPJ ?? emitente.CPF;
            var cert = args.Certificado;

            // A fallback of fourteen "0" characters keeps Substring(0, 8) from failing when no
            // CNPJ can be read from the certificate.
            var cnpjCert = cert.GetCnpjFromCertificado() ?? StringUtils.Replicate("0", 14);
            var cnpjCertBase = cnpj.Substring(0, 8);
            var cnpjCertBaseCert = cnpjCert.Substring(0, 8);

            // Example: emitter 12345678000190 and certificate 12345678000271 share base 12345678
            // and pass; any other certificate base throws before anything is built.
            if (cnpjCertBase != cnpjCertBaseCert)
            {
                throw new Exception($"CNPJ-Base do autor ({cnpjCertBase}) difere do CNPJ-Base do certificado digital ({cnpjCertBaseCert}).");
            }

            ide ide = infNFe.ide;
            var mod = ide.mod;

            var dest = infNFe.dest;

            // For NFC-e, a recipient identified by the same CNPJ/CPF as the emitter is rejected;
            // recipients without CNPJ and CPF skip the check.
            if (mod == ModeloDocumento.NFCe && dest != null && (dest.CNPJ != null || dest.CPF != null))
            {
                var cnpjCpfDest = dest.CNPJ ?? dest.CPF;

                if (cnpj == cnpjCpfDest)
                {
                    throw new Exception($"Destinatário ({cnpjCpfDest}) com identificação idêntica ao emitente ({cnpj}).");
                }
            }

            // For NF-e to a non-contributor recipient in any operation other than foreign trade,
            // indFinal is forced to final consumer, overriding whatever the input set.
            if (mod == ModeloDocumento.NFe && dest != null && dest.indIEDest == IndicadorIeDestinatario.NaoContribuinte && (ide.idDest != IdentificadorDestinoOperacao.OperacaoComExterior))
            {
                ide.indFinal = IndicaConsumidorFinal.SimConsumidorFinal;
            }

            // A face-to-face NFC-e always gets freight mode Isento, but only when a transp group
            // exists; the input freight mode is overwritten.
            if (mod == ModeloDocumento.NFCe && ide.indPres == IndicadorPresencaComprador.OperacaoPresencial && nfe.infNFe.transp != null)
            {
                nfe.infNFe.transp.modFrete = ModalidadeFrete.Isento;
            }

            // cNF must be set before the key is generated, because GerarChaveAcessoNFe passes
            // ide.cNF into the key; when a key is given, cNF is taken from that key so both match.
            ide.SetcNF(chNFe);

            // Returns chNFe unchanged when supplied; otherwise it builds the key from ide fields
            // and the emitter document read above.
            chNFe = ide.GerarChaveAcessoNFe(cnpj, chNFe);

            // The check digit is taken from the key's last character, so it follows whichever key
            // was chosen or generated.
            ide.SetcDV(chNFe);

            ide.SetVerProc();

            // Id becomes "NFe" + key, and the signature below references it, so this step must
            // come before signing.
            infNFe.SetId(chNFe);

            infNFe.SetVersao(args.Versao);

            // Adds the technical-responsible group; its CSRT hash is computed from the final key,
            // so the key must be settled first.
            infNFe.SetRespTec(chNFe, args.IsRequerResponsavelTecnico);

            // doc is serialized before Signature is assigned, so this first returned document has
            // no signature and no infNFeSupl; it is also the input the signature is computed from.
            var doc = SerializerUtils.XmlSerialize(nfe);

            // The signature covers the element identified by infNFe.Id, which SetId filled just
            // before.
            nfe.Signature = AssinaturaUtils.GetSignature(doc, infNFe.Id, cert);

            // The QR-code group is added only for NFC-e at release package Fase4 or later; it is
            // built after the signature is assigned, and the model, token, CSC and certificate are
            // all passed to the URL builder.
            if (ide.mod == ModeloDocumento.NFCe && args.PacoteLiberacao >= PacoteLiberacao.Fase4)
            {
                var cIdToken = args.cIdToken;
                var csc = args.Csc;

                // Token checks run only when a token ID is given: it must parse as a nonzero long,
                // have at least six characters, and then a CSC is required. Example: "000001"
                // passes, while "123" or "0" throws. With no token ID, the QR code is still
                // requested with the empty values.
                if (!string.IsNullOrEmpty(cIdToken))
                {
                    if (!long.TryParse(cIdToken, out long cIdTokenLong) || cIdTokenLong == 0)
                    {
                        throw new Exception($"ID do Token '{cIdToken}' da NFC-e inválido.");
                    }
                    if (cIdToken.Length < 6)
                    {
                        throw new Exception($"ID do Token '{cIdToken}' da NFC-e inválido.");
                    }
                    if (string.IsNullOrEmpty(csc))
                    {
                        throw new Exception("CSC da NFC-e não informado.");
                    }
                }

                var qrCode = Url.Urls.EnderecadorDanfeNfce.GetUrlQrCode(nfe, cIdToken, csc, cert);

                nfe.infNFeSupl = new infNFeSupl()
                {
                    qrCode = qrCode,
                    urlChave = Url.Urls.EnderecadorDanfeNfce.GetUrlConsulta(nfe)
                };
            }

            // Second serialization, now with Signature and any infNFeSupl; this is the document
            // that gets validated and returned as docValidado.
            var docValidado = SerializerUtils.XmlSerialize(nfe);

            if (args.IsValidarXml)
            {
                // The XSD is chosen from infNFe.versao, which SetVersao guaranteed is filled,
                // rather than from args directly.
                string xsd = XsdUtils.GetXsdNFe(args.Type, nfe.infNFe.versao, args.ServerPath);
                string rootAttributeName = nfe.GetRootAttributeName();
                XmlValidatorUtils.ValidarXml(docValidado, xsd, rootAttributeName);
            }

            return (chNFe, doc, docValidado);
        }

        #endregion GerarAssinarValidarNFeXml

        #region GerarAssinarValidarNFeXml (InfNFeArgs)

        /// <summary>
        /// Builds the whole invoice model from InfNFeArgs, one Create* call per group, and then
        /// delegates signing and validation to the other overload.
        /// </summary>
        public static (string chNFe, XmlDocument doc, XmlDocument docValidado) GerarAssinarValidarNFeXml(InfNFeArgs args)
        {
            var tpAmb = args.TipoAmbiente;
            // The model code from Ide decides the NF-e or NFC-e rules used in recipient, item and
            // billing creation.
            var mod = EnumUtils.GetEnumByValue<ModeloDocumento>(args.Ide.Modelo);

            // ide is built first because CreateDest reads its idDest and GetUFCons falls back to
            // its cUF.
            ide ide = CreateIde(args, tpAmb);
            emit emitente = CreateEmit(args.Emit);

            // For NFC-e, CreateDest may return null when the recipient document is missing or
            // invalid, in which case the invoice has no recipient group.
            var dest = CreateDest(args.Dest, tpAmb, mod, ide);

            // Fuel items need the consumption state: the recipient address UF when present,
            // otherwise the issuing state.
            var ufCons = GetUFCons(dest, ide);

            List<det> det = CreateDet(args.Det, tpAmb, mod, ufCons);

            total total = CreateTotal(args.Total);

            transp transp = CreateTransp(args.Transp);
            cobr cobr = null;

            // Billing is built only for NF-e and only when Cobr is provided; NFC-e never carries
            // cobr.
            if (mod == ModeloDocumento.NFe)
            {
                if (args.Cobr != null)
                {
                    cobr = CreateCobr(args.Cobr);
                }
            }

            // The payment group is taken as an already built model, with no conversion or checks
            // here.
            pag pag = args.Pag.pag;

            infAdic infAdic = CreateInfAdic(args.InfAdic, tpAmb);

            compra compra = null;
            if (args.Compra != null)
            {
                compra = CreateCompra(args.Compra);
            }

            // Authorized-download entries depend on model and issuing state, so they are resolved
            // after ide exists.
            var autXML = CreateAutXML(args.AutXML, mod, ide.cUF);

            var infNFe = new infNFe
            {
                ide = ide,
                emit = emitente,
                dest = dest,
                det = det,
                total = total,
                transp = transp,
                cobr = cobr,
                pag = pag,
                infAdic = infAdic,
                compra = compra,
                autXML = autXML
            };

            var nfe = new Veltatec.NFe.Model.NFe
            {
                infNFe = infNFe
            };

            // The key supplied in Ide, possibly null or empty, goes to the overload, which
            // generates one when none is given.
            return GerarAssinarValidarNFeXml(args, nfe, args.Ide.ChaveNFe);
        }

        /// <summary>
        /// Fills versao only when empty, so a version already present in the model wins over
        /// args.Versao.
        /// </summary>
        private static void SetVersao(this infNFe infNFe, VersaoServico versao)
        {
            if (!string.IsNullOrEmpty(infNFe.versao))
                return;

            infNFe.versao = versao.Description();
        }

        /// <summary>
        /// Keeps an existing Id. Otherwise, a 44-digit key yields a 47-character Id such as "NFe"
        /// followed by the key.
        /// </summary>
        private static void SetId(this infNFe infNFe, string chNFe)
        {
            if (!string.IsNullOrEmpty(infNFe.Id)) return;

            infNFe.Id = "NFe" + chNFe;
        }

        /// <summary>
        /// Keeps an existing group. Otherwise, the group is added in homologation always and in
        /// production only when the caller requires it; CreateInfRespTec may still return null.
        /// </summary>
        private static void SetRespTec(this infNFe infNFe, string chNFe, bool isRequerResponsavelTecnico)
        {
            if (infNFe.infRespTec != null)
                return;

            if (infNFe.ide.tpAmb != TipoAmbiente.Homologacao && !isRequerResponsavelTecnico)
                return;

            infNFe.infRespTec = CreateInfRespTec(infNFe.ide.cUF, infNFe.ide.tpAmb, chNFe);
        }

        /// <summary>
        /// With no key given, it is generated from state code, emission date, emitter document,
        /// model, series, number, emission type and cNF, in the argument order NFeUtils expects.
        /// </summary>
        private static string GerarChaveAcessoNFe(this ide ide, string cnpj, string chNFe)
        {
            if (!string.IsNullOrEmpty(chNFe)) return chNFe;

            var uf = (int)ide.cUF;
            var dt = ide.dhEmi.ToDateTime();
            var modelo = Convert.ToString((int)ide.mod);
            var serie = Convert.ToString(ide.serie);
            var num = Convert.ToString(ide.nNF);
            var tpEmis = (int)ide.tpEmis;

            return NFeUtils.GerarChaveAcessoNFe(uf, dt, cnpj, modelo, serie, num, tpEmis, ide.cNF);
        }

        /// <summary>
        /// An existing cNF is kept. Otherwise, it is extracted from the supplied key, and with
        /// neither it falls back to a fixed eight-character code.
        /// </summary>
        private static void SetcNF(this ide ide, string chNFe)
        {
            if (!string.IsNullOrEmpty(ide.cNF)) return;

            if (!string.IsNullOrEmpty(chNFe))
            {
                ide.cNF = chNFe.GetNumeroRandomicoFromChave();
            }
            else
            {
                ide.cNF = "01522850";
            }
        }

        /// <summary>
        /// A stored 0 counts as unset and is re-read from the key, which gives the same result when
        /// the real digit is 0. Example: a key ending in "7" sets cDV to 7, and with no key nothing
        /// changes.
        /// </summary>
        private static void SetcDV(this ide ide, string chNFe)
        {
            if (ide.cDV != 0) return;
            
            if (string.IsNullOrEmpty(chNFe)) return;
            
            var cDV = chNFe.Substring(chNFe.Length - 1).ToInteger();

            ide.cDV = cDV;
        }

        /// <summary>
        /// verProc is a fixed prefix plus the executing assembly's version, cut to at most 20
        /// characters.
        /// </summary>
        private static void SetVerProc(this ide ide)
        {
            var assembly = Assembly.GetExecutingAssembly();

            var verProc = "Veltatec.NFe " + AssemblyUtils.GetVersion(assembly, true);

            verProc = StringUtils.StrMax(verProc, 20);
            
            ide.verProc = verProc;
        }

        /// <summary>
        /// Converts note references one to one: each NFref gets only the reference kinds present in
        /// its argument (refNF, refNFe, refECF), and an empty input list returns an empty list.
        /// </summary>
        private static List<NFref> CreateNFref(IList<InfNFeIdeNFrefArgs> infNFeIdeNFrefArgsList)
        {
            var count = infNFeIdeNFrefArgsList.Count;

            if (count == 0)
            {
                return new List<NFref>(0);
            }

            var arrNFref = new NFref[count];

            for (var i = 0; i < count; i++)
            {
                var refArgs = infNFeIdeNFrefArgsList[i];
                arrNFref[i] = new NFref();

                if (refArgs.RefNF != null)
                {
                    arrNFref[i].refNF = refArgs.RefNF;
                }

                if (!StringUtils.IsEmpty(refArgs.RefNFe))
                {
                    arrNFref[i].refNFe = refArgs.RefNFe;
                }

                if (refArgs.RefECF != null)
                {
                    arrNFref[i].refECF = refArgs.RefECF;
                }
            }

            return arrNFref.ToList();
        }

        #region Emit

        /// <summary>
        /// The emitter IE is reduced to digits and must parse to a positive long. Example:
        /// "123.456.789" becomes "123456789" and passes, while "ISENTO" or an empty value throws.
        /// </summary>
        private static emit CreateEmit(InfNFeEmitArgs args)
        {
            var ie = args.Ie.OnlyNumericChars().Format();
            if (!long.TryParse(ie, out var ieLong) || ieLong <= 0)
            {
                throw new Exception($"IE do emitente '{args.Ie}' inválida.");
            }
            // The emit constructor receives the CNPJ or CPF; the tax regime CRT is converted from
            // its numeric code by value.
            var emitente = new emit(args.CnpjCpf)
            {
                xNome = args.Nome.Format(),
                xFant = args.Fantasia.Format(),
                enderEmit = CreateEnderEmit(args.Endereco),
                IE = ie,
                IEST = args.IeSt.Format(),
                IM = args.Im.Format(),
                CNAE = args.Cnae.Format(),
                CRT = EnumUtils.GetEnumByValue<CRT>(args.Crt) //regimeTributario
            };

            return emitente;
        }

        /// <summary>
        /// CEP and phone keep only digits; the other address fields go through Format only.
        /// </summary>
        private static enderEmit CreateEnderEmit(InfNFeEmitDestEnderArgs enderArgs)
        {
            var enderEmit = new enderEmit
            {
                xLgr = enderArgs.Logradouro.Format(),
                nro = enderArgs.Numero.Format(),
                xCpl = enderArgs.Complemento.Format(),
                xBairro = enderArgs.Bairro.Format(),
                cMun = enderArgs.Municipio.Format(),
                xMun = enderArgs.MunicipioNome.Format(),
                UF = enderArgs.Uf.Format(),
                CEP = enderArgs.Cep.OnlyNumericChars().Format(),
                cPais = enderArgs.Pais.Format(),
                xPais = enderArgs.PaisNome.Format(),
                fone = enderArgs.Fone.OnlyNumericChars().Format()
            };

            return enderEmit;
        }

        #endregion Emit

        #region Dest

        /// <summary>
        /// Builds the recipient and changes args along the way (CpfCnpj and Email). NF-e requires
        /// document, name and address; NFC-e accepts an anonymous consumer and then returns null.
        /// </summary>
        private static dest CreateDest(InfNFeDestArgs args, TipoAmbiente tpAmb, ModeloDocumento mod, ide ide)
        {
            // In homologation, an empty recipient document is replaced by a fixed number, so the
            // later validation and the dest constructor have a value to work with.
            if (tpAmb == TipoAmbiente.Homologacao && string.IsNullOrEmpty(args.CpfCnpj))
            {
                args.CpfCnpj = "15877516663";
            }

            var nome = args.Nome.Format();
            // In homologation, the recipient name is always the no-fiscal-value text, even when a
            // real name was supplied.
            if (tpAmb == TipoAmbiente.Homologacao)
            {
                nome = NFE_EMITIDA_EM_HOMOLOGACAO_DESTINATARIO_NOME;
            }
            enderDest enderecoDestinatario = null;

            var contribuinte = IndicadorIeDestinatario.NaoContribuinte;
            string inscricaoEstadual = null;

            string email = null;

            if (mod == ModeloDocumento.NFe)
            {
                args.CpfCnpj.CheckIsNulOrEmpty("CPF/CNPJ", "Destinatário");
                args.Nome.CheckIsNulOrEmpty("Nome/Razão", "Destinatário");

                // CPF/CNPJ check digits are validated except in foreign-trade operations, where
                // the value becomes idEstrangeiro instead.
                if (ide.idDest != IdentificadorDestinoOperacao.OperacaoComExterior && !ValidatorHelper.ValidarCnpjCpf(args.CpfCnpj))
                {
                    throw new Exception("CPF/CNPJ do destinatário '" + args.CpfCnpj.FormatCpfCnpj() + "' inválido.");
                }

                // IE stays null when the input is "ISENTO" (any case) or "0"; otherwise it keeps
                // only digits, for example "123.456.789" becomes "123456789".
                if (!string.Equals(args.Ie.FormatString(), "ISENTO", StringComparison.OrdinalIgnoreCase) && args.Ie != "0")
                {
                    inscricaoEstadual = args.Ie.OnlyNumericChars().Format();
                }

                contribuinte = args.IndIeDestinatario;
                // A recipient marked as ICMS contributor must have an IE, so "ISENTO" combined
                // with Contribuinte throws.
                if (contribuinte == IndicadorIeDestinatario.Contribuinte && string.IsNullOrEmpty(inscricaoEstadual))
                {
                    throw new Exception("Destinatário contribuinte de ICMS não permite IE vázia.");
                }

                args.Endereco.CheckIsNulOrEmpty("Endereço", "Destinatário");
                enderecoDestinatario = CreateEnderDest(args.Endereco);
            }
            else
            {
                // For NFC-e, a missing or invalid CPF/CNPJ means no recipient at all, and the
                // name, email and IE are not used.
                if (!ValidatorHelper.ValidarCnpjCpf(args.CpfCnpj)) return null;

                // For NFC-e, an address is added only when it has a non-empty CEP.
                if (args.Endereco?.Cep?.Length > 0)
                {
                    enderecoDestinatario = CreateEnderDest(args.Endereco);
                }
            }

            // The email is lowercased and written back to args; it reaches the model only when it
            // passes the email validator, and otherwise it is left null.
            args.Email = args.Email.FormatString().ToLower();
            if (ValidatorHelper.ValidarEmail(args.Email))
            {
                email = args.Email;
            }

            dest destinatario;
            if (ide.idDest == IdentificadorDestinoOperacao.OperacaoComExterior)
            {
                // Foreign recipients are identified by idEstrangeiro, filled from the same CpfCnpj
                // field; the constructor path is used for domestic ones.
                destinatario = new dest {idEstrangeiro = args.CpfCnpj};
            }
            else
            {
                destinatario = new dest(args.CpfCnpj);
            }
            destinatario.xNome = nome;
            destinatario.enderDest = enderecoDestinatario;
            destinatario.indIEDest = contribuinte;
            destinatario.IE = inscricaoEstadual;
            destinatario.ISUF = args.IsUf.Format();
            destinatario.IM = args.Im.Format();
            destinatario.email = email;

            return destinatario;
        }

        private static enderDest CreateEnderDest(InfNFeEmitDestEnderArgs enderArgs)
        {
            var enderDest = new enderDest
            {
                xLgr = enderArgs.Logradouro.Format(),
                nro = enderArgs.Numero.Format(),
                xCpl = enderArgs.Complemento.Format(),
                xBairro = enderArgs.Bairro.Format(),
                cMun = enderArgs.Municipio.Format(),
                xMun = enderArgs.MunicipioNome.Format(),
                UF = enderArgs.Uf.Format(),
                CEP = enderArgs.Cep.OnlyNumericChars().Format(),
                cPais = enderArgs.Pais.Format(),
                xPais = enderArgs.PaisNome.Format(),
                fone = enderArgs.Fone.OnlyNumericChars().Format()
            };

            // Runs the model's own field check after every field is set, so a missing address
            // field is reported here rather than at schema validation.
            enderDest.CheckAllValues();

            return enderDest;
        }

        /// <summary>
        /// Consumption state for fuel items: the recipient address UF when present, otherwise the
        /// name of the issuing state's enum member.
        /// </summary>
        private static string GetUFCons(dest dest, ide ide)
        {
            if (dest?.enderDest != null && !string.IsNullOrEmpty(dest.enderDest.UF))
            {
                return dest.enderDest.UF;
            }

            return ide.cUF.ToString();
        }

        #endregion Dest

        #region Det

        /// <summary>
        /// A GTIN counts as valid only when it is non-empty, has an accepted prefix and passes the
        /// EAN check.
        /// </summary>
        internal static bool IsGtinValido(string pEan)
        {
            if (string.IsNullOrEmpty(pEan))
            {
                return false;
            }

            if (!EanUtils.IsPrefixoValido(pEan))
            {
                return false;
            }

            return EanUtils.ValidarEan(pEan);
        }

        /// <summary>
        /// Converts each item argument into a det with its product, fuel group and taxes. Errors
        /// from any item are rethrown with the product code appended, and the original exception is
        /// kept as the inner one.
        /// </summary>
        private static List<det> CreateDet(IList<InfNFeDetArgs> detArgsList, TipoAmbiente tpAmb, ModeloDocumento mod, string uFCons)
        {
            // Percentage written to pGLP for products whose ANP code is classified as LPG.
            var pGlpPadrao = 100;

            var detList = new List<det>();

            if (detArgsList.Count == 0)
            {
                return detList;
            }

            for (var i = 0; i < detArgsList.Count; i++)
            {
                var detArgs = detArgsList[i];

                try
                {
                    string descProd = detArgs.Produto.Descricao.Format().StrMax(120);
                    // In homologation, only the first item's description is replaced; the rest
                    // keep their own, cut to 120 characters.
                    if ((i == 0) && (tpAmb == TipoAmbiente.Homologacao))
                    {
                        descProd = NFE_EMITIDA_EM_HOMOLOGACAO_PRODUTO_DESCRICAO;
                    }

                    // An invalid or empty GTIN becomes "SEM GTIN"; the taxable GTIN then falls
                    // back to this value, so it too can become "SEM GTIN".
                    string gtin = detArgs.Produto.Ean;
                    if (!IsGtinValido(gtin))
                    {
                        gtin = "SEM GTIN";
                    }

                    string gtinTrib = detArgs.Produto.EanTributavel;
                    if (!IsGtinValido(gtinTrib))
                    {
                        gtinTrib = gtin;
                    }

                    // The NCM keeps only digits and must have exactly eight. Example: "8471.30.12"
                    // becomes "84713012" and passes, while "8471" throws.
                    var ncm = detArgs.Produto.Ncm.OnlyNumericChars();
                    if (ncm.Length != 8)
                    {
                        throw new Exception($"NCM '{detArgs.Produto.Ncm}' inválido.");
                    }

                    var indTot = EnumUtils.GetEnumByValue<IndicadorTotal>(detArgs.Produto.IndicaTotal);

                    var produto = new prod
                    {
                        cProd = detArgs.Produto.Produto, //cod item interno empresa até 60 caracteres
                        cEAN = gtin, //cod barras
                        xProd = descProd,
                        NCM = ncm, //cod NCM
                        EXTIPI = detArgs.Produto.ExTipi.Format(),
                        CFOP = Convert.ToInt32(detArgs.Produto.Cfop),
                        uCom = detArgs.Produto.UnidadeComercial.Format(),
                        qCom = detArgs.Produto.QuantidadeComercial,
                        vUnCom = detArgs.Produto.ValorUnitarioComercial, //até 10
                        vProd = detArgs.Produto.ValorProduto, //vaor bruto prod 15,2
                        cEANTrib = gtinTrib,
                        uTrib = detArgs.Produto.UnidadeTributavel.Format(),
                        qTrib = detArgs.Produto.QuantidadeTributavel,
                        vUnTrib = detArgs.Produto.ValorUnitarioTributavel,
                        vFrete = detArgs.Produto.ValorFrete, //vlr frete ou zero
                        vSeg = detArgs.Produto.ValorSeguro, // 15,2
                        vDesc = detArgs.Produto.ValorDesconto, //desconto no item
                        vOutro = detArgs.Produto.ValorOutrasDespesas, //outras despesas *Despesas Acessorias
                        indTot = indTot, //indica se valor bruto do prod "compoem" valor total da nota
                        xPed = detArgs.Produto.Pedido.Format(), //pedido de compra
                        nItemPed = detArgs.Produto.NumeroItemPedido, // item do pedido de compra
                        cBenef = detArgs.Produto.cBenef.Format()
                    };

                    // The fuel group is added when the CFOP is a fuel CFOP or the product is
                    // flagged as monophasic fuel; both operands are evaluated because of the
                    // single |.
                    if (CombustivelUtils.IsCfopDeCombustivel(produto.CFOP) | detArgs.Produto.ContemCombustivelSujeitoTributacaoMonofasica)
                    {
                        var pCombArgs = detArgs.Produto;
                        // A missing ANP code falls back to a fixed default code, and a missing ANP
                        // description to the product description, limited to 9 and 95 characters.
                        var prodCombEspec =
                            new comb()
                            {
                                cProdANP = (pCombArgs.cProdANP ?? "320101001").StrMax(9),
                                descANP = (pCombArgs.descANP ?? detArgs.Produto.Descricao).Format().StrMax(95),
                                UFCons = uFCons
                            };

                        if (detArgs.Produto.ContemCombustivelSujeitoTributacaoMonofasica)
                        {
                            // For monophasic fuel, an LPG ANP code gets pGLP = 100; otherwise pBio
                            // is copied only when it is greater than zero, and never both.
                            if (prodCombEspec.cProdANP.IsProdAnpGlp())
                            {
                                prodCombEspec.pGLP = pGlpPadrao;
                            }
                            else if (pCombArgs.pBio is > 0)
                            {
                                prodCombEspec.pBio = pCombArgs.pBio;
                            }

                            // Pump readings are added only for NFC-e items whose taxable unit is
                            // not exactly "KG"; nozzle and tank are set only when a nozzle number
                            // exists.
                            if (mod == ModeloDocumento.NFCe && pCombArgs.UnidadeTributavel != "KG")
                            {
                                prodCombEspec.encerrante = new encerrante();
                                if (pCombArgs.EncerranteNumBico.HasValue)
                                {
                                    prodCombEspec.encerrante.nBico = pCombArgs.EncerranteNumBico.ToInteger();
                                    prodCombEspec.encerrante.nTanque = detArgs.Produto.EncerranteNumTanque.ToInteger();
                                }

                                // Initial and final readings are derived from the final reading
                                // and the commercial quantity by CombustivelUtils.
                                var (vEncIni, vEncFin) = CombustivelUtils.GetEncerrantes(pCombArgs.EncerranteValorEncFinal, produto.qCom);
                                prodCombEspec.encerrante.vEncIni = vEncIni;
                                prodCombEspec.encerrante.vEncFin = vEncFin;
                            }
                        }

                        produto.ProdutoEspecifico = prodCombEspec;
                    }

                    // Import declarations are attached before the tax loop, because the IPI branch
                    // below decides about the II group from produto.DI.
                    if (detArgs.DiList.Count > 0)
                    {
                        produto.DI = detArgs.DiList;
                    }

                    ICMS icms = null;
                    IPI ipi = null;
                    PIS pis = null;
                    COFINS cofins = null;
                    ICMSUFDest icmsUFDest = null;
                    II ii = null;
                    IBSCBS ibscbs = null;

                    // For each tax type, the last matching entry in Impostos wins; types that
                    // never appear stay null and are left out of the imposto group.
                    foreach (var imposto in detArgs.Impostos)
                    {
                        if (imposto is ICMSBasico basico)
                        {
                            icms = new ICMS
                            {
                                TipoICMS = basico //ICMSSN102 / ICMS40 / ICMS60 / ICMS00 / ICMS10 / ICMS20 / ICMS30 / ICMS50 / ICMS51 / ICMS70 / ICMS90 / ICMSPart / 
                                //ICMSSN101 / ICMSSN201 / ICMSSN202 / ICMSSN500 / ICMSSN900
                            };

                            // cBenef is kept only for ICMS CST 20, 40, 41 or 70; for any other CST
                            // it is cleared, even when the caller supplied it.
                            if (produto.cBenef?.Length > 0)
                            {
                                var cST = Convert.ToInt32(basico.GetCST());
                                if (cST.IsNotIn(20, 40, 41, 70))
                                {
                                    produto.cBenef = null;
                                }
                            }

                            // CEST is filled only for the ICMS groups listed here, including
                            // ICMSST with CST 60; for other groups the product's CEST is not set
                            // at all.
                            if (icms.TipoICMS is ICMS10 || 
                                icms.TipoICMS is ICMS30 || 
                                icms.TipoICMS is ICMS40 || 
                                icms.TipoICMS is ICMS60 || 
                                icms.TipoICMS is ICMS70 || 
                                icms.TipoICMS is ICMS90 || 
                                icms.TipoICMS is ICMSSN201 || 
                                icms.TipoICMS is ICMSSN202 || 
                                icms.TipoICMS is ICMSSN500 || 
                                icms.TipoICMS is Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual.ICMSSN900 ||
                                icms.TipoICMS is ICMSST icmsSt && icmsSt.CST == CstIcms.CST60
                                )
                            {
                                produto.CEST = detArgs.Produto.Cest?.OnlyNumericChars().Format();
                            }
                        }
                        else if (imposto is IPIBasico basicoIpi)
                        {
                            // Every IPI group gets fixed seal fields and enquadramento 999; only
                            // TipoIPI comes from the input.
                            ipi = new IPI
                            {
                                cSelo = "N",
                                qSelo = 0,
                                cEnq = 999,
                                TipoIPI = basicoIpi //IPINT / IPITrib / IPISN
                            };

                            // An item with import declarations gets an II group with all values
                            // zero, but only when an IPI tax is also present.
                            if (produto.DI?.Count > 0)
                            {
                                ii = new II
                                {
                                    vBC = 0,
                                    vDespAdu = 0,
                                    vII = 0,
                                    vIOF = 0
                                };
                            }
                        }
                        else if (imposto is PISBasico basicoPis)
                        {
                            pis = new PIS
                            {
                                TipoPIS = basicoPis //PISAliq / PISOutr / PISNT / PISQtde
                            };
                        }
                        else if (imposto is COFINSBasico basicoCofins)
                        {
                            cofins = new COFINS
                            {
                                TipoCOFINS = basicoCofins //COFINSAliq / COFINSOutr / COFINSNT / COFINSQtde
                            };
                        }
                        else if (imposto is ICMSUFDest basicoUFDest)
                        {
                            icmsUFDest = basicoUFDest;
                        }
                        else if (imposto is IBSCBS basicoIbsCbs)
                        {
                            ibscbs = basicoIbsCbs;
                        }
                    }

                    // vTotTrib is taken from the item arguments as given; no sum is computed here.
                    var impostos = new Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.imposto
                    {
                        ICMS = icms,
                        IPI = ipi,
                        PIS = pis,
                        COFINS = cofins,
                        ICMSUFDest = icmsUFDest,
                        II = ii,
                        IBSCBS = ibscbs,
                        vTotTrib = detArgs.ValorTotalTributos
                    };


                    var impostoDevol = detArgs.ImpostoDevolvido;

                    // The item number is converted from the argument; items are added in input
                    // order, so numbering follows whatever the caller supplied.
                    var det = new det
                    {
                        nItem = ConvertibleUtils.ToInteger(detArgs.NumeroItem),
                        prod = produto,
                        imposto = impostos,
                        impostoDevol = impostoDevol,
                        infAdProd = detArgs.InformacaoAdicional.Format().StrMax(500)
                    };

                    detList.Add(det);
                }
                catch (Exception ex)
                {
                    // The product code is appended on a new line to the message, so the caller can
                    // tell which item failed.
                    throw new Exception(ex.Message + StringUtils.NewLine(1) + "(Produto: " + detArgs.Produto.Produto + ").", ex);
                }
            }

            return detList;
        }

        #endregion Det

        #region Total

        /// <summary>
        /// Copies each totals group field by field; a group whose argument is null is left out of
        /// total.
        /// </summary>
        private static total CreateTotal(InfNFeTotalArgs args)
        {
            ICMSTot icmsTot = null;
            if (args.Icms != null)
            {
                icmsTot = new ICMSTot {
                    vBC = args.Icms.vBC,
                    vICMS = args.Icms.vICMS,
                    vICMSDeson = args.Icms.vICMSDeson,
                    vBCST = args.Icms.vBCST,
                    vST = args.Icms.vST,
                    vProd = args.Icms.vProd,
                    vFrete = args.Icms.vFrete,
                    vSeg = args.Icms.vSeg,
                    vDesc = args.Icms.vDesc,
                    vII = args.Icms.vII,
                    vIPI = args.Icms.vIPI,
                    vPIS = args.Icms.vPIS,
                    vCOFINS = args.Icms.vCOFINS,
                    vOutro = args.Icms.vOutro,
                    vNF = args.Icms.vNF,
                    vTotTrib = args.Icms.vTotTrib,
                    vFCPUFDest = args.Icms.vFCPUFDest,
                    vICMSUFDest = args.Icms.vICMSUFDest,
                    vICMSUFRemet = args.Icms.vICMSUFRemet,
                    vFCP = args.Icms.vFCP,
                    vFCPST = args.Icms.vFCPST,
                    vFCPSTRet = args.Icms.vFCPSTRet,
                    vIPIDevol = args.Icms.vIPIDevol,
                    qBCMono = args.Icms.qBCMono,
                    vICMSMono = args.Icms.vICMSMono,
                    qBCMonoReten = args.Icms.qBCMonoReten,
                    vICMSMonoReten = args.Icms.vICMSMonoReten,
                    qBCMonoRet = args.Icms.qBCMonoRet,
                    vICMSMonoRet = args.Icms.vICMSMonoRet
                };
            }

            ISSQNtot issqnTot = null;
            if (args.Issqn != null)
            {
                issqnTot = new ISSQNtot();
                issqnTot.vServ = args.Issqn.vServ;
                issqnTot.vBC = args.Issqn.vBC;
                issqnTot.vISS = args.Issqn.vISS;
                issqnTot.vPIS = args.Issqn.vPIS;
                issqnTot.vCOFINS = args.Issqn.vCOFINS;
            }

            retTrib retTrib = null;
            if (args.RetTrib != null)
            {
                retTrib = new retTrib();
                retTrib.vRetPIS = args.RetTrib.vRetPIS;
                retTrib.vRetCOFINS = args.RetTrib.vRetCOFINS;
                retTrib.vRetCSLL = args.RetTrib.vRetCSLL;
                retTrib.vBCIRRF = args.RetTrib.vBCIRRF;
                retTrib.vIRRF = args.RetTrib.vIRRF;
                retTrib.vBCRetPrev = args.RetTrib.vBCRetPrev;
                retTrib.vRetPrev = args.RetTrib.vRetPrev;
            }

            IBSCBSTot ibsCbsTot = null;
            if (args.IbsCbs != null)
            {
                ibsCbsTot = new IBSCBSTot
                {
                    vBCIBSCBS = args.IbsCbs.vBCIBSCBS,
                    gIBS = args.IbsCbs.gIBS,
                    gCBS = args.IbsCbs.gCBS,
                    gMono = args.IbsCbs.gMono
                };
            }

            var total = new total
            {
                ICMSTot = icmsTot,
                ISSQNtot = issqnTot,
                retTrib = retTrib,
                IBSCBSTot = ibsCbsTot
            };

            return total;
        }

        #endregion Total

        #region Transp

        private static transp CreateTransp(InfNFeTranspArgs args)
        {
            var modFrete = EnumUtils.GetEnumByValue<ModalidadeFrete>(args.ModalidadeFrente);

            transporta transporta = null;
            // A carrier group is built only when the carrier name is non-empty; otherwise
            // transporta stays null whatever other carrier fields hold.
            if (!args.Transportadora.Nome.IsEmpty())
            {
                transporta = new transporta(args.Transportadora.CnpjCpf)
                {
                    xNome = args.Transportadora.Nome,
                    IE = args.Transportadora.Ie.Format(),
                    xEnder = args.Transportadora.Endereco.Format(),
                    xMun = args.Transportadora.MunicipioNome.Format(),
                    UF = args.Transportadora.Uf.Format()
                };
            }

            transp transp = new transp
            {
                modFrete = modFrete,
                transporta = transporta
            };

            // The volume list is created only when at least one volume exists, so an empty input
            // leaves vol null rather than empty.
            if (args.Volumes?.Count > 0)
            {
                transp.vol = new List<vol>();

                foreach (InfNFeTranspVolume volumeArgs in args.Volumes)
                {
                    transp.vol.Add(new vol
                                       {
                                           qVol = volumeArgs.Quantidade,
                                           esp = volumeArgs.Especie,
                                           marca = volumeArgs.Marca,
                                           nVol = volumeArgs.Numeracao,
                                           pesoL = volumeArgs.PesoLiquido,
                                           pesoB = volumeArgs.PesoBruto
                                       });
                }
            }

            return transp;
        }

        #endregion Transp

        #region Cobr

        /// <summary>
        /// Returns null when there is no invoice (Fatura), even if duplicates were supplied.
        /// </summary>
        private static cobr CreateCobr(InfNFeCobrArgs args)
        {
            if (args.Fatura == null)
            {
                return null;
            }

            var fatura = new fat
            {
                nFat = args.Fatura.Numero,
                vOrig = args.Fatura.ValorOriginal,
                vDesc = args.Fatura.ValorDesconto,
                vLiq = args.Fatura.ValorLiquido
            };
            // One dup per duplicate argument, in input order; the number goes through Format and
            // the due date and value are copied.
            var duplicatesArray = new dup[args.Duplicatas.Count];

            for (var i = 0; i < args.Duplicatas.Count; i++)
            {
                InfNFeCobrDuplicata pagtoArgs = args.Duplicatas[i];
                var duplicate = new dup
                {
                    nDup = pagtoArgs.Numero.Format(),
                    dVenc = pagtoArgs.Vencimento,
                    vDup = pagtoArgs.Valor
                };
                duplicatesArray[i] = duplicate;
            }

            var cobr = new cobr
                           {
                               fat = fatura,
                               dup = duplicatesArray
                           };

            return cobr;
        }

        #endregion Cobr

        #region InfAdic

        /// <summary>
        /// Joins fiscal and complementary notes with " | ", removes new lines, and adds the
        /// homologation marks and up to ten contributor observations.
        /// </summary>
        private static infAdic CreateInfAdic(InfNFeInfAdicArgs args, TipoAmbiente tpAmb)
        {
            var infAdic = new infAdic();

            // Example: ["A", "B"] gives "A | B | ", the trim leaves "A | B |", and the Substring
            // drops the final "|" so the second trim yields "A | B". An empty list stays "" and
            // skips the Substring.
            var infAdFisco = args.InformacoesAdicionaisFisco.Aggregate(string.Empty, (current, text) => current + (text + " | ")).Trim();
            if (args.InformacoesAdicionaisFisco.Count > 0)
            {
                infAdFisco = infAdFisco.Substring(0, infAdFisco.Length - 1).Trim();
            }
            infAdic.infAdFisco = infAdFisco.RemoveNewLines().Format();

            var infCpl = args.InformacoesComplemetares.Aggregate(string.Empty, (current, text) => current + (text + " | ")).Trim();
            if (args.InformacoesComplemetares.Count > 0)
            {
                infCpl = infCpl.Substring(0, infCpl.Length - 1).Trim();
            }
            infAdic.infCpl = infCpl.RemoveNewLines().Format();


            // In homologation, the fiscal notes are always replaced by the no-fiscal-value text,
            // while the complementary notes keep their content behind it.
            if (tpAmb == TipoAmbiente.Homologacao)
            {
                infAdic.infAdFisco = NFE_EMITIDA_EM_HOMOLOGACAO_INF_ADICIONAIS;
                
                // A null infCpl (possible after Format) becomes just the homologation text;
                // otherwise the text is prefixed with " | ".
                if (infAdic.infCpl != null)
                {
                    infAdic.infCpl = "**SEM VALIDADE FISCAL AMBIENTE DE HOMOLOGACAO** | " + infAdic.infCpl;
                }
                else
                {
                    infAdic.infCpl = NFE_EMITIDA_EM_HOMOLOGACAO_INF_ADICIONAIS;
                }
            }

            // Contributor observations are added only when there are 1 to 10 of them; with more
            // than 10, none are added.
            int qtdObsCont = args.ObservacoesContribuinte.Count;
            var max = 10;

            if (qtdObsCont > 0 && qtdObsCont <= max)
            {
                var obsContCollArgs = args.ObservacoesContribuinte;

                // Each observation text is cut to 60 characters after new lines are removed; the
                // field name is copied unchanged.
                const int maxTextoLength = 60;
                var obsContList = new obsCont[obsContCollArgs.Count];
                for (var i = 0; i < obsContCollArgs.Count; i++)
                {
                    var obsCont = new obsCont
                    {
                        xCampo = obsContCollArgs[i].Campo,
                        xTexto = obsContCollArgs[i].Texto.RemoveNewLines().Format().StrMax(maxTextoLength)
                    };
                    obsContList[i] = obsCont;
                }

                infAdic.obsCont = obsContList.ToList();
            }

            return infAdic;
        }

        #endregion InfAdic

        #region Compra

        private static compra CreateCompra(InfNFeCompraArgs args)
        {
            // Purchase data fields are copied after Format; no field is required here.
            var compra = new compra
            {
                xNEmp = args.xNEmp.Format(),
                xPed = args.xPed.Format(),
                xCont = args.xCont.Format()
            };
            return compra;
        }

        #endregion Compra

        #region AutXML

        /// <summary>
        /// The caller's list is reused and modified in place; a null list becomes a new one. For
        /// NF-e issued in BA, a fixed CNPJ is always appended, so repeated calls with the same list
        /// append it again.
        /// </summary>
        private static List<autXML> CreateAutXML(List<autXML> autXml, ModeloDocumento mod, Estado estado)
        {
            autXml ??= new List<autXML>();

            if (mod == ModeloDocumento.NFe && estado == Estado.BA)
            {
                autXml.Add(new autXML
                {
                    CNPJ = "13937073000156"
                });
            }

            return autXml;
        }

        #endregion AutXML

        #region RESP TEC

        /// <summary>
        /// Looks up the technical responsible for the state and environment; when none is
        /// registered, the invoice gets no infRespTec group.
        /// </summary>
        private static infRespTec CreateInfRespTec(Estado estado, TipoAmbiente ambiente, string chNFe)
        {
            var responsavelTecnico = GerenciadorResponsavelTecnico.GetResponsavelTecnico(estado, ambiente);
            if (responsavelTecnico == null)
                return null;

            return new infRespTec
            {
                CNPJ = responsavelTecnico.Cnpj,
                xContato = responsavelTecnico.Contato,
                email = responsavelTecnico.Email,
                fone = responsavelTecnico.Fone,
                idCSRT = responsavelTecnico.IdCsrt,
                hashCSRT = CreateHashCsrt(ref responsavelTecnico, ref chNFe)
            };
        }

        /// <summary>
        /// Returns null unless both a CSRT id and a CSRT exist. Otherwise, the CSRT text plus the
        /// access key go to EncryptSha1, whose hex output is turned into bytes and then Base64; a
        /// 20-byte SHA-1 digest gives 28 Base64 characters.
        /// </summary>
        private static string CreateHashCsrt(ref ResponsavelTecnico responsavelTecnico, ref string chNFe)
        {
            if (responsavelTecnico.IdCsrt == null || string.IsNullOrEmpty(responsavelTecnico.Csrt))
                return null;

            var hashInput = (responsavelTecnico.Csrt + chNFe);
            var hashResult = EncryptUtils.EncryptSha1(hashInput);
            var bytes = ConvertibleUtils.HexStringToByteArray(hashResult);

            return Convert.ToBase64String(bytes);
        }
        #endregion RESP TEC
        #endregion GerarAssinarValidarNFeXml (InfNFeArgs)

        #endregion NFeXml
    }
}
