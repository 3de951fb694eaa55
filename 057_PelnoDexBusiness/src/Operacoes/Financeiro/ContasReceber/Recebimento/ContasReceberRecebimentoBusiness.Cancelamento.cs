/*
 * Cancels a customer receipt by reversing everything it produced. It checks the date permission,
 * then loads all linked register, treasury, bank-account and credit movements and the affected
 * installments before anything is written. It then saves a new operation and a
 * receipt-cancellation record. Next it cancels the installments the receipt generated, reopens the
 * installments it settled, and posts opposite entries for each loaded movement. Last, it stamps
 * the receipt with its cancellation data. Every read and write goes through the same
 * IEntityManager passed in by the caller.
 */
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using Veltatec.Data.Framework.Extensions;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    public static partial class ContasReceberRecebimentoBusiness
    {
        /// <summary>
        /// Unless the user preference allows cancelling receipts from other days, DataRecebimento
        /// must fall on today's date, or an exception is thrown before any data is read or saved.
        /// </summary>
        public static void CancelarRecebimento(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, DocumentoRecebimentoVO recebimento)
        {
            // Recebimento de outra data
            if (!PreferenciaUsuarioFinanceiroBusiness.IsCancelarRecebimentoOutraData(em, empresa, usuario) && recebimento.DataRecebimento.Date != DateTime.Now.Date)
                throw new Exception("Apenas recebimentos do mesmo dia podem ser cancelados.");

            // Data registro do recebimento
            DateTime dataRegistroRecebimento = DateTime.Now;

            // When this company preference is on, every cancellation entry is dated on the
            // original receipt date rather than today, while the time of day always comes from the
            // current clock. Example: a receipt from the 3rd cancelled on the 5th at 14:20 is
            // logged as the 3rd 14:20 with the preference, or the 5th 14:20 without it.
            if (PreferenciaEmpresaFinanceiroBusiness.IsDataCancelamentoRecebimento(em, empresa))
            {
                dataRegistroRecebimento = recebimento.DataRecebimento;
            }

            // Replaced in the block below only when register movements exist; otherwise the
            // register loops have nothing to iterate, so this empty instance is never used.
            RegistradoraAberturaVO registradoraAbertura = new RegistradoraAberturaVO();

            // Target situation for the installments that this receipt had settled.
            DocumentoSituacaoVO situacaoDocumento = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);

            // All movement lists are loaded before the first Save, so the queries see the
            // receipt's state before cancellation.
            IList<RegistradoraMovimentacaoEspecieVO> registradoraMovimentacaoEspecie = GetRegistradoraMovimentacaoEspecie(em, recebimento);

            IList<RegistradoraMovimentacaoDocumentoVO> registradoraMovimentacaoDocumento = GetRegistradoraMovimentacaoDocumento(em, recebimento);

            IList<TesourariaMovimentacaoEspecieVO> tesourariaMovimentacaoEspecie = GetTesourariaMovimentacaoEspecie(em, recebimento);

            IList<ContaBancariaMovimentacaoEspecieVO> contaBancariaMovimentacaoEspecie = GetContaBancariaMovimentacaoEspecie(em, recebimento);

            IList<CreditoMovimentacaoVO> creditoMovimentacaoSemVale = GetCreditoMovimentacaoSemVale(em, recebimento);

            IList<CreditoMovimentacaoVO> creditoMovimentacaoComVale = GetCreditoMovimentacaoComVale(em, recebimento);

            // This instance only serves as the target of the lambdas that name which fields the
            // query loads.
            DocumentoParcelaReceberVO parcelaRefaturadaGeradaPeloRecebimento = new DocumentoParcelaReceberVO();
            // Installments refaturadas by this receipt, loaded with only Id and Situacao.
            IList<DocumentoParcelaReceberVO> parcelasRefaturadasGeradasPeloRecebimento = GetParcelasRefaturadasGeradasPeloRecebimento(em, recebimento,
                ExpressionList.New(
                    () => parcelaRefaturadaGeradaPeloRecebimento.Id,
                    () => parcelaRefaturadaGeradaPeloRecebimento.Situacao));

            DocumentoParcelaReceberVO parcelaGeradaPeloRecebimento = new DocumentoParcelaReceberVO();
            // Installments generated by this receipt, loaded with only Id and Situacao.
            IList<DocumentoParcelaReceberVO> parcelasGeradasPeloRecebimento = GetParcelasGeradasPeloRecebimento(em, recebimento,
                ExpressionList.New(
                    () => parcelaGeradaPeloRecebimento.Id,
                    () => parcelaGeradaPeloRecebimento.Situacao));

            DocumentoParcelaReceberVO parcelaEnvolvida = new DocumentoParcelaReceberVO();

            // Installments this receipt settled; besides Id and Situacao, the query also loads the
            // linked receipt's IsRenegociacao flag.
            IList<DocumentoParcelaReceberVO> parcelasEnvolvidas = GetParcelasEnvolvidas(em, recebimento,
                ExpressionList.New(
                    () => parcelaEnvolvida.Id,
                    () => parcelaEnvolvida.Situacao,
                    () => parcelaEnvolvida.DocumentoRecebimento.IsRenegociacao));


            /* BACKUP DOS DADOS */
            // Criar uma operação
            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
            // The description carries the Id of the original receipt's operation, linking the
            // cancellation to it.
            operacao.Descricao = $"Cancelamento do Recebimento[{recebimento.Operacao.Id}]";
            // Saved before the cancellation record and the movements that reference this
            // operation.
            em.Save(operacao);

            // Criar cancelamento de recebimento
            DocumentoCancelamentoRecebimentoVO documentoRecebimentoCancelamento = new DocumentoCancelamentoRecebimentoVO();
            documentoRecebimentoCancelamento.Operacao = operacao;
            em.Save(documentoRecebimentoCancelamento);

            // Recuperar a abertura de registradora
            if (registradoraMovimentacaoEspecie.Count > 0 || registradoraMovimentacaoDocumento.Count > 0)
            {
                // Only the first element of each list is inspected. If both lists have entries,
                // the document list's register wins because it is assigned last.
                FinanceiroRegistradoraVO registradora = null;

                if (registradoraMovimentacaoEspecie.FirstOrDefault() != null)
                {
                    registradora = registradoraMovimentacaoEspecie.First().RegistradoraAbertura.Registradora;
                }

                if (registradoraMovimentacaoDocumento.FirstOrDefault() != null)
                {
                    registradora = registradoraMovimentacaoDocumento.First().RegistradoraAbertura.Registradora;
                }

                // Looks up the register's currently open session; reversing register entries go
                // into that session, not the one the receipt used.
                registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradora);

                if (registradoraAbertura == null)
                {
                    // Thrown after the operation and cancellation record have already been passed
                    // to em.Save.
                    throw new Exception("Não há registradora aberta para realizar o cancelamento deste recebimento.");
                }
            }


            /* CANCELAMENTO DE PARCELAS */
            // Criar cancelamento de conta receber
            ContaReceberCancelamentoVO contaReceberCancelamento = new ContaReceberCancelamentoVO();
            contaReceberCancelamento.Operacao = operacao;
            // One ContaReceberCancelamentoVO, shared by both CancelarParcelas calls together with
            // the operation.
            em.Save(contaReceberCancelamento);

            // Cancelar parcelas refaturadas
            try
            {
                // Refaturadas installments are cancelled first, then the ones generated by the
                // receipt.
                ContaReceberDocumentoParcelaBusiness.CancelarParcelas(em, empresa, usuario, parcelasRefaturadasGeradasPeloRecebimento, null, operacao, contaReceberCancelamento);
            }
            catch
            {
                throw;
            }

            try
            {
                ContaReceberDocumentoParcelaBusiness.CancelarParcelas(em, empresa, usuario, parcelasGeradasPeloRecebimento, null, operacao, contaReceberCancelamento);
            }
            catch
            {
                throw;
            }

            // Each settled installment returns to an open, unpaid state. Example: capital total
            // 500, liquidated 300, remaining 200 becomes remaining 500, liquidated 0, situation
            // Aberto, with no receipt and no receipt date or time.
            foreach (DocumentoParcelaReceberVO parcela in parcelasEnvolvidas)
            {
                parcela.DocumentoRecebimento = null;

                parcela.DataRecebimento = null;
                parcela.HoraRecebimento = null;

                parcela.Situacao = situacaoDocumento;

                parcela.ValorRestante = parcela.ValorCapitalTotal;

                parcela.IsRenegociacao = false;

                parcela.ValorLiquidado = decimal.Zero;

                // Partial save: only the listed members are written.
                em.Save(parcela,
                    () => parcela.DocumentoRecebimento,
                    () => parcela.DataRecebimento,
                    () => parcela.HoraRecebimento,
                    () => parcela.Situacao,
                    () => parcela.ValorRestante,
                    () => parcela.ValorLiquidado,
                    () => parcela.IsRenegociacao,
                    () => parcela.DocumentoRecebimento.IsRenegociacao
                    );
            }

            // Each register cash movement is mirrored with its Saldo negated (150 becomes -150) in
            // the open session. The format lists the cancellation operation Id first and the
            // original receipt's Id second, followed by the original observation.
            foreach (RegistradoraMovimentacaoEspecieVO movimentacaoCancelada in registradoraMovimentacaoEspecie)
            {
                RegistradoraMovimentacaoEspecieVO movimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, documentoRecebimentoCancelamento.Operacao,
                    movimentacaoCancelada.Pessoa, registradoraAbertura, movimentacaoCancelada.Saldo * -1, decimal.Zero, movimentacaoCancelada.CentroCusto,
                    string.Format("Cancelamento código [{1}] do recebimento [{0}] ", recebimento.Operacao.Id, documentoRecebimentoCancelamento.Operacao.Id) + movimentacaoCancelada.Observacao,
                    movimentacaoCancelada.NumeroDocumento, true, DateTimeUtils.CreateDateTime(dataRegistroRecebimento, DateTime.Now.TimeOfDay));
            }

            foreach (RegistradoraMovimentacaoDocumentoVO movimentacaoCancelada in registradoraMovimentacaoDocumento)
            {
                // Document movements are built and saved directly here rather than through a
                // RegistradoraBusiness helper.
                RegistradoraMovimentacaoDocumentoVO movimentacao = new RegistradoraMovimentacaoDocumentoVO();
                movimentacao.Operacao = documentoRecebimentoCancelamento.Operacao;
                movimentacao.Usuario = usuario;
                movimentacao.Data = dataRegistroRecebimento;
                movimentacao.Hora = DateTime.Now.TimeOfDay;
                // Combines the chosen date with the current hour, minute and second, so fractional
                // seconds are dropped.
                movimentacao.DataHora = new DateTime(movimentacao.Data.Year, movimentacao.Data.Month, movimentacao.Data.Day, DateTime.Now.TimeOfDay.Hours, DateTime.Now.TimeOfDay.Minutes, DateTime.Now.TimeOfDay.Seconds);
                movimentacao.QtdParcelas = movimentacaoCancelada.QtdParcelas;
                movimentacao.RegistradoraAbertura = registradoraAbertura;
                movimentacao.CentroCusto = movimentacaoCancelada.CentroCusto;
                movimentacao.Pessoa = movimentacaoCancelada.Pessoa;
                movimentacao.NumeroDocumento = movimentacaoCancelada.NumeroDocumento;
                // This observation includes only the cancellation operation Id, unlike the other
                // reversal loops.
                movimentacao.Observacao = string.Format("Cancelamento código [{0}] ", documentoRecebimentoCancelamento.Operacao.Id) + movimentacaoCancelada.Observacao;
                // Swaps sides: the original Credito amount becomes the new movement's Debito.
                movimentacao.Debito = movimentacaoCancelada.Credito;
                movimentacao.Tipo = movimentacaoCancelada.Tipo;
                movimentacao.Persisted = true;
                em.Save(movimentacao);
            }

            // Treasury reversals go back to the same Tesouraria as the original movement, with
            // Saldo negated.
            foreach (TesourariaMovimentacaoEspecieVO movimentacaoCancelada in tesourariaMovimentacaoEspecie)
            {
                TesourariaMovimentacaoEspecieVO movimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, documentoRecebimentoCancelamento.Operacao,
                    movimentacaoCancelada.Pessoa, movimentacaoCancelada.Tesouraria, movimentacaoCancelada.Saldo * -1, movimentacaoCancelada.CentroCusto,
                    string.Format("Cancelamento código [{1}] do recebimento [{0}] ", recebimento.Operacao.Id, documentoRecebimentoCancelamento.Operacao.Id) + movimentacaoCancelada.Observacao,
                    movimentacaoCancelada.NumeroDocumento, true, DateTimeUtils.CreateDateTime(dataRegistroRecebimento, DateTime.Now.TimeOfDay));
            }

            // Bank reversals go back to the same ContaBancaria as the original movement, with
            // Saldo negated.
            foreach (ContaBancariaMovimentacaoEspecieVO movimentacaoCancelada in contaBancariaMovimentacaoEspecie)
            {
                ContaBancariaMovimentacaoEspecieVO movimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, documentoRecebimentoCancelamento.Operacao,
                    movimentacaoCancelada.Pessoa, movimentacaoCancelada.ContaBancaria, movimentacaoCancelada.Saldo * -1, movimentacaoCancelada.CentroCusto,
                    string.Format("Cancelamento código [{1}] do recebimento [{0}] ", recebimento.Operacao.Id, documentoRecebimentoCancelamento.Operacao.Id) + movimentacaoCancelada.Observacao,
                    movimentacaoCancelada.NumeroDocumento, true, DateTimeUtils.CreateDateTime(dataRegistroRecebimento, DateTime.Now.TimeOfDay));
            }

            // Credit movements are posted with Saldo unchanged, not multiplied by -1 as in the
            // three loops above.
            foreach (CreditoMovimentacaoVO movimentacaoCancelada in creditoMovimentacaoSemVale)
            {
                CreditoMovimentacaoVO movimentacao = CreditoBusiness.InserirMovimentacao(em, empresa, usuario, documentoRecebimentoCancelamento.Operacao,
                    movimentacaoCancelada.Pessoa, movimentacaoCancelada.Saldo, movimentacaoCancelada.CentroCusto,
                    string.Format("Cancelamento código [{1}] do recebimento [{0}] ", recebimento.Operacao.Id, documentoRecebimentoCancelamento.Operacao.Id) + movimentacaoCancelada.Observacao,
                    movimentacaoCancelada.NumeroDocumento, true, DateTimeUtils.CreateDateTime(dataRegistroRecebimento, DateTime.Now.TimeOfDay));
            }

            // Same as the previous loop, but these movements were tied to a voucher, which must be
            // linked again.
            foreach (CreditoMovimentacaoVO movimentacaoCancelada in creditoMovimentacaoComVale)
            {
                CreditoMovimentacaoVO movimentacao = CreditoBusiness.InserirMovimentacao(em, empresa, usuario, documentoRecebimentoCancelamento.Operacao,
                    movimentacaoCancelada.Pessoa, movimentacaoCancelada.Saldo, movimentacaoCancelada.CentroCusto,
                    string.Format("Cancelamento código [{1}] do recebimento [{0}] ", recebimento.Operacao.Id, documentoRecebimentoCancelamento.Operacao.Id) + movimentacaoCancelada.Observacao,
                    movimentacaoCancelada.NumeroDocumento, true, DateTimeUtils.CreateDateTime(dataRegistroRecebimento, DateTime.Now.TimeOfDay));

                // InserirMovimentacao takes no voucher argument, so ValeCredito is set afterwards
                // and written with a partial save.
                movimentacao.ValeCredito = movimentacaoCancelada.ValeCredito;
                em.Save(movimentacao, () => movimentacao.ValeCredito);
            }

            // The cancellation date follows the same company preference as the reversal entries,
            // while the hour is the current time.
            recebimento.OperacaoCancelamentoRecebimento = documentoRecebimentoCancelamento;
            recebimento.UsuarioCancelamento = usuario;
            recebimento.DataCancelamento = dataRegistroRecebimento;
            recebimento.HoraCancelamento = DateTime.Now.TimeOfDay;
            // IsRenegociacao is among the saved members although this method does not assign it.
            em.Save(recebimento,
                () => recebimento.OperacaoCancelamentoRecebimento,
                () => recebimento.UsuarioCancelamento,
                () => recebimento.DataCancelamento,
                () => recebimento.HoraCancelamento,
                () => recebimento.IsRenegociacao);
        }
    }
}
