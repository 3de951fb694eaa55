/*
 * Builds the XML messages for the NF-e/NFC-e web services: status query, batch submission, receipt
 * and situation queries, invoice generation and signing, cancellation, correction letter,
 * recipient manifestation, number voiding, the nfeProc wrapper and distribution requests. Most
 * public methods fill a model object from their arguments, serialize it with SerializerUtils into
 * an XmlDocument and, when asked, validate it against the XSD file that XsdUtils resolves.
 * GerarAssinarValidarNFeXml turns InfNFeArgs into the infNFe tree through the private Create*
 * builders, checks the emitter against the certificate, serializes, signs, adds NFC-e QR code data
 * and serializes again. Events are built through CreateInfEvento, signed over the infEvento Id and
 * then wrapped in envEvento. In the homologation environment several builders overwrite names and
 * texts with the fixed notices declared below.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.BusinessArgs.InfNFeAvulsa;
using Veltatec.NFe.Business.BusinessArgs.InfNFeDestEntrega;
using Veltatec.NFe.Business.BusinessArgs.InfNFeExporta;
using Veltatec.NFe.Business.BusinessArgs.InfNFeGtaInterEstadual;
using Veltatec.NFe.Business.BusinessArgs.InfNFeRemetenteRetirada;
using Veltatec.NFe.Business.BusinessArgs.InfNFeTransp.InfNFeTranspArgs;
using Veltatec.NFe.Business.Extensions;
using Veltatec.NFe.Business.Service.WsResults;
using Veltatec.NFe.Business.Utils;
using Veltatec.NFe.Common.Utils;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Model.Servicos.Enums;
using Veltatec.NFe.RT;
using Veltatec.NFe.Util.Utils;
using Veltatec.NFe.Util.Utils.Xml;
using Veltatec.NFe.Util.Utils.Xml.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Veltatec.NFe.Model.Enums;
using ModelType = Veltatec.NFe.Model.InfNFe;
using Veltatec.NFe.Model.InfNFe.Destinatario;
using Veltatec.NFe.Model.InfNFe.Emitente;
using Veltatec.NFe.Model.InfNFe.Total;
using Veltatec.NFe.Model.InfNFe.Transporte;
using Veltatec.NFe.Business.BusinessArgs.InfNFeTransp;
using Veltatec.NFe.Business.BusinessArgs.InfNFeIde;

namespace Veltatec.NFe.Business.Service
{
    /// <summary>
    /// Classe responsável por criar as estruturas necessárias para
    /// envio do documento fiscal eletrônico.
    /// </summary>
    public static partial class WsService1
    {
        private const string NFE_EMITIDA_EM_CONTINGENCIA_IDE_JUST = "EMITIDA EM CONTINGENCIA";
        /// <summary>
        /// In homologation CreateDest puts this notice in place of the recipient name, even when a
        /// real name was given.
        /// </summary>
        private const string NFE_EMITIDA_EM_HOMOLOGACAO_DESTINATARIO_NOME = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
        /// <summary>
        /// In homologation CreateDet uses this text as the description of the first item only;
        /// later items keep their own descriptions.
        /// </summary>
        private const string NFE_EMITIDA_EM_HOMOLOGACAO_PRODUTO_DESCRICAO = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
        /// <summary>
        /// In homologation CreateInfAdic writes this text as infAdFisco and puts it at the front of
        /// infCpl.
        /// </summary>
        private const string NFE_EMITIDA_EM_HOMOLOGACAO_INF_ADICIONAIS = "**SEM VALIDADE FISCAL AMBIENTE DE HOMOLOGACAO**";

        /// <summary>
        /// Consultar a situação do serviço da NF-e.
        /// consStatServ
        /// </summary>
        public static XmlDocument GetConsStatServXml(int ambiente, Estado uf, string versao, Type type, string serverPath, bool isValidarXml = false)
        {
            // Converts the numeric environment code into TipoAmbiente; every builder here that
            // takes an int ambiente starts with this same conversion.
            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);

            var consultaStatus = new Model.Servicos.Status.consStatServ
            {
                tpAmb = tpAmb,
                cUF = uf,
                versao = versao
            };

            // Serialization comes first; the optional schema check below runs on the finished
            // document, and when it passes that same document is returned.
            var xml = SerializerUtils.XmlSerialize(consultaStatus);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (isValidarXml)
            {
                // The schema file is chosen from the type, the layout version and serverPath, so a
                // new layout version needs a matching XSD that XsdUtils can reach.
                var xsdFilePath = XsdUtils.GetXsdConsStatServ(type, versao, serverPath);
                // The root name for the validator is taken from the same model object that was
                // serialized.
                var rootAttributeName = NFeUtils.GetRootAttributeName(consultaStatus);
                XmlValidatorUtils.ValidarXml(xml, xsdFilePath, rootAttributeName);
            }

            return xml;
        }

        /// <summary>
        /// Envio de NF-e.
        /// enviNFe
        /// </summary>
        public static XmlDocument GetEnviNFeXml(Estado uf, string versao, long idLote, IndicadorSincronizacao indSinc,
            string nfeXml, Type type, string serverPath, bool isValidarXml = false)
        {
            // Carregar o xml da nfe para adicioná-lo
            // na tag respectiva de envio da mesma.
            Model.NFe nFe = SerializerUtils.XmlDeserialize<Model.NFe>(nfeXml);

            // The invoice XML is deserialized back into a model so it can be nested in enviNFe3
            // with the version, batch id and sync flag; nfeXml must be a complete NFe document
            // that SerializerUtils can read.
            var enviNFe = new Model.Servicos.Autorizacao.enviNFe3(versao, idLote, indSinc, nFe);
            // This flag is true only for Estado.PR and goes to the serializer; every other state
            // uses the default serialization.
            var ehPadraoPR = uf == Estado.PR;
            var xml = SerializerUtils.XmlSerialize(enviNFe, ehPadraoPR);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (isValidarXml)
            {
                var xsdFilePath = XsdUtils.GetXsdEnviarLoteNFe(type, versao, serverPath);
                var rootAttributeName = NFeUtils.GetRootAttributeName(enviNFe);
                XmlValidatorUtils.ValidarXml(xml, xsdFilePath, rootAttributeName);
            }

            return xml;
        }

        /// <summary>
        /// Consulta o resultado do lote enviado.
        /// consReciNFe
        /// </summary>
        public static XmlDocument GetConsReciNFeXml(string versao, int ambiente, string nRec, Type type, string serverPath, bool isValidarXml = false)
        {
            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);

            // nRec is copied as given; this method does no format check on it, so only the
            // optional schema validation can reject a malformed value.
            var consReciNFe = new Model.Servicos.Recepcao.consReciNFe
            {
                versao = versao,
                tpAmb = tpAmb,
                nRec = nRec
            };

            var xml = SerializerUtils.XmlSerialize(consReciNFe);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (isValidarXml)
            {
                var xsdFilePath = XsdUtils.GetXsdConsReciNFe(type, versao, serverPath);
                var rootAttributeName = NFeUtils.GetRootAttributeName(consReciNFe);
                XmlValidatorUtils.ValidarXml(xml, xsdFilePath, rootAttributeName);
            }

            return xml;
        }

        /// <summary>
        /// Consulta a situação da NF-e.
        /// consSitNFe
        /// </summary>
        public static XmlDocument GetConsSitNFeXml(string versao, int ambiente, string chNFe, Type type, string serverPath, bool isValidarXml = false)
        {
            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);

            // chNFe is copied as given with no length or digit check here, so a malformed key is
            // caught only when isValidarXml is set.
            var consSitNFe = new Model.Servicos.Consulta.consSitNFe
            {
                versao = versao,
                tpAmb = tpAmb,
                chNFe = chNFe
            };

            var xml = SerializerUtils.XmlSerialize(consSitNFe);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (isValidarXml)
            {
                var xsdFilePath = XsdUtils.GetXsdConsSitNFe(type, versao, serverPath);
                var rootAttributeName = NFeUtils.GetRootAttributeName(consSitNFe);
                XmlValidatorUtils.ValidarXml(xml, xsdFilePath, rootAttributeName);
            }

            return xml;
        }

        /// <summary>
        /// Builds the full infNFe from args, checks identities, serializes, signs and, for NFC-e
        /// from Pacote400 on, adds QR code data before serializing again. It returns both the
        /// unsigned and the signed XML together with the key taken from args.Ide.ChaveNFe. Each
        /// rule that fails throws a plain Exception with a Portuguese message, and nothing is
        /// returned.
        /// </summary>
        public static GerarAssinarValidarNFeXmlResult GerarAssinarValidarNFeXml(string versao, TipoAmbiente tpAmb, PacoteLiberacao pacoteLiberacao,
            InfNFeArgs args, X509Certificate2 certificado, Type type, string serverPath)
        {
            // The model is converted first because many of the rules below branch on NFe versus
            // NFCe.
            var mod = EnumUtils.GetEnumByValue<ModeloDocumento>(args.Ide.Modelo);
            var ide = CreateIde(args, tpAmb);

            var emit = CreateEmit(args.Emit);

            // CPF is used only when CNPJ is null; the result needs at least eight characters for
            // the Substring call below.
            var cnpjEmitente = (emit.CNPJ ?? emit.CPF); // IMPORTANTE: na hora de assinar, usar CNPJ como padrão sempre que ambos estiverem informados.
            // When no CNPJ is read from the certificate, fourteen zeros are used, so the check
            // below compares against '00000000' and throws its own message instead of a null
            // error.
            var cnpjCertificado = AssinaturaUtils.GetCnpjFromCertificado(certificado) ?? StringUtils.Replicate("0", 14);
            // Only the first eight characters are compared, so two CNPJs that differ only after
            // the eighth digit pass. For example, 12345678000199 and 12345678000270 both give
            // 12345678.
            var cnpjBaseEmitente = cnpjEmitente.Substring(0, 8);
            var cnpjBaseCertificado = cnpjCertificado.Substring(0, 8);

            if (cnpjBaseEmitente != cnpjBaseCertificado)
            {
                throw new Exception($"CNPJ-Base do autor ({cnpjBaseEmitente}) difere do CNPJ-Base do certificado digital ({cnpjBaseCertificado}).");
            }

            // The recipient is built after the emitter check; for NFC-e it can come back null when
            // no valid CPF/CNPJ was given.
            var dest = CreateDest(args.Dest, tpAmb, mod, ide);

            // Each item's fuel UF comes from the recipient address UF when that is present, and
            // otherwise from the issuer state in ide.
            List<ModelType.Detalhe.det> det = CreateDet(args.Det, tpAmb, mod, GetUFCons(dest, ide));
            var total = CreateTotal(args.Total);
            var transp = CreateTransp(args.Transp);

            // NFC-e only: an identified consumer may not carry the same CNPJ/CPF string as the
            // emitter. The comparison uses the full strings, not the eight-character base.
            if (mod == ModeloDocumento.NFCe && dest != null && (dest.CNPJ != null || dest.CPF != null))
            {
                var cnpjCpfDestinatario = dest.CNPJ ?? dest.CPF;
                if (cnpjEmitente == cnpjCpfDestinatario)
                {
                    throw new Exception($"Destinatário ({cnpjCpfDestinatario}) com identificação idêntica ao emitente ({cnpjEmitente}).");
                }
            }

            // For an NF-e sent to a non-contributor, outside foreign trade, indFinal is forced to
            // consumer final, overriding whatever CreateIde set.
            if (mod == ModeloDocumento.NFe && dest?.indIEDest == ModelType.Destinatario.IndicadorIeDestinatario.NaoContribuinte && ide.idDest != IdentificadorDestinoOperacao.OperacaoComExterior)
            {
                ide.indFinal = IndicaConsumidorFinal.ConsumidorFinal;
            }

            // Presencial NFC-e sales are forced to the no-transport freight mode, whatever mode
            // came in args.
            if (mod == ModeloDocumento.NFCe && ide.indPres == IndicadorPresencaComprador.PresencialPresencial && transp != null)
            {
                transp.modFrete = ModalidadeFrete.SemOcorrenciaTransporte;
            }

            ModelType.Cobranca.cobr cobr = null;
            // Billing is built only for NF-e; for NFC-e args.Cobr is ignored even when filled.
            if (mod == ModeloDocumento.NFe && args.Cobr != null)
            {
                cobr = CreateCobr(args.Cobr);
            }

            // The payment group passes through unchanged from args; args.Pag must not be null.
            var pag = args.Pag.pag;
            var infAdic = CreateInfAdic(args.InfAdic, tpAmb);
            ModelType.compra compra = null;

            if (args.Compra != null)
            {
                compra = CreateCompra(args.Compra);
            }

            // For NF-e in BA this appends a fixed authorized CNPJ; see CreateAutXML.
            List<ModelType.autXML> autXML = CreateAutXML(args.AutXML, mod, ide.cUF);

            // The access key is supplied by the caller and not computed here. The Id attribute,
            // the signature reference and the CSRT hash all derive from it.
            var chaveNFe = args.Ide.ChaveNFe;

            ModelType.ResponsavelTecnico.infRespTec infRespTec = null;
            // Technician data is always requested in homologation and, in production, only when
            // the caller asks for it. It can still end up null when no technician is configured.
            var isReqInfRespTec = tpAmb == TipoAmbiente.Homologacao || args.IsRequerResponsavelTecnico;
            if (isReqInfRespTec)
            {
                infRespTec = CreateInfRespTec(ide.cUF, tpAmb, chaveNFe);
            }

            // The Id is "NFe" followed by the key, so a 44-digit key gives a 47-character Id; the
            // signature below references this value.
            var id = "NFe" + chaveNFe;
            var infNFe = new ModelType.infNFe
            {
                versao = versao,
                Id = id,
                ide = ide,
                emit = emit,
                dest = dest,
                det = det,
                total = total,
                transp = transp,
                cobr = cobr,
                pag = pag,
                infAdic = infAdic,
                compra = compra,
                autXML = autXML,
                infRespTec = infRespTec
            };

            // Montar a classe NFe.
            var nfeModel = new Model.NFe
            {
                infNFe = infNFe
            };

            // Serializar o NFe moodel e em seguida estaremos criando um XmlDocument mas que
            // ainda não foi efetuado assinatura digital de eleemntos XML de forma alguma.
            var xmlSerializado = SerializerUtils.XmlSerialize(nfeModel);

            //Gerar assinatura digital do documento fiscal eletrônico.
            nfeModel.Signature = AssinaturaUtils.GetSignature(xmlSerializado, infNFe.Id, certificado);

            // QR code data is added after the signature is attached, so the model passed to
            // EnderecadorDanfeNfce already carries it. infNFeSupl hangs off the NFe model, not off
            // the signed infNFe.
            if (mod == ModeloDocumento.NFCe && pacoteLiberacao >= PacoteLiberacao.Pacote400)
            {
                var cIdToken = args.cIdToken;
                var csc = args.Csc;

                if (string.IsNullOrEmpty(cIdToken))
                {
                    throw new Exception("ID do Token da NFC-e não informado.");
                }

                // The token id must have at least six characters; a shorter value such as '1' is
                // rejected, not padded.
                if (cIdToken.Length < 6)
                {
                    throw new Exception($"ID do Token '{cIdToken}' da NFC-e inválido.");
                }

                if (string.IsNullOrEmpty(csc))
                {
                    throw new Exception("CSC da NFC-e não informado.");
                }

                // The QR code URL is built from the signed model plus the token and the CSC. The
                // CSC is passed only to this call and is not stored in the model here.
                var urlQrCode = EnderecadorDanfeNfce.GetUrlQrCode(nfeModel, cIdToken, csc);
                nfeModel.infNFeSupl = new infNFeSupl
                {
                    qrCode = urlQrCode,
                    urlChave = EnderecadorDanfeNfce.GetUrlConsulta(nfeModel)
                };
            }

            // Serializar o NFe modelo e em seguida estaremos criando um XmlDocument que já está assinado digitalmente.
            var nfeXmlAssinada = SerializerUtils.XmlSerialize(nfeModel);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (args.IsValidarXml)
            {
                // Only the signed document is validated; the unsigned xmlSerializado is returned
                // without any schema check.
                var xsdFilePath = XsdUtils.GetXsdNFe(type, versao, serverPath);
                var rootAttributeName = NFeUtils.GetRootAttributeName(nfeModel);
                XmlValidatorUtils.ValidarXml(nfeXmlAssinada, xsdFilePath, rootAttributeName);
            }

            // NFeXml was serialized before the Signature and infNFeSupl were set; NFeXmlAssinada
            // includes both.
            return new GerarAssinarValidarNFeXmlResult
            {
                Versao = versao,
                ChaveNFe = chaveNFe,
                NFeXml = xmlSerializado,
                NFeXmlAssinada = nfeXmlAssinada
            };
        }
        /// <summary>
        /// Copies each reference entry into a new NFref, leaving refNF and refECF unset when null
        /// and refNFe unset when empty. An entry with none of them set still produces an empty
        /// NFref. An empty list yields an empty array, never null.
        /// </summary>
        private static ModelType.Identificacao.NFref[] CreateNFref(IList<InfNFeIdeNFrefArgs> infNFeIdeNFrefArgsList)
        {
            if (infNFeIdeNFrefArgsList.Count == 0)
            {
                return new ModelType.Identificacao.NFref[] { };
            }

            var total = infNFeIdeNFrefArgsList.Count;
            var nfref = new ModelType.Identificacao.NFref[total];
            for (var i = 0; i < total; i++)
            {
                var infNFeIdeNFrefArg = infNFeIdeNFrefArgsList[i];
                nfref[i] = new ModelType.Identificacao.NFref();

                if (infNFeIdeNFrefArg.RefNF != null)
                {
                    nfref[i].refNF = infNFeIdeNFrefArg.RefNF;
                }

                if (!StringUtils.IsEmpty(infNFeIdeNFrefArg.RefNFe))
                {
                    nfref[i].refNFe = infNFeIdeNFrefArg.RefNFe;
                }

                if (infNFeIdeNFrefArg.RefECF != null)
                {
                    nfref[i].refECF = infNFeIdeNFrefArg.RefECF;
                }
            }

            return nfref;
        }

        #region InfNFe

        #region emitente

        /// <summary>
        /// The IE keeps only digits and must then parse as a positive long. So 'ISENTO' or an empty
        /// IE throws for the emitter, unlike the recipient rules in CreateDest.
        /// </summary>
        private static ModelType.Emitente.emit CreateEmit(InfNFeEmitArgs args)
        {
            var ie = StringUtils.OnlyNumericChars(args.Ie).Format();
            if (!long.TryParse(ie, out long ieLong) || ieLong <= 0)
            {
                throw new Exception($"IE do emitente '{args.Ie}' inválida.");
            }

            var emit = new ModelType.Emitente.emit(args.CnpjCpf)
            {
                xNome = args.Nome.Format(),
                xFant = args.Fantasia.Format(),
                enderEmit = CreateEnderEmit(args.Endereco),
                IE = ie,
                IEST = args.IeSt.Format(),
                IM = args.Im.Format(),
                CNAE = args.Cnae.Format(),
                CRT = EnumUtils.GetEnumByValue<ModelType.Emitente.CRT>(args.Crt)
            };

            return emit;
        }

        /// <summary>
        /// Copies the address field by field through Format. CEP and phone keep only digits, so
        /// '01310-100' becomes '01310100'. No CheckAllValues runs here, unlike CreateEnderDest.
        /// </summary>
        private static ModelType.Emitente.enderEmit CreateEnderEmit(InfNFeEmitDestEnderArgs enderArgs)
        {
            var enderEmit = new ModelType.Emitente.enderEmit();

            enderEmit.xLgr = enderArgs.Logradouro.Format();
            enderEmit.nro = enderArgs.Numero.Format();
            enderEmit.xCpl = enderArgs.Complemento.Format();
            enderEmit.xBairro = enderArgs.Bairro.Format();
            enderEmit.cMun = enderArgs.Municipio.Format();
            enderEmit.xMun = enderArgs.MunicipioNome.Format();
            enderEmit.UF = enderArgs.Uf.Format();
            enderEmit.CEP = StringUtils.OnlyNumericChars(enderArgs.Cep).Format();
            enderEmit.cPais = enderArgs.Pais.Format();
            enderEmit.xPais = enderArgs.PaisNome.Format();
            enderEmit.fone = StringUtils.OnlyNumericChars(enderArgs.Fone).Format();

            return enderEmit;
        }

        #endregion

        #region destinatario

        /// <summary>
        /// Builds the recipient, with rules that differ by model. NF-e requires a CPF/CNPJ, a name
        /// and an address, validates them and throws on failure. NFC-e returns null when the
        /// CPF/CNPJ is invalid, so the note goes out without a recipient. args.CpfCnpj and
        /// args.Email are written back on the caller's object.
        /// </summary>
        private static ModelType.Destinatario.dest CreateDest(InfNFeDestArgs args, TipoAmbiente tpAmb, ModeloDocumento mod, ModelType.Identificacao.ide ide)
        {
            // In homologation an empty CPF/CNPJ receives a fixed value, so the later checks have a
            // document number to work with.
            if (tpAmb == TipoAmbiente.Homologacao && string.IsNullOrEmpty(args.CpfCnpj))
            {
                args.CpfCnpj = "12345678909";
            }

            var nome = args.Nome.Format();
            if (tpAmb == TipoAmbiente.Homologacao)
            {
                nome = NFE_EMITIDA_EM_HOMOLOGACAO_DESTINATARIO_NOME;
            }

            ModelType.Destinatario.enderDest enderDest = null;
            var indIeDest = IndicadorIeDestinatario.NaoContribuinte;
            string ie = null;
            string email = null;

            if (mod == ModeloDocumento.NFe)
            {
                args.CpfCnpj.CheckIsNulOrEmpty("CPF/CNPJ", "Destinatário");
                args.Nome.CheckIsNulOrEmpty("Nome/Razão", "Destinatário");

                // Foreign-trade recipients skip the CPF/CNPJ check because that value goes into
                // idEstrangeiro below.
                if (ide.idDest != IdentificadorDestinoOperacao.OperacaoComExterior)
                {
                    if (!args.CpfCnpj.ValidarCnpjCpf())
                    {
                        throw new Exception($"CPF/CNPJ do destinatário '{FormaterUtils.FormatCpfCnpj(args.CpfCnpj)}' inválido.");
                    }
                }

                // 'ISENTO' in any letter case, or the literal '0', leaves ie null. Anything else
                // keeps only its digits, so '123.456.789' becomes '123456789'.
                var ieValidaUf = FormaterUtils.FormatString(args.Ie);
                if (!string.Equals(ieValidaUf, "ISENTO", StringComparison.OrdinalIgnoreCase) && args.Ie != "0")
                {
                    ie = StringUtils.OnlyNumericChars(args.Ie).Format();
                }

                indIeDest = args.IndIeDestinatario;
                // A contributor with no IE is rejected; other indicator values accept a null IE.
                if (indIeDest == IndicadorIeDestinatario.Contribuinte && string.IsNullOrEmpty(ie))
                {
                    throw new Exception("Destinatário contribuinte de ICMS não permite IE vázia.");
                }

                args.Endereco.CheckIsNulOrEmpty("Endereço", "Destinatário");
                enderDest = CreateEnderDest(args.Endereco);
            }
            else
            {
                // For NFC-e an invalid or missing CPF/CNPJ means no dest at all, so callers must
                // accept a null result.
                if (!args.CpfCnpj.ValidarCnpjCpf())
                {
                    return null;
                }

                // The NFC-e address is optional and is built only when a CEP is present; an
                // address with an empty Cep is dropped entirely.
                if (args.Endereco?.Cep?.Length > 0)
                {
                    enderDest = CreateEnderDest(args.Endereco);
                }
            }

            // The email is normalized to lower case and written back to args. An invalid address
            // is left out rather than rejected.
            args.Email = FormaterUtils.FormatString(args.Email).ToLower();
            if (args.Email.ValidarEmail())
            {
                email = args.Email;
            }

            ModelType.Destinatario.dest dest;
            // For foreign trade the document text goes into idEstrangeiro; otherwise the dest
            // constructor receives it as CNPJ/CPF.
            if (ide.idDest == IdentificadorDestinoOperacao.OperacaoComExterior)
            {
                dest = new ModelType.Destinatario.dest
                {
                    idEstrangeiro = args.CpfCnpj
                };
            }
            else
            {
                dest = new ModelType.Destinatario.dest(args.CpfCnpj);
            }

            dest.xNome = nome;
            dest.enderDest = enderDest;
            dest.indIEDest = indIeDest;
            dest.IE = ie;
            dest.ISUF = args.IsUf.Format();
            dest.IM = args.Im.Format();
            dest.email = email;

            return dest;
        }

        /// <summary>
        /// Uses the same field mapping as CreateEnderEmit, then runs CheckAllValues on the finished
        /// address. The emitter's address gets no such check.
        /// </summary>
        private static ModelType.Destinatario.enderDest CreateEnderDest(InfNFeEmitDestEnderArgs enderArgs)
        {
            var enderDest = new ModelType.Destinatario.enderDest();

            enderDest.xLgr = enderArgs.Logradouro.Format();
            enderDest.nro = enderArgs.Numero.Format();
            enderDest.xCpl = enderArgs.Complemento.Format();
            enderDest.xBairro = enderArgs.Bairro.Format();
            enderDest.cMun = enderArgs.Municipio.Format();
            enderDest.xMun = enderArgs.MunicipioNome.Format();
            enderDest.UF = enderArgs.Uf.Format();
            enderDest.CEP = StringUtils.OnlyNumericChars(enderArgs.Cep).Format();
            enderDest.cPais = enderArgs.Pais.Format();
            enderDest.xPais = enderArgs.PaisNome.Format();
            enderDest.fone = StringUtils.OnlyNumericChars(enderArgs.Fone).Format();

            enderDest.CheckAllValues();

            return enderDest;
        }

        #endregion

        #region det

        /// <summary>
        /// Returns the recipient address UF when set, and otherwise the name of the ide.cUF enum
        /// member, so Estado.PR gives 'PR'. dest may be null for an NFC-e without a recipient,
        /// which the null-conditional covers.
        /// </summary>
        private static string GetUFCons(dest dest, ide ide)
        {
            if (dest?.enderDest != null && !string.IsNullOrEmpty(dest.enderDest.UF))
            {
                return dest.enderDest.UF;
            }

            return ide.cUF.ToString();
        }

        /// <summary>
        /// Turns each item argument into a det with product, fuel and tax groups. Any failure
        /// inside an item is rethrown with the product code appended, so the message names the
        /// faulty item. The result has one entry per argument, in the same order.
        /// </summary>
        private static List<ModelType.Detalhe.det> CreateDet(IList<InfNFeDetArgs> detArgsList, TipoAmbiente tpAmb, ModeloDocumento mod, string uFCons)
        {
            // This percentage goes into pGLP when the ANP code matches the single code tested
            // below.
            const int PERCENTUAL_GLP = 100;

            // The array is sized up front and filled by index, so det[i] always matches
            // detArgsList[i]; an empty input gives an empty list.
            var det = new ModelType.Detalhe.det[detArgsList.Count];

            if (detArgsList.Count == 0)
            {
                return det.ToList();
            }

            for (var i = 0; i < detArgsList.Count; i++)
            {
                var detArgs = detArgsList[i];

                try
                {
                    // The description is formatted and cut to 120 characters. In homologation only
                    // the first item gets the fixed notice instead.
                    var prodXProd = detArgs.Produto.Descricao.Format().StrMax(120);
                    if (i == 0 && tpAmb == TipoAmbiente.Homologacao)
                    {
                        prodXProd = NFE_EMITIDA_EM_HOMOLOGACAO_PRODUTO_DESCRICAO;
                    }

                    var prodCEAN = detArgs.Produto.Ean;
                    // An empty or invalid EAN becomes 'SEM GTIN'. The taxable EAN falls back to
                    // the commercial value, so it ends as a valid taxable EAN, the valid
                    // commercial EAN, or 'SEM GTIN'.
                    if (!ValidarEan(prodCEAN))
                    {
                        prodCEAN = "SEM GTIN";
                    }

                    var prodCEANTrib = detArgs.Produto.EanTributavel;
                    if (!ValidarEan(prodCEANTrib))
                    {
                        prodCEANTrib = prodCEAN;
                    }

                    // The NCM must have exactly eight digits after other characters are removed.
                    // '8471.30.12' gives '84713012' and passes, while '8471.30' throws.
                    var ncmNum = StringUtils.OnlyNumericChars(detArgs.Produto.Ncm);
                    if (ncmNum.Length != 8)
                    {
                        throw new Exception($"NCM '{detArgs.Produto.Ncm}' inválido.");
                    }

                    // Indica se valor do Item (vProd) entra no valor total da NF-e (vProd).
                    // 0 - Valor do item (vProd) não compõe o valor total da NF-e (vProd)
                    // 1 - Valor do item (vProd) compõe o valor total da NF-e (vProd)
                    var indicadorTotal = EnumUtils.GetEnumByValue<ModelType.Detalhe.IndicadorTotal>(detArgs.Produto.IndicaTotal);

                    // Criar a model da produto
                    var prod = new ModelType.Detalhe.prod
                    {
                        cProd = detArgs.Produto.Produto,
                        cEAN = prodCEAN,
                        xProd = prodXProd,
                        NCM = ncmNum,
                        EXTIPI = detArgs.Produto.ExTipi.Format(),
                        CFOP = Convert.ToInt32(detArgs.Produto.Cfop),
                        uCom = detArgs.Produto.UnidadeComercial.Format(),
                        qCom = detArgs.Produto.QuantidadeComercial,
                        vUnCom = detArgs.Produto.ValorUnitarioComercial,
                        vProd = detArgs.Produto.ValorProduto,
                        cEANTrib = prodCEANTrib,
                        uTrib = detArgs.Produto.UnidadeTributavel.Format(),
                        qTrib = detArgs.Produto.QuantidadeTributavel,
                        vUnTrib = detArgs.Produto.ValorUnitarioTributavel,
                        vFrete = detArgs.Produto.ValorFrete,
                        vSeg = detArgs.Produto.ValorSeguro,
                        vDesc = detArgs.Produto.ValorDesconto,
                        vOutro = detArgs.Produto.ValorOutrasDespesas,
                        indTot = indicadorTotal,
                        xPed = detArgs.Produto.Pedido.Format(),
                        nItemPed = detArgs.Produto.NumeroItemPedido.Format(),
                        cBenef = detArgs.Produto.cBenef.Format()
                    };

                    // Fuel data is added when the CFOP is a fuel CFOP or when the item is flagged
                    // as monophasic fuel.
                    var contemCombustivelSujeitoTributacaoMonofasica = detArgs.Produto.ContemCombustivelSujeitoTributacaoMonofasica;

                    if (prod.CFOP.IsCfopDeCombustivel() || contemCombustivelSujeitoTributacaoMonofasica)
                    {
                        var detProd = detArgs.Produto;

                        // A missing cProdANP takes a fixed default code. Codes are cut to 9
                        // characters, and the ANP description, which defaults to the product
                        // description, is cut to 95.
                        var comb = new ModelType.Detalhe.ProdutoEspecifico.comb
                        {
                            cProdANP = (detProd.cProdANP ?? "320101001").StrMax(9),
                            descANP = (detProd.descANP ?? detArgs.Produto.Descricao).Format().StrMax(95),
                            UFCons = uFCons // Campo informado na tag raiz <NFe><infNFe><dest><enderDest><UF>
                        };

                        // The GLP and biodiesel percentages are set only for monophasic fuel. A
                        // matching ANP code gets pGLP 100 and skips pBio, even when pBio is
                        // positive.
                        if (contemCombustivelSujeitoTributacaoMonofasica)
                        {
                            if (comb.cProdANP == "210203001")
                            {
                                comb.pGLP = PERCENTUAL_GLP;
                            }
                            else if (detProd.pBio > 0)
                            {
                                comb.pBio = detProd.pBio;
                            }

                            // NFC-e items whose taxable unit is not exactly "KG" get an encerrante
                            // group. Nozzle and tank numbers are set only when a nozzle number is
                            // given.
                            if (mod == ModeloDocumento.NFCe && detProd.UnidadeTributavel != "KG")
                            {
                                comb.encerrante = new ModelType.Detalhe.ProdutoEspecifico.encerrante();

                                if (detProd.EncerranteNumBico.HasValue)
                                {
                                    comb.encerrante.nBico = ConvertibleUtils.ToInteger(detProd.EncerranteNumBico);
                                    comb.encerrante.nTanque = ConvertibleUtils.ToInteger(detArgs.Produto.EncerranteNumTanque);
                                }
                                
                                // With a final reading, the initial reading is derived from the
                                // quantity: vEncFin 1000 and qCom 40 give vEncIni 960. Math.Abs
                                // keeps it non-negative, so 30 and 40 give 10. Without a final
                                // reading, the readings run from 0 to qCom.
                                if (detProd.EncerranteValorEncFinal > 0)
                                {
                                    var vEncFin = detProd.EncerranteValorEncFinal.Value;
                                    comb.encerrante.vEncIni = Math.Abs(vEncFin - prod.qCom);
                                    comb.encerrante.vEncFin = vEncFin;
                                }
                                else
                                {
                                    comb.encerrante.vEncIni = 0;
                                    comb.encerrante.vEncFin = prod.qCom;
                                }
                            }
                        }

                        prod.ProdutoEspecifico = comb;
                    }


                    // Import declarations are attached only when the list is non-empty; otherwise
                    // prod.DI is not assigned here.
                    if (detArgs.DiList.Count > 0)
                    {
                        prod.DI = detArgs.DiList;
                    }

                    // Criar model imposto
                    ModelType.Detalhe.Tributacao.Estadual.ICMS icms = null;
                    ModelType.Detalhe.Tributacao.Federal.IPI ipi = null;
                    ModelType.Detalhe.Tributacao.Federal.PIS pis = null;
                    ModelType.Detalhe.Tributacao.Federal.COFINS cofins = null;
                    ModelType.Detalhe.Tributacao.Estadual.ICMSUFDest icmsUfDest = null;
                    ModelType.Detalhe.Tributacao.Federal.II ii = null;

                    // Each tax argument is matched by its runtime type. A later argument of the
                    // same kind replaces an earlier one, and other types are ignored.
                    foreach (var imp in detArgs.Impostos)
                    {
                        if (imp is ModelType.Detalhe.Tributacao.Estadual.ICMSBasico icmsBasic)
                        {
                            icms = new ModelType.Detalhe.Tributacao.Estadual.ICMS
                            {
                                TipoICMS = icmsBasic
                            };

                            // cBenef survives only for CST/CSOSN 20, 40, 41 or 70. Any other code
                            // clears it, so CST 00 drops a given cBenef.
                            if (prod.cBenef?.Length > 0)
                            {
                                var cstCsosn = Convert.ToInt32(icmsBasic.GetCST());
                                if (cstCsosn.IsNotIn(20, 40, 41, 70))
                                {
                                    prod.cBenef = null;
                                }
                            }

                            // CEST é usado apenas para grupo de ICMS-Subtituição Tribuária(<60>, <201>, <202>, <500>, <900>)
                            if (icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMS10 ||
                                icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMS30 ||
                                icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMS40 ||
                                icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMS60 ||
                                icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMS70 ||
                                icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMS90 ||
                                icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMSSN201 ||
                                icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMSSN202 ||
                                icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMSSN500 ||
                                icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMSSN900)
                            {
                                // CEST is set, digits only, for the listed ICMS classes or for an
                                // ICMSST with CST60; a null Cest stays null.
                                prod.CEST = detArgs.Produto.Cest?.OnlyNumericChars().Format();
                            }
                            else if (icms.TipoICMS is ModelType.Detalhe.Tributacao.Estadual.ICMSST icmsst)
                            {
                                if (icmsst.CST == ModelType.Detalhe.Tributacao.Estadual.CstIcms.CST60)
                                {
                                    prod.CEST = detArgs.Produto.Cest?.OnlyNumericChars().Format();
                                }
                            }
                        }
                        else if (imp is ModelType.Detalhe.Tributacao.Federal.IPIBasico ipiBasic)
                        {
                            // IPI always gets the same fixed seal and framing values here; only
                            // the IPI type comes from args.
                            ipi = new ModelType.Detalhe.Tributacao.Federal.IPI
                            {
                                cSelo = "N",    // Selo de controle
                                qSelo = 0,
                                cEnq = 999,
                                TipoIPI = ipiBasic
                            };

                            // Enviar o Grupo de Imposto de Importação II caso preenchido.
                            if (prod.DI?.Count > 0)
                            {
                                // The all-zero import-tax group is added only when the item has
                                // import declarations and an IPI argument was given. Without IPI,
                                // no II is sent even when DI exists.
                                ii = new ModelType.Detalhe.Tributacao.Federal.II
                                {
                                    vBC = 0,
                                    vDespAdu = 0,
                                    vII = 0,
                                    vIOF = 0
                                };
                            }
                        }
                        else if (imp is ModelType.Detalhe.Tributacao.Federal.PISBasico pisBasic)
                        {
                            pis = new ModelType.Detalhe.Tributacao.Federal.PIS
                            {
                                TipoPIS = pisBasic
                            };
                        }
                        else if (imp is ModelType.Detalhe.Tributacao.Federal.COFINSBasico cofinsBasic)
                        {
                            cofins = new ModelType.Detalhe.Tributacao.Federal.COFINS
                            {
                                TipoCOFINS = cofinsBasic
                            };
                        }
                        else if (imp is ModelType.Detalhe.Tributacao.Estadual.ICMSUFDest detIcmsUfDest)
                        {
                            icmsUfDest = detIcmsUfDest;
                        }
                    }

                    // Groups that were not supplied stay null, and vTotTrib comes straight from
                    // the item args.
                    var impostoNFe = new ModelType.Detalhe.Tributacao.imposto
                    {
                        ICMS = icms,
                        IPI = ipi,
                        PIS = pis,
                        COFINS = cofins,
                        ICMSUFDest = icmsUfDest,
                        II = ii,
                        vTotTrib = detArgs.ValorTotalTributos
                    };

                    // nItem comes from the caller's item number, not the loop index, so numbering
                    // is up to the caller. The extra info is capped at 500 characters.
                    det[i] = new ModelType.Detalhe.det
                    {
                        nItem = ConvertibleUtils.ToInteger(detArgs.NumeroItem),
                        prod = prod,
                        imposto = impostoNFe,
                        impostoDevol = detArgs.ImpostoDevolvido,
                        infAdProd = detArgs.InformacaoAdicional.Format().StrMax(500)
                    };
                }
                catch (Exception ex)
                {

                    // The inner exception is kept, and its message is extended with a line break
                    // and the product code. For example, "NCM '12' inválido." is followed by
                    // "(Produto: ABC)."
                    throw new Exception(ex.Message + NewLine() + $"(Produto: {detArgs.Produto.Produto})." , ex);
                }
            }

            return det.ToList();
        }
        #endregion

        #region total

        /// <summary>
        /// Each total group is created only when its argument is present, and every value is copied
        /// unchanged. Nothing is recomputed from the items, so the totals must already match them.
        /// </summary>
        private static ModelType.Total.total CreateTotal(InfNFeTotalArgs args)
        {
            ModelType.Total.ICMSTot icmsTot = null;
            ModelType.Total.ISSQNtot issqnTot = null;
            ModelType.Total.retTrib retTrib = null;

            if (args.Icms != null)
            {
                icmsTot = new ModelType.Total.ICMSTot
                {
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

            if (args.Issqn != null)
            {
                issqnTot = new ModelType.Total.ISSQNtot
                {
                    vServ = args.Issqn.vServ,
                    vBC = args.Issqn.vBC,
                    vISS = args.Issqn.vISS,
                    vPIS = args.Issqn.vPIS,
                    vCOFINS = args.Issqn.vCOFINS
                };
            }

            if (args.RetTrib != null)
            {
                retTrib = new ModelType.Total.retTrib
                {
                    vRetPIS = args.RetTrib.vRetPIS,
                    vRetCOFINS = args.RetTrib.vRetCOFINS,
                    vRetCSLL = args.RetTrib.vRetCSLL,
                    vBCIRRF = args.RetTrib.vBCIRRF,
                    vIRRF = args.RetTrib.vIRRF,
                    vBCRetPrev = args.RetTrib.vBCRetPrev,
                    vRetPrev = args.RetTrib.vRetPrev
                };
            }

            var total = new ModelType.Total.total
            {
                ICMSTot = icmsTot,
                ISSQNtot = issqnTot,
                retTrib = retTrib
            };

            return total;
        }

        #endregion

        #region transp

        /// <summary>
        /// The freight mode is converted from its number. A carrier is added only when it has a
        /// name, and volumes only when the list is non-empty; the result is never null.
        /// </summary>
        private static ModelType.Transporte.transp CreateTransp(InfNFeTranspArgs args)
        {
            var modelFrete = EnumUtils.GetEnumByValue<ModalidadeFrete>(args.ModalidadeFrente);

            ModelType.Transporte.transporta transportadora = null;

            // Transportadora must not be null. An empty name means no transporta group, even if
            // the CNPJ or address are filled.
            if (!StringUtils.IsEmpty(args.Transportadora.Nome))
            {
                transportadora = new ModelType.Transporte.transporta(args.Transportadora.CnpjCpf)
                {
                    xNome = args.Transportadora.Nome,
                    IE = args.Transportadora.Ie.Format(),
                    xEnder = args.Transportadora.Endereco.Format(),
                    xMun = args.Transportadora.MunicipioNome.Format(),
                    UF = args.Transportadora.Uf.Format()
                };
            }

            var transp = new ModelType.Transporte.transp
            {
                modFrete = modelFrete,
                transporta = transportadora
            };

            if (args.Volumes?.Count > 0)
            {
                transp.vol = new List<ModelType.Transporte.vol>();

                foreach (var volu in args.Volumes)
                {
                    transp.vol.Add(new ModelType.Transporte.vol
                    {
                        qVol = volu.Quantidade,
                        esp = volu.Especie,
                        marca = volu.Marca,
                        nVol = volu.Numeracao,
                        pesoL = volu.PesoLiquido,
                        pesoB = volu.PesoBruto
                    });

                }

            }

            return transp;
        }

        #endregion

        #region cobr

        /// <summary>
        /// Without a fatura there is no cobr at all, even when duplicatas exist. With one, every
        /// duplicata is copied in order.
        /// </summary>
        private static ModelType.Cobranca.cobr CreateCobr(InfNFeCobrArgs args)
        {
            if (args.Fatura == null)
            {
                return null;
            }

            var fat = new ModelType.Cobranca.fat
            {
                nFat = args.Fatura.Numero,
                vOrig = args.Fatura.ValorOriginal,
                vDesc = args.Fatura.ValorDesconto,
                vLiq = args.Fatura.ValorLiquido
            };

            // Duplicatas must not be null; an empty list gives an empty dup array.
            var dups = new ModelType.Cobranca.dup[args.Duplicatas.Count];

            for (var i = 0; i < args.Duplicatas.Count; i++)
            {
                var dup = args.Duplicatas[i];

                var d = new ModelType.Cobranca.dup
                {
                    nDup = dup.Numero.Format(),
                    dVenc = dup.Vencimento,
                    vDup = dup.Valor
                };

                dups[i] = d;
            }

            var cobr = new ModelType.Cobranca.cobr
            {
                fat = fat,
                dup = dups
            };

            return cobr;
        }

        #endregion

        #region infAdic

        /// <summary>
        /// Joins fisco notes and complementary notes into single strings separated by ' | ' and
        /// strips line breaks. It then applies the homologation notice and copies the contributor
        /// observations.
        /// </summary>
        private static ModelType.Observacoes.infAdic CreateInfAdic(InfNFeInfAdicArgs args, TipoAmbiente tpAmb)
        {
            var infAdic = new ModelType.Observacoes.infAdic();

            // Trace: ['a','b'] gives 'a | b | '. Trim gives 'a | b |', and dropping the last
            // character and trimming again gives 'a | b'. An empty list stays ''.
            var infAdFisco = args.InformacoesAdicionaisFisco.Aggregate(string.Empty, (current, text) => current + text + " | ").Trim();
            if (args.InformacoesAdicionaisFisco.Count > 0)
            {
                infAdFisco = infAdFisco.Substring(0, infAdFisco.Length - 1).Trim();
            }
            infAdic.infAdFisco = StringUtils.RemoveNewLines(infAdFisco).Format();

            var infCpl = args.InformacoesComplemetares.Aggregate(string.Empty, (current, text) => current + text + " | ").Trim();
            if (args.InformacoesComplemetares.Count > 0)
            {
                infCpl = infCpl.Substring(0, infCpl.Length - 1).Trim();
            }
            infAdic.infCpl = StringUtils.RemoveNewLines(infCpl).Format();

            // In homologation the fisco text is replaced outright, and the complementary text is
            // prefixed. For example, 'x' becomes the notice followed by ' | x'.
            if (tpAmb == TipoAmbiente.Homologacao)
            {
                infAdic.infAdFisco = NFE_EMITIDA_EM_HOMOLOGACAO_INF_ADICIONAIS;
                if (infAdic.infCpl != null)
                {
                    infAdic.infCpl = $"{NFE_EMITIDA_EM_HOMOLOGACAO_INF_ADICIONAIS} | {infAdic.infCpl}";
                }
                else
                {
                    infAdic.infCpl = NFE_EMITIDA_EM_HOMOLOGACAO_INF_ADICIONAIS;
                }
            }

            // Contributor observations are sent only for one to ten entries; eleven or more are
            // dropped entirely, not truncated. Each text loses its line breaks and is cut to 60
            // characters.
            if (args.ObservacoesContribuinte.Count > 0 && args.ObservacoesContribuinte.Count <= 10)
            {
                var obsCont = args.ObservacoesContribuinte;
                var obsContTemp = new ModelType.Observacoes.obsCont[obsCont.Count];
                for (var i = 0; i < obsCont.Count; i++)
                {
                    var o = new ModelType.Observacoes.obsCont
                    {
                        xCampo = obsCont[i].Campo,
                        xTexto = StringUtils.RemoveNewLines(obsCont[i].Texto).Format().StrMax(60)
                    };
                    obsContTemp[i] = o;
                }

                infAdic.obsCont = obsContTemp.ToList();
            }

            return infAdic;
        }

        #endregion

        #region compra

        /// <summary>
        /// Copies the purchase references through Format, with no checks.
        /// </summary>
        private static ModelType.compra CreateCompra(InfNFeCompraArgs args)
        {
            var compra = new ModelType.compra
            {
                xNEmp = args.xNEmp.Format(),
                xPed = args.xPed.Format(),
                xCont = args.xCont.Format()
            };

            return compra;
        }

        #endregion

        #region autXml

        /// <summary>
        /// A null list is replaced by a new one. Otherwise entries are added to the caller's list
        /// itself, so args.AutXML grows.
        /// </summary>
        private static List<ModelType.autXML> CreateAutXML(List<ModelType.autXML> autXml, ModeloDocumento mod, Estado estado)
        {
            if (autXml == null)
            {
                autXml = new List<ModelType.autXML>();
            }

            // For NF-e in BA, one fixed CNPJ is appended with no check for an equal entry, so
            // calling this twice on the same list adds it twice.
            if (mod == ModeloDocumento.NFe && estado == Estado.BA)
            {
                autXml.Add(new ModelType.autXML { CNPJ = "13937073000156" });
            }

            return autXml;
        }

        #endregion

        #region infRespTecnico

        /// <summary>
        /// Returns null when no technician is registered for the state and environment. The hash is
        /// null when the technician has no CSRT id or no CSRT code.
        /// </summary>
        private static ModelType.ResponsavelTecnico.infRespTec CreateInfRespTec(Estado estado, TipoAmbiente ambiente, string chNFe)
        {
            var responsavelTecnico = GerenciadorResponsavelTecnico.GetResponsavelTecnico(estado, ambiente);
            if (responsavelTecnico == null)
            {
                return null;
            }

            var codigoHashCSRT = GetResponsavelTecnicoHashCode(responsavelTecnico, chNFe);
            var infRespTec = new ModelType.ResponsavelTecnico.infRespTec
            {
                CNPJ = responsavelTecnico.Cnpj,
                xContato = responsavelTecnico.Contato,
                email = responsavelTecnico.Email,
                fone = responsavelTecnico.Fone,
                idCSRT = responsavelTecnico.IdCsrt,
                hashCSRT = codigoHashCSRT
            };

            return infRespTec;
        }

        private static string GetResponsavelTecnicoHashCode(ResponsavelTecnico responsavelTecnico, string chNFe)
        {
            if(!responsavelTecnico.IdCsrt.HasValue || string.IsNullOrEmpty(responsavelTecnico.Csrt))
            {
                return null;
            }

            // O código CSRT válido, tanto para homologação como para produção, é "concatenado" com a chave de acesso e aplicando
            // o algoritmo de SHA-1 é gerado o código chamado de 'Hash', que refere-se ao identificador que deve ser informado no
            // grupo de informações de interesse do responsável técnico na Nota Fiscal eletrônica. O código Hash é necessário
            // para autenticar os responsáveis técnicos.

            var text = $"{responsavelTecnico.Csrt}{chNFe}";
            // The SHA-1 hex text of the CSRT plus the key is turned back into its 20 raw bytes and
            // Base64 encoded, giving 28 characters. Encoding the hex text directly would give a
            // different value.
            var csrtHash = EncryptUtils.EncryptSha1(text);
            var csrtHashBytes = csrtHash.HexStringToByteArray();
            var csrtHashText = Convert.ToBase64String(csrtHashBytes);

            return csrtHashText;
        }

        #endregion

        #endregion

        #region evento

        /// <summary>
        /// The event Id is 'ID', the event type, the key and the sequence left-padded to two
        /// characters. Type 110111, key K and sequence 1 give 'ID110111K01'. The timestamp is taken
        /// from the local clock with its offset.
        /// </summary>
        private static Model.Servicos.Evento.infEvento CreateInfEvento(Estado ufOrgao, int ambiente, string cnpj, int tpEvento, string chNFe, int nSeqEvento,
            Model.Servicos.Evento.detEvento detEvento, string verEvento)
        {
            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);
            var infEvento = "ID" + tpEvento + chNFe + nSeqEvento.FormatInteger().PadLeft(2, '0');

            return new Model.Servicos.Evento.infEvento(cnpj)
            {
                Id = infEvento,
                cOrgao = ufOrgao,
                tpAmb = tpAmb,
                chNFe = chNFe,
                dhEvento = FormaterUtils.FormatDate(DateTime.Now, "yyyy-MM-ddTHH:mm:sszzz"),
                tpEvento = tpEvento,
                nSeqEvento = nSeqEvento,
                verEvento = verEvento,
                detEvento = detEvento
            };
        }

        #region cancelar nfe e nfce

        /// <summary>
        /// Evento de cancelametno.
        /// envEvento, evento e infEvento
        /// </summary>
        public static XmlDocument GetEnvEventoCancelamentoXml(string versao, string nProt, string xJust, Estado ufOrgao, int ambiente, string cnpj,
            string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, string serverPath, bool isValidarXml = false)
        {
            // The justification loses its special characters and is trimmed before the length
            // checks, so the 15 to 255 limits apply to the cleaned text. A null input becomes null
            // and throws.
            xJust = xJust?.RemoveSpecials()?.Trim();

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

            var detEvento = new Model.Servicos.Evento.detEvento
            {
                versao = versao,
                descEvento = "Cancelamento",
                nProt = nProt,
                xJust = xJust
            };

            // 110111 is passed as the event type together with the 'Cancelamento' description; the
            // event version equals the layout version.
            var infEvento = CreateInfEvento(ufOrgao, ambiente, cnpj, 110111, chNFe, nSeqEvento, detEvento, versao);

            var evento = new Model.Servicos.Evento.evento
            {
                versao = versao,
                infEvento = infEvento
            };

            // The signature is computed over the evento model, referencing infEvento.Id, before it
            // goes into envEvento. idLote lives only in the unsigned wrapper.
            evento.Signature = AssinaturaUtils.GetSignature(evento, evento.infEvento.Id, certificado);

            var envEvento = new Model.Servicos.Evento.envEvento(versao, idLote, evento);

            var xml = SerializerUtils.XmlSerialize(envEvento);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (isValidarXml)
            {
                var xsdFilePath = XsdUtils.GetXsdEnvEventoCancNFe(versao, serverPath);
                var rootAttributeName = NFeUtils.GetRootAttributeName(envEvento);
                XmlValidatorUtils.ValidarXml(xml, xsdFilePath, rootAttributeName);
            }

            return xml;
        }

        #endregion

        #region Carta de Correção

        /// <summary>
        /// Evento de carta de correção.
        /// envEvento, evento e infEvento
        /// </summary>
        public static XmlDocument GetEnvEventoEventoCartaCorrecaoXml(string versao, string xCorrecao, Estado ufOrgao, int ambiente, string cnpj,
        string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, string serverPath, bool isValidarXml = false)
        {
            // Special characters are removed and the text is trimmed first, so the 15 to 1000
            // limits apply to the cleaned text.
            xCorrecao = xCorrecao?.RemoveSpecials()?.Trim();

            if (string.IsNullOrEmpty(xCorrecao))
            {
                throw new Exception("O texto livre para 'Carta de Correção' não pode ser nula.");
            }

            if (xCorrecao.Length < 15)
            {
                throw new Exception("O texto livre para 'Carta de Correção' deve conter no mínimo 15 caracteres.");
            }

            if (xCorrecao.Length > 1000)
            {
                throw new Exception("O texto livre para 'Carta de Correção' deve conter no máximo 1000 caracteres.");
            }

            // xCondUso is a fixed text without accents and is sent as is with every correction.
            var detEvento = new Model.Servicos.Evento.detEvento
            {
                versao = versao,
                descEvento = "Carta de Correcao",
                xCondUso = "A Carta de Correcao e disciplinada pelo paragrafo 1o-A do art. 7o do Convenio S/N, de 15 de dezembro de 1970 e pode ser " +
                "utilizada para regularizacao de erro ocorrido na emissao de documento fiscal, desde que o erro nao esteja relacionado com: " +
                "I - as variaveis que determinam o valor do imposto tais como: base de calculo, aliquota, diferenca de preco, quantidade, valor da operacao ou da prestacao; " +
                "II - a correcao de dados cadastrais que implique mudanca do remetente ou do destinatario; " +
                "III - a data de emissao ou de saida.",
                xCorrecao = xCorrecao
            };

            // 110110 is passed as the event type with the correction description.
            var infEvento = CreateInfEvento(ufOrgao, ambiente, cnpj, 110110, chNFe, nSeqEvento, detEvento, versao);

            var evento = new Model.Servicos.Evento.evento
            {
                versao = versao,
                infEvento = infEvento
            };

            evento.Signature = AssinaturaUtils.GetSignature(evento, evento.infEvento.Id, certificado);

            var envEvento = new Model.Servicos.Evento.envEvento(versao, idLote, evento);

            var xml = SerializerUtils.XmlSerialize(envEvento);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (isValidarXml)
            {
                var xsdFilePath = XsdUtils.GetXsdEnvCCe(versao, serverPath);
                var rootAttributeName = NFeUtils.GetRootAttributeName(envEvento);
                XmlValidatorUtils.ValidarXml(xml, xsdFilePath, rootAttributeName);
            }

            return xml;
        }
        #endregion

        #region manifestacao do destinatario

        /// <summary>
        /// Evento de manifestação do destinatário.
        /// envEvento, evento e infEvento
        /// </summary>
        public static XmlDocument GetEnvEventoManifestacaoDestinatarioXml(string versao, string xJust, Estado ufOrgao, int ambiente, string cnpj, TipoEventoManifestacaoDestinatario tipoEvento,
            string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, string serverPath, bool isValidarXml = false)
        {
            // Only event type 210240 keeps a justification. For every other type, xJust is forced
            // to null whatever the caller sent, and no length rule applies.
            xJust = ((int)tipoEvento) == 210240 ? xJust?.RemoveSpecials()?.Trim() : null;

            // The event description comes from the enum's description, so changing that
            // description changes the XML.
            var descEvento = EnumUtils.Description(tipoEvento);
            if ((int)tipoEvento == 210240)
            {
                if (string.IsNullOrEmpty(xJust))
                {
                    throw new Exception($"A justificativa para '{descEvento}' não pode ser nula.");
                }

                if (xJust.Length < 15)
                {
                    throw new Exception($"A justificativa para '{descEvento}' deve conter no mínimo 15 caracteres.");
                }

                if (xJust.Length > 255)
                {
                    throw new Exception($"A justificativa para '{descEvento}' deve conter no máximo 255 caracteres.");
                }
            }

            var detEvento = new Model.Servicos.Evento.detEvento
            {
                versao = versao,
                descEvento = descEvento,
                xJust = xJust
            };

            // The enum's numeric value is used directly as tpEvento and inside the event Id.
            var infEvento = CreateInfEvento(ufOrgao, ambiente, cnpj, (int)tipoEvento, chNFe, nSeqEvento, detEvento, versao);

            var evento = new Model.Servicos.Evento.evento
            {
                versao = versao,
                infEvento = infEvento
            };

            evento.Signature = AssinaturaUtils.GetSignature(evento, evento.infEvento.Id, certificado);

            var envEvento = new Model.Servicos.Evento.envEvento(versao, idLote, evento);

            var xml = SerializerUtils.XmlSerialize(envEvento);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (isValidarXml)
            {
                var xsdFilePath = XsdUtils.GetXsdEnvConfRecebto(versao, serverPath);
                var rootAttributeName = NFeUtils.GetRootAttributeName(envEvento);
                XmlValidatorUtils.ValidarXml(xml, xsdFilePath, rootAttributeName);
            }

            return xml;
        }

        #endregion

        #endregion

        #region inutilizacao numerara

        /// <summary>
        /// Pedido de inutilização de numeração de NF-e.
        /// ID Tag: infInut | Pai: inutNFe
        /// Criar o XML de acordo com os dados da nota e assinar, após gerar os parametro para consumo do web service
        /// de inutilização.
        /// </summary>
        public static XmlDocument GetInutNFeXml(string versao, int ambiente, Estado uf, string cnpj, string modelo, string serie, int nNFIni,
            int nNFFin, string xJust, X509Certificate2 certificado, Type type, string serverPath, bool isValidarXml = true)
        {
            // The CNPJ keeps only digits, so '12.345.678/0001-99' becomes '12345678000199' before
            // it enters the Id.
            cnpj = StringUtils.OnlyNumericChars(cnpj);

            // Descrição: Código do Estado (IBGE) (2 posições)+ano com 2 dígitos (AA)+CNPJ+modelo+Série+nro.inicial (the fill-in characteres 0 (zero) appended to left if
            // the number is below 9 digits)+nro.final(the fill-in characteres 0 (zero) appended to left if the number is below 9 digits) : preencher com "0" (zero) os
            // campos de série, número inicial e número final, quando não houver a inutilização de séries ou da faixa.

            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);
            var mod = EnumUtils.GetEnumByValue<ModeloDocumento>(modelo);

            // The year is the last two digits of the local clock's current year, not the year of
            // the voided numbers.
            int ano = ConvertibleUtils.ToInteger(DateTime.Now.ToString("yy")); // Ex. 2015 => 15.
            // The Id joins 'ID', the state enum number, the year, the CNPJ, modelo as given, serie
            // padded to 3, and both numbers padded to 9. Serie '1' gives '001' and nNFIni 10 gives
            // '000000010'; modelo is not padded.
            string id = "ID" + (int)uf + ano + cnpj + modelo + serie.PadLeft(3, '0') + Convert.ToString(nNFIni).PadLeft(9, '0') + Convert.ToString(nNFFin).PadLeft(9, '0');

            var infInut = new Model.Servicos.Inutilizacao.infInut
            {
                Id = id,
                tpAmb = tpAmb,
                cUF = uf,
                ano = ano,
                CNPJ = StringUtils.OnlyNumericChars(cnpj),
                mod = mod,
                serie = ConvertibleUtils.ToInteger(serie),
                nNFIni = nNFIni,
                nNFFin = nNFFin,
                xJust = xJust
            };

            var inut = new Model.Servicos.Inutilizacao.inutNFe()
            {
                versao = versao,
                infInut = infInut
            };

            // The signature references infInut.Id and is attached before serialization, so the
            // returned XML already carries it.
            inut.Signature = AssinaturaUtils.GetSignature(inut, infInut.Id, certificado);

            var xml = SerializerUtils.XmlSerialize(inut);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (isValidarXml)
            {
                // Unlike the other builders here, this method validates by default, because
                // isValidarXml defaults to true.
                var xsdFilePath = XsdUtils.GetXsdInutNFe(type, versao, serverPath);
                // The root name is read from the serialized document, not from the model.
                var rootAttributeName = NFeUtils.GetRootAttributeName(xml);
                XmlValidatorUtils.ValidarXml(xml, xsdFilePath, rootAttributeName);
            }

            return xml;
        }

        #endregion

        #region NFeProc

        /// <summary>
        /// Gera o arquivo XML da NF-e já enviado e tratado. (NF-e e seu protocolo de autorização).
        /// Tag pai: "nfeProc".
        /// Tag Raiz: "NFe" com no mínimo uma ocorrência.
        /// </summary>
        public static XmlDocument GerarNFeProcXml(string nfeXml, protNFe protNFe, string versao)
        {
            // Wraps the signed invoice and its authorization protocol under nfeProc. The invoice
            // text is deserialized and serialized again, and no schema check is done.
            var nfeProc = new nfeProc
            {
                versao = versao
            };

            nfeProc.NFe = SerializerUtils.XmlDeserialize<Model.NFe>(nfeXml);
            nfeProc.protNFe = protNFe;

            return SerializerUtils.XmlSerialize(nfeProc);
        }

        #endregion

        #region Distribuicao

        /// <summary>
        /// Builds a distribution request that asks either for one key, when chNFe is set, or for
        /// documents after the last NSU; never both.
        /// </summary>
        public static XmlDocument GetDistDFeIntXml(string versao, int ambiente, Estado ufAutor, string cnpj, string chNFe, string ultNSU, string serverPath,
            bool isValidarXml = false)
        {
            var tpAmb = EnumUtils.GetEnumByValue<TipoAmbiente>(ambiente);
            var distDFeInt = new Model.Servicos.DistribuicaoDFe.distDFeInt
            {
                versao = versao,
                tpAmb = tpAmb,
                cUFAutor = ufAutor,
                CNPJ = StringUtils.OnlyNumericChars(cnpj)
            };

            if (!string.IsNullOrEmpty(chNFe))
            {
                distDFeInt.consChNFe = new Model.Servicos.DistribuicaoDFe.consChNFe
                {
                    chNFe = chNFe
                };
            }
            else
            {
                // ultNSU is left-padded to 15 digits, so '123' becomes '000000000000123'. It must
                // not be null when chNFe is empty.
                distDFeInt.distNSU = new Model.Servicos.DistribuicaoDFe.distNSU
                {
                    ultNSU = ultNSU.PadLeft(15, '0')
                };
            }

            var xml = SerializerUtils.XmlSerialize(distDFeInt);

            //Validar a estrutura do arquivo XML gerado através do arquivo de schema.
            if (isValidarXml)
            {
                var xsdFilePath = XsdUtils.GetXsdDistDFeInt(versao, serverPath);
                var rootAttributeName = NFeUtils.GetRootAttributeName(xml);
                XmlValidatorUtils.ValidarXml(xml, xsdFilePath, rootAttributeName);
            }

            return xml;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Supplies the line break used between the message and the product code in item errors.
        /// </summary>
        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        /// <summary>
        /// Builds a fixed prefix plus the executing assembly's version, capped with StrMax(20), so
        /// a long version is cut.
        /// </summary>
        internal static string GetXVersaoDfe()
        {
            var asm = Assembly.GetExecutingAssembly();
            return ($"Veltatec.NFe " + AssemblyUtils.GetVersion(asm, true)).StrMax(20);
        }

        /// <summary>
        /// Returns false for a null or empty code and for an invalid prefix. Only a code that
        /// passes both checks reaches the check-digit validation.
        /// </summary>
        internal static bool ValidarEan(string pEan)
        {
            if (string.IsNullOrEmpty(pEan))
            {
                return false;
            }

            if (!EanUtils.IsPrefixoValido(pEan))
            {
                return false;
            }

            // Implementação padrão do algoritmo para calcular o dígito verificador do código EAN.
            return EanUtils.ValidarEan(pEan);
        }

        #endregion
    }
}
