/*
 * Emails NFC-e documents, writes the XML of a nota fiscal própria to disk, and cancels or voids
 * (inutiliza) notas through a SEFAZ service. For an accountant, the email flow first checks the
 * company preference and finds the accountant, then picks the NFC-e or NF-e sender; the NFC-e
 * sender writes the XML to disk first and attaches it. Disk writes dispatch on the nota's Estado
 * to a per-state writer, and each writer calls one shared routine that builds the folder path. The
 * NotaFiscalPropriaVO is shared state: Motivo is appended to as a running log, and the cancel and
 * void routines save only the fields they list. Apart from the transactional wrapper, callers
 * supply the entity manager and own the transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Url;
using FastReport;
using Newtonsoft.Json;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Contabilista;
using PelnoDex.Domain.Entities.Cadastro.Contabilista.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// Appends a line to Motivo on every outcome except the null return, but never saves the
        /// nota, so persisting Motivo is left to the caller.
        /// </summary>
        private static EmailResult EnviarDANFCeEmail(IEntityManager em, UsuarioVO usuario, String serverPath, String token, String csc, PessoaVW pessoa, NotaFiscalPropriaVO notaFiscalPropria, String email = null, Boolean isSendPdf = true)
        {
            // Both keep these defaults unless the send succeeds or an exception is caught. The
            // unprotocolled branch returns Success false with an empty Message.
            var success = false;
            var message = "";
            if (!StringUtils.IsEmpty(notaFiscalPropria.NumeroProtocolo))
            {
                try
                {
					// Always overwrites the file (ignoreIfFileExists false) and asks for a stream
					// to attach. For a state with no XML, this overload throws, and the catch
					// below logs that into Motivo.
					GravarDiscoXMLResult xmlResult = GravarDiscoXML(serverPath, notaFiscalPropria, true, false);

                    // An explicit address wins; otherwise the person's registered email is used.
                    // With neither, the method returns null with no Motivo entry, although the XML
                    // has already been written to disk.
                    if (email == null) if (pessoa != null && pessoa.Email != null) email = pessoa.Email.Email; else return null;

                    // The body is the nota's default text followed by the emitter's name, fantasy
                    // name and CPF/CNPJ, each on its own HTML line.
                    MailMessage mensagem = EmailUtils.CreateEmailDestinatario(
                        em,
                        notaFiscalPropria.Empresa,
                        pessoa,
                        String.Format("NFCe: {0}", notaFiscalPropria.Chave),
                        notaFiscalPropria.DefaultText + String.Format("<br /><br />{0}", notaFiscalPropria.EmitenteNomeRazao) + String.Format("<br />{0}", notaFiscalPropria.EmitenteApelidoFantasia) + String.Format("<br />{0}", notaFiscalPropria.EmitenteCpfCnpj),
                        new List<String>() { email },
                        true);

                    // The report is loaded even when no PDF is wanted; it is only rendered when
                    // isSendPdf is true. The accountant path passes false, so only the XML goes
                    // out.
                    Report reportNFe = LoadDanfeNFCe(serverPath, notaFiscalPropria, token, csc);

                    if (isSendPdf)
                        EmailUtils.AddAttachment(mensagem, notaFiscalPropria.Chave + ".pdf", ReportBusinessUtils.ReportToPDFStream(reportNFe), "application/pdf");

                    // The XML attachment is always added, using the in-memory stream from
                    // xmlResult rather than the file on disk.
                    EmailUtils.AddAttachment(mensagem, notaFiscalPropria.Chave + ".xml", xmlResult.Stream, "text/xml");

                    // A result that reports not sent is turned into an exception, so thrown errors
                    // and reported failures both end in the same catch and the same Motivo entry.
                    EmailVO result = EmailUtils.SendMail(em, notaFiscalPropria.Empresa, mensagem, usuario, serverPath);
                    if (!result.IsEnviado)
                        throw new Exception(result.Erro);

                    String separator = "\n";
                    // The log line is the current timestamp, "Email enviado." and the address,
                    // ending in a newline so successive entries in Motivo stay on separate lines.
                    String text = String.Format("{0} - Email enviado. {1}" + separator, DateTime.Now, email);
                    message = String.Format("Email enviado com sucesso para {0}", email);
                    notaFiscalPropria.Motivo += text;
                    success = true;
                }
                catch (Exception e)
                {
                    // The caller gets the exception text in Message with Success still false;
                    // Motivo gets the timestamp and the error.
                    String separator = "\n";
                    String text = String.Format("{0} - {1} - Erro ao enviar o email." + separator, DateTime.Now, e.Message);
                    message = String.Format("Erro ao enviar o email: {0}", e.Message);
                    notaFiscalPropria.Motivo += text;
                }
            }
            else
            {
                // Without an authorization protocol nothing is written or sent; only the refusal
                // is logged.
                String separator = "\n";
                String text = String.Format("{0} - Impossível enviar email, nota fiscal não protocolada." + separator, DateTime.Now);
                notaFiscalPropria.Motivo += text;
            }
            return new EmailResult { Success = success, Message = message };
        }

        /// <summary>
        /// Opens its own entity manager and transaction around the overload below, commits after it
        /// returns, and on any exception rolls back and rethrows. The EmailResult it gets back is
        /// discarded.
        /// </summary>
        public static void EnviarNFeEmailContador(UsuarioVO usuario, String serverPath, NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    EnviarNFeEmailContador(em, usuario, serverPath, notaFiscalPropria);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns null when the company preference is off or no accountant record is found;
        /// otherwise it returns whatever the NFC-e or NF-e sender returns.
        /// </summary>
        public static EmailResult EnviarNFeEmailContador(IEntityManager em, UsuarioVO usuario, String serverPath, NotaFiscalPropriaVO notaFiscalPropria)
        {
            if (PreferenciaEmpresaEFDBusiness.IsEnviarEmailContador(em, notaFiscalPropria.Empresa, false))
            {
                ContabilistaPessoaJuridicaVW contabilistaPessoaJuridicaVW = new ContabilistaPessoaJuridicaVW();
                // Only the first accountant row returned is used; the expression list loads its
                // PessoaJuridica.Pessoa.Id.
                var contabilistaPessoaJuridica = em.GetAllList(contabilistaPessoaJuridicaVW, ExpressionList.New<ContabilistaPessoaJuridicaVW>(() => contabilistaPessoaJuridicaVW.PessoaJuridica.Pessoa.Id), 1).FirstOrDefault();

                if (contabilistaPessoaJuridica != null)
                {
                    var contabilistaPessoa = new PessoaVW();
                    // Reloads the accountant's Pessoa with Email populated, because the NFC-e
                    // sender reads pessoa.Email.Email to get the address.
                    contabilistaPessoa = PessoaBusiness.GetPessoaVW(em, contabilistaPessoaJuridica.PessoaJuridica.Pessoa, ExpressionList.New<PessoaVW>(() => contabilistaPessoa.Email));

                    // NFC-e needs the company's token and CSC to build the DANFCe report. The
                    // address comes from the accountant's Pessoa because email is null, and false
                    // means no PDF is attached.
                    if (notaFiscalPropria.Modelo.Id == ModeloNFE.MODELO_NFCE)
                    {
                        String token = PreferenciaEmpresaEFDBusiness.GetToken(em, notaFiscalPropria.Empresa, false);
                        String csc = PreferenciaEmpresaEFDBusiness.GetCSC(em, notaFiscalPropria.Empresa, false);
                        return EnviarDANFCeEmail(em, usuario, serverPath, token, csc, contabilistaPessoa, notaFiscalPropria, null, false);
                    }
                    else
                    {
                        return EnviarDANFeEmail(em, usuario, serverPath, notaFiscalPropria, contabilistaPessoa, false);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Throws when the five-argument overload returns null. That happens for unsupported states
        /// and also when the state's XML field is null, and in both cases the message calls the
        /// state invalid.
        /// </summary>
        public static GravarDiscoXMLResult GravarDiscoXML(String serverPath, NotaFiscalPropriaVO notaFiscalPropria, Boolean returnStream, Boolean ignoreIfFileExists)
        {
            var result = GravarDiscoXML(serverPath, notaFiscalPropria, returnStream, ignoreIfFileExists, null);
            if (result == null)
            {
                NotaFiscalPropriaEstado estado = notaFiscalPropria.Estado;
                throw new Exception("Estado [" + EnumUtils.Description(estado) + "] da Nota Fiscal Própria [" + notaFiscalPropria.Chave + "] inválido para ser gravado em disco.");
            }
            return result;
        }

        /// <summary>
        /// Picks the writer and XML field by Estado; any other state returns null. For Cancelada
        /// with a list supplied, the authorized XmlProcesso is also written and added to the list,
        /// even if the cancellation write returned null; only the cancellation result is returned.
        /// </summary>
        public static GravarDiscoXMLResult GravarDiscoXML(String serverPath, NotaFiscalPropriaVO notaFiscalPropria, Boolean returnStream, Boolean ignoreIfFileExists, List<GravarDiscoXMLResult> gravarDiscoXMLResults)
        {
            GravarDiscoXMLResult gravarDiscoXMLResult;

            switch (notaFiscalPropria.Estado)
            {
                case NotaFiscalPropriaEstado.Autorizada:
                    gravarDiscoXMLResult = GravarDiscoXMLAutorizada(serverPath, notaFiscalPropria, returnStream, ignoreIfFileExists);
                    break;

                case NotaFiscalPropriaEstado.Denegada:
                    gravarDiscoXMLResult = GravarDiscoXMLDenegada(serverPath, notaFiscalPropria, returnStream, ignoreIfFileExists);
                    break;

                case NotaFiscalPropriaEstado.Cancelada:
                    gravarDiscoXMLResult = GravarDiscoXMLCancelada(serverPath, notaFiscalPropria, returnStream, ignoreIfFileExists);
                    if (gravarDiscoXMLResults != null)
                    {
                        GravarDiscoXMLResult gravarDiscoXMLResultAutorizada = GravarDiscoXMLAutorizada(serverPath, notaFiscalPropria, returnStream, ignoreIfFileExists);
                        if (gravarDiscoXMLResultAutorizada != null)
                        {
                            gravarDiscoXMLResults.Add(gravarDiscoXMLResultAutorizada);
                        }
                    }
                    break;

                case NotaFiscalPropriaEstado.Inutilizada:
                    gravarDiscoXMLResult = GravarDiscoXMLInutilizada(serverPath, notaFiscalPropria, returnStream, ignoreIfFileExists);
                    break;

                default:
                    return null;
            }

            return gravarDiscoXMLResult;
        }

        /// <summary>
        /// Path layout is serverPath + PATH_NFE_XML + "/Empresa-{id}/{MM-yyyy}/{modelo}{folder}".
        /// For example, Empresa Id 3 and modelo 65 with folder "/Proprias/Autorizadas" give
        /// ".../Empresa-3/&lt;MM-yyyy&gt;/65/Proprias/Autorizadas". The {2:0} format prints the Id
        /// without decimals.
        /// </summary>
        private static GravarDiscoXMLResult GravarDisco(String serverPath, NotaFiscalPropriaVO notaFiscalPropria, String xmlContent, Boolean returnStream, String folder, String fileName, Boolean ignoreIfFileExists)
        {
            String path = String.Format(String.Format(@"{0}{1}/Empresa-{2:0}/{3}/{4}{5}", serverPath, PATH_NFE_XML, notaFiscalPropria.Empresa.Id, FormaterUtils.FormatDate(notaFiscalPropria.DataEmissao, "MM-yyyy"), notaFiscalPropria.Modelo.Id, folder));

			// Creates every missing level of the folder tree, so the first nota of a month or
			// model works without setup.
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);

			// A given fileName wins over Chave. An empty name throws, but only after the directory
			// has been created.
			String nomeArquivo = fileName ?? notaFiscalPropria.Chave;
            if (String.IsNullOrEmpty(nomeArquivo)) throw new Exception(String.Format("Nota Fiscal {0} modelo {1} série {2} não possui chave de acesso.", notaFiscalPropria.Numero, notaFiscalPropria.Modelo.Id, notaFiscalPropria.Serie));
            String filePath = Path.Combine(path, nomeArquivo + ".xml");

            // The result describes the target file even when the write below is skipped.
            var gravarDiscoXMLResult = new GravarDiscoXMLResult(ConvertibleUtils.ToInteger(notaFiscalPropria.Empresa.Id), notaFiscalPropria.Modelo.Id, filePath, folder);

            // With ignoreIfFileExists true an existing file is kept as it is; otherwise
            // FileMode.Create truncates and rewrites it.
            if (!ignoreIfFileExists || !File.Exists(filePath))
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        sw.Write(xmlContent);
                        sw.Close();
                    }
                }
            }

            // The stream is built from xmlContent as UTF-8 bytes, not read back from disk, so it
            // holds the current content even when an older file was kept.
            if (returnStream)
            {
                gravarDiscoXMLResult.Stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlContent));
            }

            return gravarDiscoXMLResult;
        }

        /// <summary>
        /// Returns null when XmlProcesso is null. Authorized and denied notas both store
        /// XmlProcesso but go to different folders.
        /// </summary>
        public static GravarDiscoXMLResult GravarDiscoXMLAutorizada(String serverPath, NotaFiscalPropriaVO notaFiscalPropria, Boolean returnStream, Boolean ignoreIfFileExists)
        {
            if (notaFiscalPropria.XmlProcesso == null)
                return null;

            return GravarDisco(serverPath, notaFiscalPropria, notaFiscalPropria.XmlProcesso, returnStream, @"/Proprias/Autorizadas", null, ignoreIfFileExists);
        }

        public static GravarDiscoXMLResult GravarDiscoXMLDenegada(String serverPath, NotaFiscalPropriaVO notaFiscalPropria, Boolean returnStream, Boolean ignoreIfFileExists)
        {
            if (notaFiscalPropria.XmlProcesso == null)
                return null;

            return GravarDisco(serverPath, notaFiscalPropria, notaFiscalPropria.XmlProcesso, returnStream, @"/Proprias/Denegadas", null, ignoreIfFileExists);
		}

		/// <summary>
		/// Returns null until XmlCancelamento has been filled, as CancelarNota does on success.
		/// </summary>
		public static GravarDiscoXMLResult GravarDiscoXMLCancelada(String serverPath, NotaFiscalPropriaVO notaFiscalPropria, Boolean returnStream, Boolean ignoreIfFileExists)
        {
            if (notaFiscalPropria.XmlCancelamento == null)
                return null;

            return GravarDisco(serverPath, notaFiscalPropria, notaFiscalPropria.XmlCancelamento, returnStream, @"/Proprias/Canceladas", null, ignoreIfFileExists);
        }

        /// <summary>
        /// The file is named by Chave, or by "{empresa}-{modelo}-{serie}-{numero}" when Chave is
        /// null. For example, empresa 3, modelo 65, serie 1 and numero 120 give "3-65-1-120.xml".
        /// InutilizarNota clears Chave on success, so later writes take the composite name.
        /// </summary>
        public static GravarDiscoXMLResult GravarDiscoXMLInutilizada(String serverPath, NotaFiscalPropriaVO notaFiscalPropria, Boolean returnStream, Boolean ignoreIfFileExists)
        {
            if (notaFiscalPropria.XmlInutilizacao == null)
                return null;

            return GravarDisco(serverPath, notaFiscalPropria, notaFiscalPropria.XmlInutilizacao, returnStream, @"/Proprias/Inutilizadas", notaFiscalPropria.Chave ?? String.Format("{0:0}-{1:0}-{2:0}-{3:0}", notaFiscalPropria.Empresa.Id, notaFiscalPropria.Modelo.Id, notaFiscalPropria.Serie, notaFiscalPropria.Numero), ignoreIfFileExists);
        }

        /// <summary>
        /// Requires an authorization protocol. Sends a cancellation event with the protocol, key,
        /// company CNPJ and certificate, and updates and saves the nota only on an accepted status.
        /// Any other status throws before anything is saved, and the caller's entity manager
        /// carries the transaction.
        /// </summary>
        public static String CancelarNota(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, UsuarioVO usuario, String serverPath)
        {
            if (StringUtils.IsEmpty(notaFiscalPropria.NumeroProtocolo))
            {
                throw new Exception("Não é possível cancelar uma nota fiscal não protocolada.");
            }

            EmpresaVW empresa = new EmpresaVW();
            // Loads only the CNPJ and the municipality and UF codes, which are the fields the
            // SEFAZ call and the service factory need.
            empresa = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(notaFiscalPropria.Empresa.Id), em, ExpressionList.New<EmpresaVW>(() => empresa.PessoaJuridica.Pessoa.CpfCnpj, () => empresa.Endereco.Municipio.Sigla, () => empresa.Endereco.Municipio.UF.Sigla));

			String certificadoDigitalSerialNumber = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(em, empresa);
			// The certificate is found by the serial configured for the company; a null result
			// throws with that serial in the message.
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificadoDigital = SignUtils.FindCertificateBySerialNumber(certificadoDigitalSerialNumber);
			if (certificadoDigital == null) throw new Exception("Certificado '" + certificadoDigitalSerialNumber + "' inválido.");

			Int32 pacoteLiberacao = PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(em, empresa);
            Int32 ambiente = PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(em, empresa);
            String uf = empresa.Endereco.Municipio.UF.Sigla;
            Boolean gerarArquivoLogServico = PreferenciaEmpresaEFDBusiness.IsGerarArquivoLogServicoNFe(em, empresa);
            // The service is chosen from the configured release package, the environment and the
            // company's UF, with optional service logging.
            ISefazServico sefazServico = SefazServicoFactory.CreateService(pacoteLiberacao, ambiente, uf, serverPath, gerarArquivoLogServico);

			String cnpj = empresa.PessoaJuridica.Pessoa.CpfCnpj;
			NFeRecepcaoEventoCancelamentoResult cancelarNFeResult = NFeRecepcaoEventoCancelamentoHelper.CancelarNFe(sefazServico, notaFiscalPropria.NumeroProtocolo, notaFiscalPropria.Chave, cnpj, certificadoDigital, null);

            // Only status 101 or 151 is treated as success.
            if (CollectionUtils.In(cancelarNFeResult.cStat, 101, 151))
            {
                notaFiscalPropria.Estado = NotaFiscalPropriaEstado.Cancelada;
                notaFiscalPropria.NumeroProtocoloCancelamento = cancelarNFeResult.nProt;
                // The null-conditional leaves XmlCancelamento null when no event XML came back.
                // GravarDiscoXMLCancelada then returns null for this nota.
                notaFiscalPropria.XmlCancelamento = cancelarNFeResult.ProcEventoNFeCancelamentoXml?.OuterXml;
                notaFiscalPropria.Motivo += cancelarNFeResult.Mensagem;

                // For a return operation, both the supplier-side and own-side reversals run inside
                // the same entity manager before the save.
                if (notaFiscalPropria.Cfop.IsDevolucao)
                {
                    NotaFiscalFornecedorBusiness.CancelarOperacaoDevolucao(em, notaFiscalPropria, usuario);
                    CancelarOperacaoDevolucao(em, notaFiscalPropria, usuario);
                }
            }
            else
            {
                throw new Exception(cancelarNFeResult.Mensagem);
            }

            // Only these four fields are written; other pending changes on the nota are not
            // persisted here.
            em.Save(notaFiscalPropria,
                ExpressionList.New<NotaFiscalPropriaVO>(
                    () => notaFiscalPropria.Estado,
                    () => notaFiscalPropria.Motivo,
                    () => notaFiscalPropria.NumeroProtocoloCancelamento,
                    () => notaFiscalPropria.XmlCancelamento
                ));

            return cancelarNFeResult.Mensagem;
        }

		/// <summary>
		/// Refuses when any protocol is already recorded, checking void, then cancellation, then
		/// authorization. Then it requests a void of the series and number and syncs the local
		/// record to whichever state SEFAZ reports; an unrecognized status throws without saving.
		/// </summary>
		public static String InutilizarNota(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, UsuarioVO usuario, String serverPath)
		{
			if (!StringUtils.IsEmpty(notaFiscalPropria.NumeroProtocoloInutilizacao))
			{
				throw new Exception("Não é possível inutilizar uma nota fiscal inutilizada.");
			}

			if (!StringUtils.IsEmpty(notaFiscalPropria.NumeroProtocoloCancelamento))
			{
				throw new Exception("Não é possível inutilizar uma nota fiscal cancelada.");
			}

			if (!StringUtils.IsEmpty(notaFiscalPropria.NumeroProtocolo))
			{
				throw new Exception("Não é possível inutilizar uma nota fiscal autorizada.");
			}

			EmpresaVW empresa = new EmpresaVW();
			// Same company lookup as CancelarNota, loading only the CNPJ and the municipality and
			// UF codes.
			empresa = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(notaFiscalPropria.Empresa.Id), em, ExpressionList.New<EmpresaVW>(() => empresa.PessoaJuridica.Pessoa.CpfCnpj, () => empresa.Endereco.Municipio.Sigla, () => empresa.Endereco.Municipio.UF.Sigla));

			String certificadoDigitalSerialNumber = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(em, empresa);
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificadoDigital = SignUtils.FindCertificateBySerialNumber(certificadoDigitalSerialNumber);
			if (certificadoDigital == null) throw new Exception("Certificado '" + certificadoDigitalSerialNumber + "' inválido.");

			Int32 pacoteLiberacao = PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(em, empresa);
			Int32 ambiente = PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(em, empresa);
            String uf = empresa.Endereco.Municipio.UF.Sigla;
            Boolean gerarArquivoLogServico = PreferenciaEmpresaEFDBusiness.IsGerarArquivoLogServicoNFe(em, empresa);
            ISefazServico sefazServico = SefazServicoFactory.CreateService(pacoteLiberacao, ambiente, uf, serverPath, gerarArquivoLogServico);

			// Unlike CancelarNota, a missing PessoaJuridica or Pessoa yields a null CNPJ here
			// instead of an exception.
			String cnpj = empresa.PessoaJuridica?.Pessoa?.CpfCnpj;
			String serie = notaFiscalPropria.Serie;
			// Convert.ToInt32 throws when Numero is not numeric or is out of Int32 range.
			int numeroNota = Convert.ToInt32(notaFiscalPropria.Numero);
			String xJust = "Inutilizacao de nota fiscal".ToUpper();
			String modeloNota = notaFiscalPropria.Modelo.Id;
			// The callback offers the access key only when its year-month part equals DataEmissao
			// formatted as yyMM; a missing or mismatched key yields null.
			NFeInutilizacaoResult inutilizarNFeResult = NFeInutilizacaoHelper.InutilizarNFe(sefazServico, serie, numeroNota, cnpj, xJust, certificadoDigital, modeloNota, () =>
			{
				if (StringUtils.IsEmpty(notaFiscalPropria.Chave))
					return null;

				String anoMesFromChave = Veltatec.NFe.Util.Utils.NFeUtils.GetAnoMesFromChave(notaFiscalPropria.Chave);
				String anoMesFromDataEmissao = FormaterUtils.FormatDate(notaFiscalPropria.DataEmissao, "yyMM");

				if (anoMesFromChave == anoMesFromDataEmissao)
					return notaFiscalPropria.Chave;

				return null;
			});

			// On a successful void, the protocol, XML and message are recorded and Chave is
			// cleared, so later disk writes use the composite file name.
			if (NFeStatusHelper.IsInutilizada(inutilizarNFeResult.cStat))
			{
				notaFiscalPropria.Estado = NotaFiscalPropriaEstado.Inutilizada;
				notaFiscalPropria.NumeroProtocoloInutilizacao = inutilizarNFeResult.nProtInutNFe;
				notaFiscalPropria.XmlInutilizacao = inutilizarNFeResult.ProcInutNFe?.OuterXml;
				notaFiscalPropria.Motivo += inutilizarNFeResult.Mensagem;

                notaFiscalPropria.Chave = null;

                // For a return operation, the same two reversals as in CancelarNota run before the
                // save.
                if (notaFiscalPropria.Cfop.IsDevolucao)
                {
                    NotaFiscalFornecedorBusiness.CancelarOperacaoDevolucao(em, notaFiscalPropria, usuario);
                    CancelarOperacaoDevolucao(em, notaFiscalPropria, usuario);
                }

                em.Save(notaFiscalPropria,
					ExpressionList.New<NotaFiscalPropriaVO>(
						() => notaFiscalPropria.Estado,
						() => notaFiscalPropria.NumeroProtocoloInutilizacao,
						() => notaFiscalPropria.XmlInutilizacao,
						() => notaFiscalPropria.Motivo,
                        () => notaFiscalPropria.Chave
				));
			}
			else if (NFeStatusHelper.IsAutorizada(inutilizarNFeResult.cStat))
			{
				// SEFAZ reports the nota as already authorized, so only the state, protocol and
				// message are synced. No XmlProcesso is stored here.
				notaFiscalPropria.Estado = NotaFiscalPropriaEstado.Autorizada;
				notaFiscalPropria.NumeroProtocolo = inutilizarNFeResult.nProt;
				notaFiscalPropria.Motivo += inutilizarNFeResult.Mensagem;

				em.Save(notaFiscalPropria,
					ExpressionList.New<NotaFiscalPropriaVO>(
						() => notaFiscalPropria.Estado,						
						() => notaFiscalPropria.Motivo,
                        () => notaFiscalPropria.NumeroProtocolo
				));
			}
			else if (NFeStatusHelper.IsCancelada(inutilizarNFeResult.cStat))
			{
				// SEFAZ reports an existing cancellation, whose event protocol is recorded.
				// XmlCancelamento is not set here, so GravarDiscoXMLCancelada returns null for
				// this nota.
				notaFiscalPropria.Estado = NotaFiscalPropriaEstado.Cancelada;
				notaFiscalPropria.NumeroProtocoloCancelamento = inutilizarNFeResult.nProtEventoNFeCancelamento;
				notaFiscalPropria.Motivo += inutilizarNFeResult.Mensagem;

				em.Save(notaFiscalPropria,
					ExpressionList.New<NotaFiscalPropriaVO>(
						() => notaFiscalPropria.Estado,
						() => notaFiscalPropria.Motivo,
						() => notaFiscalPropria.NumeroProtocoloCancelamento
				));
			}
			else if (NFeStatusHelper.IsDenegada(inutilizarNFeResult.cStat))
			{
				// Like the authorized branch, this records the returned protocol in
				// NumeroProtocolo, but with the Denegada state.
				notaFiscalPropria.Estado = NotaFiscalPropriaEstado.Denegada;
				notaFiscalPropria.NumeroProtocolo = inutilizarNFeResult.nProt;
				notaFiscalPropria.Motivo += inutilizarNFeResult.Mensagem;

				em.Save(notaFiscalPropria,
					ExpressionList.New<NotaFiscalPropriaVO>(
						() => notaFiscalPropria.Estado,
						() => notaFiscalPropria.Motivo,
                        () => notaFiscalPropria.NumeroProtocolo
				));
			}
			else
			{
				// Any other status throws with SEFAZ's message, leaving the nota and Motivo
				// unchanged.
				throw new Exception(inutilizarNFeResult.Mensagem);
			}

			return inutilizarNFeResult.Mensagem;
		}
	}
}
