/*
 * Handles several tasks for a company's own invoices (nota fiscal própria). It turns a sale
 * reversal's payable billing into negated receivable billing, builds email messages for an
 * invoice's recipient or accountant, attaches the invoice XML and a PDF, and passes a single
 * invoice to the list-based GerarNotaFiscalReferenciada. Most public methods come in pairs: one
 * opens its own entity manager and delegates to the other, which takes an `em` and does the work.
 * Both email builders first load a PessoaVW with its Email and pick a subject prefix, then call
 * the private GetNotaMailMessageUc. That method returns a message only for invoices with a
 * protocol number. The attachment step checks Modelo.Id "65" to choose the NFCe branch, which also
 * needs a token and CSC; every other model takes the NFe branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

using FastReport;

using PelnoDex.Business.Utils;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Contabilista;
using PelnoDex.Domain.Entities.Cadastro.Contabilista.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Business.Preferencias.Empresa.EFD;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// Mirrors each payable billing entry of the reversal's operation as a receivable entry on
        /// the invoice's operation, then copies every installment under it. The caller's `em` is
        /// used as given and no transaction is opened here, so commit or rollback belongs to the
        /// caller.
        /// </summary>
        public static void GerarFaturaFromEstorno(
            Veltatec.Data.Framework.Manager.IEntityManager em,
            VendaEstornoVO vendaEstorno,
            NotaFiscalPropriaVO notaFiscalPropria)
        {
            // This instance is only an alias for the criteria lambdas below. The query returns
            // payable entries whose operation id and company id both match the reversal's
            // operation.
            OperacaoFaturamentoPagarVO operacaoFaturamentoPagar = new OperacaoFaturamentoPagarVO();
            OperacaoFaturamentoPagarVO[] operacaoFaturamentoPagarArray = em.GetAllArray<OperacaoFaturamentoPagarVO>(
                operacaoFaturamentoPagar,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => operacaoFaturamentoPagar),
                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => operacaoFaturamentoPagar.Operacao.Id == vendaEstorno.Operacao.Id,
                    () => operacaoFaturamentoPagar.Operacao.Empresa.Id == vendaEstorno.Operacao.Empresa.Id));
            // Starts as Vista and switches to Prazo once any entry's Tipo is not Cheque; it never
            // switches back. Example: entries of Tipo Cheque, Cheque give Vista, while Cheque plus
            // one other Tipo gives Prazo. With no entries it stays Vista.
            TipoPagamentoEnum tipoPagamento = TipoPagamentoEnum.Vista;

            foreach (OperacaoFaturamentoPagarVO operacaoFaturamentoPagarEntity in operacaoFaturamentoPagarArray)
            {
                OperacaoFaturamentoReceberVO operacaoFaturamentoReceberEntity = new OperacaoFaturamentoReceberVO();

                operacaoFaturamentoReceberEntity.Operacao = notaFiscalPropria.Operacao;
                operacaoFaturamentoReceberEntity.FormaPagamento = operacaoFaturamentoPagarEntity.FormaPagamento;
                operacaoFaturamentoReceberEntity.CentroCusto = operacaoFaturamentoPagarEntity.CentroCusto;
                operacaoFaturamentoReceberEntity.QtdParcelas = operacaoFaturamentoPagarEntity.QtdParcelas;
                // Amounts are negated for the reversal: a ValorPago of 150.00 is stored as
                // -150.00. ValorFatura is negated the same way on the next line.
                operacaoFaturamentoReceberEntity.ValorPago = operacaoFaturamentoPagarEntity.ValorPago * -1;
                operacaoFaturamentoReceberEntity.ValorFatura = operacaoFaturamentoPagarEntity.ValorFatura * -1;
                operacaoFaturamentoReceberEntity.Tipo = operacaoFaturamentoPagarEntity.Tipo;
                operacaoFaturamentoReceberEntity.TipoOperacaoFinanceira = TipoOperacaoFinanceiraEnum.NFPropriaDevolucao;
                operacaoFaturamentoReceberEntity.NumeroAutorizacao = operacaoFaturamentoPagarEntity.NumeroAutorizacao;
                operacaoFaturamentoReceberEntity.NumeroDoc = operacaoFaturamentoPagarEntity.NumeroDoc;
                operacaoFaturamentoReceberEntity.Banco = operacaoFaturamentoPagarEntity.Banco;
                operacaoFaturamentoReceberEntity.Agencia = operacaoFaturamentoPagarEntity.Agencia;
                operacaoFaturamentoReceberEntity.NumeroConta = operacaoFaturamentoPagarEntity.NumeroConta;
                operacaoFaturamentoReceberEntity.Tesouraria = operacaoFaturamentoPagarEntity.Tesouraria;
                operacaoFaturamentoReceberEntity.Registradora = operacaoFaturamentoPagarEntity.Registradora;
                operacaoFaturamentoReceberEntity.Emitente = operacaoFaturamentoPagarEntity.Emitente;
                operacaoFaturamentoReceberEntity.CpfCnpjEmitente = operacaoFaturamentoPagarEntity.CpfCnpjEmitente;
                operacaoFaturamentoReceberEntity.Fone = operacaoFaturamentoPagarEntity.Fone;
                // Marks the entry as a return that is neither generated nor confirmed, and not
                // tied to a supplier.
                operacaoFaturamentoReceberEntity.IsDevolucao = true;
                operacaoFaturamentoReceberEntity.IsFornecedor = false;
                operacaoFaturamentoReceberEntity.IsGerado = false;
                operacaoFaturamentoReceberEntity.IsConfirmado = false;
                // The receivable entry is saved before its installments, because each installment
                // below references it as OperacaoFaturamentoReceber.
                em.Save(operacaoFaturamentoReceberEntity);

                if (operacaoFaturamentoReceberEntity.Tipo != FaturamentoTipoEnum.Cheque)
                    tipoPagamento = TipoPagamentoEnum.Prazo;

                OperacaoFaturamentoPagarParcelaVO operacaoFaturamentoPagarParcelaVO = new OperacaoFaturamentoPagarParcelaVO();
                // Installments are selected by the parent payable entry's own Id, plus its
                // operation id and company id, so only this entry's installments are copied.
                OperacaoFaturamentoPagarParcelaVO[] operacaoFaturamentoPagarParcelaArray = em.GetAllArray<OperacaoFaturamentoPagarParcelaVO>(
                operacaoFaturamentoPagarParcelaVO,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => operacaoFaturamentoPagarParcelaVO),
                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => operacaoFaturamentoPagarParcelaVO.OperacaoFaturamentoPagar.Operacao.Id == operacaoFaturamentoPagarEntity.Operacao.Id,
                    () => operacaoFaturamentoPagarParcelaVO.OperacaoFaturamentoPagar.Operacao.Empresa.Id == operacaoFaturamentoPagarEntity.Operacao.Empresa.Id,
                    () => operacaoFaturamentoPagarParcelaVO.OperacaoFaturamentoPagar.Id == operacaoFaturamentoPagarEntity.Id));

                foreach (OperacaoFaturamentoPagarParcelaVO operacaoFaturamentoPagarParcelaEntity in operacaoFaturamentoPagarParcelaArray)
                {
                    // Each installment keeps its Vencimento, Valor, Tipo and NumeroCheque as read.
                    // A missing Emissao is filled with the current local time.
                    OperacaoFaturamentoReceberParcelaVO operacaoFaturamentoReceberParcelaEntity = new OperacaoFaturamentoReceberParcelaVO
                    {
                        OperacaoFaturamentoReceber = operacaoFaturamentoReceberEntity,
                        Emissao = operacaoFaturamentoPagarParcelaEntity.Emissao ?? DateTime.Now,
                        Vencimento = operacaoFaturamentoPagarParcelaEntity.Vencimento,
                        Valor = operacaoFaturamentoPagarParcelaEntity.Valor,
                        Tipo = operacaoFaturamentoPagarParcelaEntity.Tipo,
                        NumeroCheque = operacaoFaturamentoPagarParcelaEntity.NumeroCheque
                    };
                    em.Save(operacaoFaturamentoReceberParcelaEntity);
                }
            }

            notaFiscalPropria.TipoPagamento = tipoPagamento;
            // Only the TipoPagamento property is named in this save; the rest of the invoice is
            // handed to em.Save unchanged.
            em.Save(notaFiscalPropria, () => notaFiscalPropria.TipoPagamento);
        }

        /// <summary>
        /// Opens its own entity manager without a transaction and disposes it once the message is
        /// built.
        /// </summary>
        public static MailMessage GetNotaMailMessageContadorUc(
            UsuarioVO usuario,
            NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetNotaMailMessageContadorUc(em, usuario, notaFiscalPropria);
            }
        }

        public static MailMessage GetNotaMailMessageContadorUc(
            Veltatec.Data.Framework.Manager.IEntityManager em,
            UsuarioVO usuario,
            NotaFiscalPropriaVO notaFiscalPropria)
        {
            ContabilistaPessoaJuridicaVW contabilistaVW = new ContabilistaPessoaJuridicaVW();
            // Reads at most one accountant row (limit 1), loading only the person id, with no
            // filter criteria. FirstOrDefault yields null when no row exists.
            ContabilistaPessoaJuridicaVW contabilista = em.GetAllList<ContabilistaPessoaJuridicaVW>(
                contabilistaVW,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => contabilistaVW.PessoaJuridica.Pessoa.Id), 1)
                .FirstOrDefault();

            if (contabilista != null)
            {
                PessoaVW contabilistaPessoa = new PessoaVW();
                // The view is cast to ContabilistaPessoaJuridicaVO to reach its person, whose
                // Email is then loaded into a PessoaVW.
                contabilistaPessoa = PessoaBusiness.GetPessoaVW(
                    em, ((ContabilistaPessoaJuridicaVO)contabilista).PessoaJuridica.Pessoa,
                    Veltatec.Data.Framework.Criteria.ExpressionList.New(() => contabilistaPessoa.Email)
                );

                // No explicit address is passed, so the accountant's stored email is used, and the
                // subject prefix is "Nota Fiscal".
                return GetNotaMailMessageUc(em, usuario, contabilistaPessoa, notaFiscalPropria, null, "Nota Fiscal");
            }
            // Without an accountant row no message is built and the caller gets an exception.
            throw new Exception("Contabilista Inválido");
        }

        public static MailMessage GetNotaMailMessageUc(
            UsuarioVO usuario,
            NotaFiscalPropriaVO notaFiscalPropria,
            bool isSendPdf = true)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetNotaMailMessageUc(em, usuario, notaFiscalPropria, isSendPdf);
            }
        }

        /// <summary>
        /// Loads the recipient person's Email and delegates to the private builder. The isSendPdf
        /// argument is not forwarded to it.
        /// </summary>
        public static MailMessage GetNotaMailMessageUc(
            Veltatec.Data.Framework.Manager.IEntityManager em,
            UsuarioVO usuario,
            NotaFiscalPropriaVO notaFiscalPropria,
            bool isSendPdf = true)
        {
            PessoaVW destinatarioPessoa = new PessoaVW();
            destinatarioPessoa = PessoaBusiness.GetPessoaVW(
                em, notaFiscalPropria.DestinatarioPessoa,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => destinatarioPessoa.Email)
            );

            // Modelo.Id "65" gives the subject prefix "NFCe"; every other model gives "NFe".
            string modelo = (notaFiscalPropria.Modelo.Id == "65") ? "NFCe" : "NFe";
            return GetNotaMailMessageUc(em, usuario, destinatarioPessoa, notaFiscalPropria, null, modelo);
        }

        /// <summary>
        /// Shared builder behind both public email methods. An explicit email argument takes
        /// priority over the person's stored address.
        /// </summary>
        private static MailMessage GetNotaMailMessageUc(
            Veltatec.Data.Framework.Manager.IEntityManager em,
            UsuarioVO usuario,
            PessoaVW pessoa,
            NotaFiscalPropriaVO notaFiscalPropria,
            string email = null,
            string modelo = "Nota Fiscal")
        {
            // Only invoices with a protocol number get a message. Otherwise a note goes into
            // Motivo and null is returned, so callers must handle null.
            if (!notaFiscalPropria.NumeroProtocolo.IsEmpty())
            {
                bool isSendEmail = true;

                // Falls back to pessoa.Email.Email only when no address was passed, checking the
                // person and its Email for null first.
                if (email == null)
                {
                    if (pessoa != null)
                    {
                        if (pessoa.Email != null)
                        {
                            email = pessoa.Email.Email;
                        }
                    }
                }

                // With no address at all the message is still created, but it gets a null
                // recipient list and isSendEmail is false.
                if (email == null)
                {
                    isSendEmail = false;
                }

                List<string> list = null;
                if (email != null)
                {
                    list = new List<string>() { email };
                }

                // Subject example: modelo "NFe" with Chave "123" gives "NFe: 123". The body is
                // DefaultText followed by the issuer's name, trade name and CPF/CNPJ, each after
                // an HTML line break.
                return EmailUtils.CreateEmailDestinatario(
                    em,
                    notaFiscalPropria.Empresa,
                    pessoa,
                    String.Format(modelo + ": {0}", notaFiscalPropria.Chave),
                    notaFiscalPropria.DefaultText + string.Format("<br /><br />{0}", notaFiscalPropria.EmitenteNomeRazao)
                    + string.Format("<br />{0}", notaFiscalPropria.EmitenteApelidoFantasia)
                    + string.Format("<br />{0}", notaFiscalPropria.EmitenteCpfCnpj), list,
                    isSendEmail);
            }
            else
            {
                // Motivo is appended to, not replaced, so each failed attempt adds another
                // timestamped line.
                var message = string.Format("{0} - Impossível enviar email, nota fiscal não protocolada.\n", DateTime.Now);
                notaFiscalPropria.Motivo += message;
                return null;
            }
        }

        public static string GetClienteContabilistaEmails(NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                return GetClienteContabilistaEmails(em, notaFiscalPropria);
            }
        }

        public static string GetClienteContabilistaEmails(
            Veltatec.Data.Framework.Manager.IEntityManager em,
            NotaFiscalPropriaVO notaFiscalPropria)
        {
            string clientes = "";

            PessoaVW destinatarioPessoa = new PessoaVW();
            destinatarioPessoa = PessoaBusiness.GetPessoaVW(
                em, notaFiscalPropria.DestinatarioPessoa,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => destinatarioPessoa.Email)
            );

            // An address is used only when the Email object exists and its text is not empty.
            if (destinatarioPessoa.Email != null && !destinatarioPessoa.Email.Email.IsEmpty())
            {
                clientes = destinatarioPessoa.Email.Email;
            }

            ContabilistaPessoaJuridicaVW contabilistaVW = new ContabilistaPessoaJuridicaVW();
            // This is the same unfiltered single-row accountant lookup used by
            // GetNotaMailMessageContadorUc.
            ContabilistaPessoaJuridicaVW contabilista = em.GetAllList<ContabilistaPessoaJuridicaVW>(
                contabilistaVW,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => contabilistaVW.PessoaJuridica.Pessoa.Id), 1)
                .FirstOrDefault();

            // Starts as a new PessoaVW so the check below has an object to read when no accountant
            // row is found.
            PessoaVW contabilistaPessoa = new PessoaVW();
            if (contabilista != null)
            {
                contabilistaPessoa = PessoaBusiness.GetPessoaVW(
                    em, ((ContabilistaPessoaJuridicaVO)contabilista).PessoaJuridica.Pessoa,
                    Veltatec.Data.Framework.Criteria.ExpressionList.New(() => contabilistaPessoa.Email)
                );
            }

            if (contabilistaPessoa.Email != null && !contabilistaPessoa.Email.Email.IsEmpty())
            {
                // A comma is added only when a recipient address is already present, so the result
                // never starts with a separator.
                clientes = clientes.IsEmpty() ? contabilistaPessoa.Email.Email : clientes + "," + contabilistaPessoa.Email.Email;
            }

            return clientes;
        }

        /// <summary>
        /// Runs the attachment work inside a transaction. On any exception it rolls back and
        /// rethrows the original error.
        /// </summary>
        public static void SetEmailAnexoUc(
            UsuarioVO usuario,
            string serverPath,
            NotaFiscalPropriaVO notaFiscalPropria,
            MailMessage mailMessage,
            bool isSendPdf = true)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    SetEmailAnexoUc(em, usuario, serverPath, notaFiscalPropria, mailMessage, isSendPdf);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void SetEmailAnexoUc(
            Veltatec.Data.Framework.Manager.IEntityManager em,
            UsuarioVO usuario,
            string serverPath,
            NotaFiscalPropriaVO notaFiscalPropria,
            MailMessage mailMessage,
            bool isSendPdf = true)
        {
            // NFCe invoices need the company's token and CSC from the EFD preferences to build
            // their DANFE; they return early so the NFe branch is skipped.
            if (notaFiscalPropria.Modelo.Id == "65")
            {
                string token = PreferenciaEmpresaEFDBusiness.GetToken(em, notaFiscalPropria.Empresa, false);
                string csc = PreferenciaEmpresaEFDBusiness.GetCSC(em, notaFiscalPropria.Empresa, false);
                SetNFCeEmailAnexoUc(serverPath, token, csc, notaFiscalPropria, mailMessage, isSendPdf);
                return;
            }
            SetNFeEmailAnexoUc(serverPath, notaFiscalPropria, mailMessage, isSendPdf);
        }

        private static void SetNFCeEmailAnexoUc(
            string serverPath,
            string token,
            string csc,
            NotaFiscalPropriaVO notaFiscalPropria,
            MailMessage mailMessage,
            bool isSendPdf = true)
        {
            // Writes or reuses the XML file on disk and returns its content as a stream for the
            // attachment. The report is loaded even when no PDF is wanted.
            var bin = GravarDiscoXML(serverPath, notaFiscalPropria, returnStream: true, ignoreIfFileExists: true);
            Report report = LoadDanfeNFCe(serverPath, notaFiscalPropria, token, csc);
            if (isSendPdf)
            {
                // Attachments are named after the access key, giving "<Chave>.pdf" and
                // "<Chave>.xml". The XML is always attached, while the PDF depends on isSendPdf.
                EmailUtils.AddAttachment(mailMessage, notaFiscalPropria.Chave + ".pdf", ReportBusinessUtils.ReportToPDFStream(report), "application/pdf");
            }
            EmailUtils.AddAttachment(mailMessage, notaFiscalPropria.Chave + ".xml", bin.Stream, "text/xml");
        }

        private static void SetNFeEmailAnexoUc(
            string serverPath,
            NotaFiscalPropriaVO notaFiscalPropria,
            MailMessage mailMessage,
            bool isSendPdf = true)
        {
            // In the NFe path any failure is passed on to the caller, so the message is never
            // sent silently without its attachments.
            try
            {
                // Same sequence as the NFCe branch, but the DANFE is loaded without token or CSC.
                var bin = GravarDiscoXML(serverPath, notaFiscalPropria, returnStream: true, ignoreIfFileExists: true);
                Report report = LoadDANFE(serverPath, notaFiscalPropria);
                if (isSendPdf)
                {
                    EmailUtils.AddAttachment(mailMessage, notaFiscalPropria.Chave + ".pdf", ReportBusinessUtils.ReportToPDFStream(report), "application/pdf");
                }
                EmailUtils.AddAttachment(mailMessage, notaFiscalPropria.Chave + ".xml", bin.Stream, "text/xml");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Wraps the single invoice in a one-element list and defers to the list-based overload,
        /// returning whatever that overload returns.
        /// </summary>
        public static NotaFiscalPropriaVO GerarNotaFiscalReferenciada(
            Veltatec.Data.Framework.Manager.IEntityManager em,
            UsuarioVO usuario,
            NotaFiscalPropriaVO notaFiscalPropria,
            Domain.Entities.Cadastro.Pessoa.PessoaVO pessoa,
            NotaFiscalPropriaArgs args)
        {
            return GerarNotaFiscalReferenciada(
                em,
                usuario,
                new[] { notaFiscalPropria }.ToList(),
                pessoa,
                args);
        }
    }
}
