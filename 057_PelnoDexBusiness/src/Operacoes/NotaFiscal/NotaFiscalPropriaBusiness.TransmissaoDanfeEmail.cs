/*
 * Generates NFe access keys, transmits own-issued invoices of models 55 and 65 for authorization,
 * saves the authority's answer, recalculates stock for authorized notes, builds DANFE reports and
 * e-mails the authorized XML with an optional PDF. The main path is GerarAssinarEnviarEnviarEmail,
 * which calls GerarAssinarEnviar. That method opens a transaction and hands off to the
 * entity-manager overload, which validates the note, loads the company and certificate, transmits,
 * retries once for some status codes, then saves columns chosen by the resulting state. The note
 * object is changed in place throughout (Chave, Estado, Motivo and others), so callers see every
 * change. Some of these changes are never written to the database.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe;
using Veltatec.NFe.Client;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Url;
using Veltatec.NFe.Util.Utils;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Sistema;
using PelnoDex.Business.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.NotaFiscal;
using FastReport;
using Urls = Veltatec.NFe.Url.Urls;
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Client.Helpers;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        public static string GerarChaveAcessoNFe(NotaFiscalPropriaVO notaFiscalPropria, int? tipoEmissao = null)
        {
            // When no emission type is passed, it is read from the company preferences through the
            // overload that takes no entity manager.
            tipoEmissao = tipoEmissao ?? ((int)PreferenciaEmpresaEFDBusiness.GetTipoEmissaoNFe(notaFiscalPropria.Empresa));

            // EmitenteUF must be the name of a member of the library's Estado enum. That member's
            // numeric value becomes the state part of the key.
            var estado = (int)EnumUtils.GetEnumByName<Veltatec.NFe.Model.Enums.Estado>(notaFiscalPropria.EmitenteUF);

            // chave nfe
            var chave = Veltatec.NFe.Util.Utils.NFeUtils.GerarChaveAcessoNFe(estado, notaFiscalPropria.DataEmissao, notaFiscalPropria.EmitenteCpfCnpj,
                notaFiscalPropria.Modelo.Id.FormatInteger(), notaFiscalPropria.Serie, notaFiscalPropria.Numero.FormatInteger(), 
                ((int)tipoEmissao).FormatInteger(), "01522850");
            
            // The key is only written to the object here. Persisting it is left to the caller.
            notaFiscalPropria.Chave = chave;

            return chave;
        }

        /// <summary>
        /// Gerar, Assinar e Enviar e Enviar Email.
        /// </summary>
        /// <param name="usuario"></param>
        /// <param name="serverPath"></param>
        /// <param name="notaFiscalPropria"></param>
        public static void GerarAssinarEnviarEnviarEmail(UsuarioVO usuario, string serverPath, NotaFiscalPropriaVO notaFiscalPropria)
        {
            // Transmission commits in its own transaction before any e-mail is attempted, so an
            // e-mail error cannot undo a saved authorization.
            GerarAssinarEnviar(serverPath, notaFiscalPropria);

            // Rejected, denied or unsent notes end here silently, without any e-mail.
            if (notaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada)
            {
                var emailServicoAutomaticoNFe = new EmailServicoAutomaticoVO();

                // The expression list names the column to load, not a filter. The first record
                // returned decides the outcome, and if there are none the null check below skips
                // e-mailing.
                emailServicoAutomaticoNFe = EntityUtils.GetAll(emailServicoAutomaticoNFe, ExpressionList.New(() => emailServicoAutomaticoNFe.IsAtivo)).FirstOrDefault();
                
                if (emailServicoAutomaticoNFe?.IsAtivo == true)
                {
                    EnviarNFeEmail(usuario, serverPath, notaFiscalPropria);

                    // The accountant copy is sent only after the recipient e-mail and only when
                    // the company preference enables it.
                    if (PreferenciaEmpresaEFDBusiness.IsEnviarEmailContador(notaFiscalPropria.Empresa))
                    {
                        EnviarNFeEmailContador(usuario, serverPath, notaFiscalPropria);
                    }
                }
            }
        }

        /// <summary>
        /// Gerar, Assinar e Enviar
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="notaFiscalPropria"></param>
        public static void GerarAssinarEnviar(string serverPath, NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager())
            {
                try
                {
                    // This overload owns its entity manager and transaction. Any exception rolls
                    // everything back and is rethrown unchanged.
                    em.BeginTransaction();

                    GerarAssinarEnviar(em, serverPath, notaFiscalPropria); // Responsável pelo envio da NFe.

                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Gerar, Assinar e Enviar
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="notaFiscalPropria"></param>
        public static void GerarAssinarEnviar(IEntityManager em, string serverPath, NotaFiscalPropriaVO notaFiscalPropria)
        {
            // The model id is compared as a string, so it must be exactly "55" or "65".
            if (!CollectionUtils.In(notaFiscalPropria.Modelo.Id, "55", "65"))
                throw new Exception("Nota Fiscal de modelo inválido. Modelo " + notaFiscalPropria.Modelo.Id + ".");

            // Only these three states are refused. Every other state, including Autorizada and
            // Rejeitada, goes on to transmission.
            switch (notaFiscalPropria.Estado)
            {
                case NotaFiscalPropriaEstado.Incompleta: 
                    throw new Exception("Nota Fiscal incompleta.");

                case NotaFiscalPropriaEstado.Inutilizada:
                    throw new Exception("Nota Fiscal inutilizada.");

                case NotaFiscalPropriaEstado.Cancelada:
                    throw new Exception("Nota Fiscal cancelada.");
                default:
                    break;
            }

            // This instance exists so the lambdas can name the columns to load. It is replaced by
            // the loaded company, with only CPF/CNPJ, municipality id and UF requested.
            var empresa = new EmpresaVW();

            // empresa
            empresa = EmpresaBusiness.GetEmpresa(
                ConvertibleUtils.ToDouble(notaFiscalPropria.Empresa.Id),
                em,
                ExpressionList.New(
                    () => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                    () => empresa.Endereco.Municipio.Id,
                    () => empresa.Endereco.Municipio.UF
                ));

            // certificado digital
            var certificadoSerial = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(em, empresa);
            // The search is called with validOnly set to false. A null result, meaning the serial
            // was not found, raises the exception below.
            var certificado = SignUtils.FindCertificateBySerialNumber(certificadoSerial, validOnly: false);

            if (certificado == null)
                throw new Exception("Certificado '" + certificadoSerial + "' inválido.");

            // certificado nfe
            var service = CreateNFeService(em, empresa, serverPath);

            // The local function captures this variable, so the reassignment in the duplicity
            // branch changes the emission type used on the retry.
            var tipoEmissao = (int)PreferenciaEmpresaEFDBusiness.GetTipoEmissaoNFe(em, empresa);

            // Gera e assina o XML com o tipo de emissão corrente e o envia para autorização.
            NFeAutorizacaoResult Transmitir()
            {
                // Each call regenerates and re-signs the XML from the note's current fields. A
                // retry therefore uses any key or emission type changed in between.
                GerarNFe(em, service, notaFiscalPropria, tipoEmissao);

                var args = new EnviarNFeArgs
                {
                    Modelo = notaFiscalPropria.Modelo.Id,
                    Serie = Convert.ToString(notaFiscalPropria.Serie),
                    Numero = Convert.ToString(notaFiscalPropria.Numero),
                    Chave = notaFiscalPropria.Chave,
                    Emissao = notaFiscalPropria.DataEmissao,
                    XmlNFe = notaFiscalPropria.Xml,
                    NumeroRecibo = notaFiscalPropria.NumeroRecibo
                };

                // The async call is awaited synchronously. GetAwaiter().GetResult() rethrows the
                // original exception rather than an AggregateException.
                return service.AutorizarNFeAsync(args, certificado).GetAwaiter().GetResult();
            }

            // resultado
            NFeAutorizacaoResult result = Transmitir();

            // SE retorno sefaz for:
            // 539 com chave de acesso - Duplicidade NFe
            // 562
            // 613
            if ((result.cStat == 539 && !string.IsNullOrEmpty(result.chNFe)) || CollectionUtils.In(result.cStat, 562, 613))
            {
                #region Duplicidade NFe - Altera
                
                // Only the fields actually changed are collected here. If cStat is 562 or 613 and
                // no chNFe is returned, nothing is saved and the note is simply sent again.
                var columns = ExpressionList.NewList();

                if (!string.IsNullOrEmpty(result.chNFe))
                {
                    notaFiscalPropria.Chave = result.chNFe;

                    columns.Add(() => notaFiscalPropria.Chave);

                    // recuperar tipo de emissão e reenviar, pois está em DPEC
                    tipoEmissao = (int)NFeUtils.GetTipoEmissaoFromChave(notaFiscalPropria.Chave).Value;
                }

                if (result.cStat == 539) // Duplicidade Nfe
                {
                    notaFiscalPropria.IsDuplicidadeNFe = true;

                    columns.Add(() => notaFiscalPropria.IsDuplicidadeNFe);
                }

                if (columns.Count > 0)
                    em.Save(notaFiscalPropria, columns);

                result = Transmitir();

                #endregion Duplicidade NFe - Altera
            }
            else if (result.cStat == 561)
            {
                // Unlike the branch above, nothing is retransmitted here. The flag and the cleared
                // key are saved, and the first result still decides the state below.
                notaFiscalPropria.IsDuplicidadeNFe = true;
                notaFiscalPropria.Chave = null;

                em.Save(notaFiscalPropria, ExpressionList.New(() => notaFiscalPropria.Chave, () => notaFiscalPropria.IsDuplicidadeNFe));
            }

            // All result fields are copied onto the note in memory, but the state switch decides
            // which of them reach the database.
            var estado = GetEstado(result.Estado);

            // atualiza
            notaFiscalPropria.Estado = estado;
            notaFiscalPropria.NumeroRecibo = result.nRec;
            notaFiscalPropria.NumeroProtocolo = result.nProt;
            notaFiscalPropria.XmlProcesso = result.NFeProcXml?.OuterXml;
            notaFiscalPropria.Motivo = result.Mensagem;
            notaFiscalPropria.DataAutorizacao = result.dhRecbto;

            #region Ok ?

            switch (estado)
            {
                case NotaFiscalPropriaEstado.Autorizada:

                    // An authorized note clears the duplicity flag, and the clearing is saved
                    // together with the authorization data.
                    notaFiscalPropria.IsDuplicidadeNFe = false;

                    // salva NF
                    em.Save(notaFiscalPropria, () => notaFiscalPropria.NumeroRecibo, () => notaFiscalPropria.NumeroProtocolo, () => notaFiscalPropria.XmlProcesso, () => notaFiscalPropria.Estado, () => notaFiscalPropria.Motivo, () => notaFiscalPropria.DataAutorizacao, () => notaFiscalPropria.IsDuplicidadeNFe);

                    // Calcula Estoque

                    var notaFiscalPropriaItemVO = new NotaFiscalPropriaItemVO();

                    // Items are found by the note's company, model, series and number rather than
                    // by its id. Only the packaging id is loaded, because the stock step needs
                    // nothing else.
                    var notaFiscalPropriaItemList = em.GetAllList(notaFiscalPropriaItemVO, ExpressionList.New(() => notaFiscalPropriaItemVO.ProdutoEmbalagem.Id),
                        DetachedCriteria.New(() => notaFiscalPropriaItemVO.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                            () => notaFiscalPropriaItemVO.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                            () => notaFiscalPropriaItemVO.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                            () => notaFiscalPropriaItemVO.NotaFiscalPropria.Numero == notaFiscalPropria.Numero));

                    // Stock is recalculated inside the same transaction, so a later failure rolls
                    // it back along with the authorization.
                    CalcularEstoqueNotaPropria(em, notaFiscalPropria, notaFiscalPropriaItemList);

                    break;
                // Rejected and unsent notes keep their protocol, XML and authorization date
                // unsaved; only receipt, state and reason are persisted.
                case NotaFiscalPropriaEstado.Rejeitada: // ERRO
                case NotaFiscalPropriaEstado.ErroNaoCatalogado:

                    // salva NF
                    em.Save(notaFiscalPropria, () => notaFiscalPropria.NumeroRecibo, () => notaFiscalPropria.Estado, () => notaFiscalPropria.Motivo);
                    break;

                // A denied note saves its protocol and process XML but not the authorization date,
                // and its duplicity flag is cleared.
                case NotaFiscalPropriaEstado.Denegada:

                    notaFiscalPropria.IsDuplicidadeNFe = false;

                    // salva NF
                    em.Save(notaFiscalPropria, () => notaFiscalPropria.NumeroRecibo, () => notaFiscalPropria.NumeroProtocolo, () => notaFiscalPropria.XmlProcesso, () => notaFiscalPropria.Estado, () => notaFiscalPropria.Motivo, () => notaFiscalPropria.IsDuplicidadeNFe);
                    break;
                // For any other state nothing is saved, although the in-memory note already holds
                // the new values.
                default:
                    break;
            }

            // This test reads the in-memory protocol from the result, not the saved columns. It
            // therefore applies to every non-denied state that came back with a protocol.
            if (notaFiscalPropria.NumeroProtocolo != null && notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Denegada)
                GravarDiscoXML(serverPath, notaFiscalPropria, returnStream: false, ignoreIfFileExists: false);

            #endregion Ok ?
        }

        /// <summary>
        /// Calcula estoque das Notas Fiscais
        /// </summary>
        /// <param name="notaFiscalPropria"></param>
        /// <param name="notaFiscalPropriaList"></param>
        public static void CalcularEstoqueNotaPropria(NotaFiscalPropriaVO notaFiscalPropria, IEnumerable<NotaFiscalPropriaItemVO> notaFiscalPropriaList)
        {
            // This overload runs the calculation inside a transaction opened by the DoTransaction
            // extension.
            typeof(PelnoDexEntity).DoTransaction(em => CalcularEstoqueNotaPropria(em, notaFiscalPropria, notaFiscalPropriaList));
        }

        /// <summary>
        /// Calcula estoque das Notas Fiscais
        /// </summary>
        /// <param name="em"></param>
        /// <param name="notaFiscalPropria"></param>
        /// <param name="notaFiscalPropriaList"></param>
        public static void CalcularEstoqueNotaPropria(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, IEnumerable<NotaFiscalPropriaItemVO> notaFiscalPropriaList)
        {
            // All four own-note operation types are always passed: output and input, each with its
            // manual variant. The note's own direction makes no difference.
            var tipoOperacaoEstoqueEnumList = new List<TipoOperacaoEstoqueEnum> { TipoOperacaoEstoqueEnum.SaidaPropriaNFe };

            tipoOperacaoEstoqueEnumList.Add(TipoOperacaoEstoqueEnum.EntradaPropriaNFe);
            tipoOperacaoEstoqueEnumList.Add(TipoOperacaoEstoqueEnum.SaidaPropriaNFeManual);
            tipoOperacaoEstoqueEnumList.Add(TipoOperacaoEstoqueEnum.EntradaPropriaNFeManual);

            EstoqueBusiness.ExecuteProcedureCalcularEstoque(
                 em,
                 notaFiscalPropria.Empresa,
                 notaFiscalPropria.Operacao.Id,
                 notaFiscalPropriaList.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                 tipoOperacaoEstoqueEnumList,
                 notaFiscalPropria.Cfop,
                 notaFiscalPropria.DataEmissao
            );
        }

        #region Relatório

        /// <summary>
        /// Retornar o relatório da NFe.
        /// </summary>
        /// <returns></returns>
        public static RelatorioVO GetRelatorioDANFE()
        {
            // The DANFE report record is looked up by a fixed id in the repository's report map.
            var relatorio = Repository.RelatoriosById[63];

            return relatorio;
        }

        /// <summary>
        /// Retornar o relatório da NFSe.
        /// </summary>
        /// <returns></returns>
        public static RelatorioVO GetRelatorioNFSe()
        {
            // The NFSe report is looked up by its own fixed id in the same map.
            var relatorio = Repository.RelatoriosById[240];

            return relatorio;
        }

        /// <summary>
        /// Retorna o <see cref="Report"/> a ser impresso.
        /// </summary>
        /// <returns>O relatório já configurado.</returns>
        public static Report LoadDANFE(string serverPath, NotaFiscalPropriaVO notaFiscalPropria)
        {
            var relatorio = GetRelatorioDANFE();

            // Report files are loaded from the "Rpt" folder under serverPath.
            var report = ReportBusinessUtils.LoadReport(serverPath + "/Rpt", relatorio);

            // load parameters
            report.SetParameterValue("cEmpresa", notaFiscalPropria.Empresa.Id);
            // The note is identified by company, model, series and number, the same four keys used
            // for the item lookup during authorization.
            report.SetParameterValue("cNotaFiscalModelo", notaFiscalPropria.Modelo.Id);
            report.SetParameterValue("Serie", notaFiscalPropria.Serie);
            report.SetParameterValue("Numero", notaFiscalPropria.Numero);

            return report;
        }

        /// <summary>
        /// Retornar o relatório da NFCe.
        /// </summary>
        /// <returns></returns>
        public static RelatorioVO GetRelatorioDanfeNFCe()
        {
            var relatorio = Repository.RelatoriosById[66];

            return relatorio;
        }

        /// <summary>
        /// Retorna o <see cref="Report"/> a ser impresso.
        /// </summary>
        /// <returns>O relatório já configurado.</returns>
        public static Report LoadDanfeNFCe(string serverPath, NotaFiscalPropriaVO notaFiscalPropria, string token, string csc)
        {
            // The NFCe report needs the note's stored XML, which is turned into the library's NFe
            // model to build both URLs.
            var xMl = XmlUtils.LoadXml(notaFiscalPropria.Xml);
            var relatorio = GetRelatorioDanfeNFCe();

            var report = ReportBusinessUtils.LoadReport(serverPath + "/Rpt", relatorio);

            // load parameters
            report.SetParameterValue("QrCode", Urls.EnderecadorDanfeNfce.GetUrlQrCode(SerializerUtils.XmlDeserialize<Veltatec.NFe.Model.NFe>(xMl.OuterXml), token, csc));
            // The QR code URL is built from the NFe together with the token and CSC. The
            // consultation URL is built from the NFe alone.
            report.SetParameterValue("QrCodeUrlSearch", Urls.EnderecadorDanfeNfce.GetUrlConsulta(SerializerUtils.XmlDeserialize<Veltatec.NFe.Model.NFe>(xMl.OuterXml)));
            // This report always prints the consumer copy label.
            report.SetParameterValue("ViaDestino", "Via Consumidor");

            report.SetParameterValue("cEmpresa", notaFiscalPropria.Empresa.Id);
            report.SetParameterValue("cNotaFiscalModelo", notaFiscalPropria.Modelo.Id);
            report.SetParameterValue("Serie", notaFiscalPropria.Serie);
            report.SetParameterValue("Numero", notaFiscalPropria.Numero);

            return report;
        }
        #endregion Relatório

        #region Email

        /// <summary>
        /// Enviar NFe Email
        /// </summary>
        /// <param name="usuario"></param>
        /// <param name="serverPath"></param>
        /// <param name="notaFiscalPropria"></param>
        public static void EnviarNFeEmail(UsuarioVO usuario, string serverPath, NotaFiscalPropriaVO notaFiscalPropria, bool isSendPdf = true)
        {
            // This wrapper commits the work but discards the EmailResult returned by the inner
            // overload.
            using (var em = EntityManagerHelper.CreateEntityManager())
            {
                try
                {
                    em.BeginTransaction();

                    EnviarNFeEmail(em, usuario, serverPath, notaFiscalPropria, isSendPdf);

                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Enviar NFe Email
        /// </summary>
        /// <param name="em"></param>
        /// <param name="usuario"></param>
        /// <param name="serverPath"></param>
        /// <param name="notaFiscalPropria"></param>
        public static EmailResult EnviarNFeEmail(IEntityManager em, UsuarioVO usuario, string serverPath, NotaFiscalPropriaVO notaFiscalPropria, bool isSendPdf = true)
        {
            // A note without a recipient person returns null. No e-mail is sent and nothing is
            // added to Motivo.
            if (notaFiscalPropria.DestinatarioPessoa == null)
                return null;

            var destinatarioPessoa = new PessoaVW();

            // Only the recipient's e-mail column is loaded.
            destinatarioPessoa = PessoaBusiness.GetPessoaVW(em, notaFiscalPropria.DestinatarioPessoa, ExpressionList.New(() => destinatarioPessoa.Email));

            // Model 65 takes the NFCe path, which gets the token and CSC from company preferences
            // plus the note's explicit recipient e-mail. Any other model takes the DANFE path.
            if (notaFiscalPropria.Modelo.Id == "65") // NFCe
            {
                var token = PreferenciaEmpresaEFDBusiness.GetToken(em, notaFiscalPropria.Empresa);
                var csc = PreferenciaEmpresaEFDBusiness.GetCSC(em, notaFiscalPropria.Empresa);

                return EnviarDANFCeEmail(em, usuario, serverPath, token, csc, destinatarioPessoa, notaFiscalPropria, notaFiscalPropria.DestinatarioEmail, isSendPdf);
            }
            else
                return EnviarDANFeEmail(em, usuario, serverPath, notaFiscalPropria, destinatarioPessoa, isSendPdf);
        }

        private static EmailResult EnviarDANFeEmail(IEntityManager em, UsuarioVO usuario, string serverPath, NotaFiscalPropriaVO notaFiscalPropria, PessoaVW pessoa, bool isSendPdf = true)
        {
            // Null is returned here as well, so callers must handle null as well as a result
            // marked as failed.
            if (pessoa == null)
                return null;
            
            var isEnviado = false;

            var message = "";

            string motivo;
            
            // E-mail requires a protocol number. Without one, only a timestamped line is added to
            // Motivo and the result has Success false and an empty message.
            if (!StringUtils.IsEmpty(notaFiscalPropria.NumeroProtocolo))
            {
                try
                {
                    // pega do disco
                    var xml = GravarDiscoXML(serverPath, notaFiscalPropria, returnStream: true, ignoreIfFileExists: true);

                    // Assunto
                    // Corpo
                    var mailMessage = EmailUtils.CreateEmailDestinatario(em, notaFiscalPropria.Empresa,
                        pessoa, "NFe: " + notaFiscalPropria.Chave,
                        notaFiscalPropria.DefaultText +                        
                        "<br /><br />" + notaFiscalPropria.EmitenteNomeRazao +
                        "<br />" + notaFiscalPropria.EmitenteApelidoFantasia +
                        "<br />" + notaFiscalPropria.EmitenteCpfCnpj);

                    // First() throws when the message has no recipients. The catch below turns
                    // that into a Motivo line instead of an exception for the caller.
                    var destinatarioEmail = mailMessage.To.First().Address;

                    var report = LoadDANFE(serverPath, notaFiscalPropria);

                    // The XML is always attached. The PDF rendered from the DANFE report is
                    // attached only when isSendPdf is true.
                    if (isSendPdf)
                    {
                        // Pdf
                        EmailUtils.AddAttachment(mailMessage, notaFiscalPropria.Chave + ".pdf", ReportBusinessUtils.ReportToPDFStream(report), "application/pdf");
                    }

                    // Xml
                    EmailUtils.AddAttachment(mailMessage, notaFiscalPropria.Chave + ".xml", xml.Stream, "text/xml");

                    // SendMail
                    var email = EmailUtils.SendMail(em, notaFiscalPropria.Empresa, mailMessage, usuario, serverPath);

                    // A failed send is turned into an exception so that it is recorded through the
                    // same catch path as other errors.
                    if (!email.IsEnviado)
                        throw new Exception(email.Erro);

                    // Motivo acts as a running log, with one line per attempt, for example "<now>
                    // - Email enviado. <recipient>\n". This method changes Motivo only in memory
                    // and never saves the note.
                    motivo = String.Format("{0} - Email enviado. {1}\n", DateTime.Now, destinatarioEmail);
                    message = String.Format("Email enviado com sucesso para {0}", destinatarioEmail);
                    notaFiscalPropria.Motivo = notaFiscalPropria.Motivo + motivo;
                    isEnviado = true;
                }
                catch (Exception ex)
                {
                    // The exception message is written into both the Motivo log line and the
                    // message returned to the caller.
                    motivo = String.Format("{0} - {1} - Erro ao enviar o email.\n", DateTime.Now, ex.Message);
                    message = String.Format("Erro ao enviar o email: {0}", ex.Message);
                    notaFiscalPropria.Motivo = notaFiscalPropria.Motivo + motivo;
                }
            }
            else
            {
                motivo = String.Format("{0} - Impossível enviar email, nota fiscal não protocolada.\n", DateTime.Now);
                notaFiscalPropria.Motivo = notaFiscalPropria.Motivo + motivo;
            }

            // Success is true only when the mail layer reported the message as sent. Every other
            // path returns false.
            return new EmailResult()
            {
                Success = isEnviado,
                Message = message,
            };
        }
        #endregion Email
    }
}
