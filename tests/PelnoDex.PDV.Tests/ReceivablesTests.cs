/*
 * Sets up an overdue receivable and settles it in cash, walking the same business calls the
 * receivables tab makes, then checks that the title is written off and the till's cash grows. The
 * title is inserted straight into the database and read back as an open title. The interest
 * offered is accepted. The non-fiscal entry is started and committed in one transaction. In a
 * second transaction the cash payment is saved and the title is received against the operator's
 * open till. The till's cash is read before and after, so only the difference is asserted.
 */
using System;
using System.Collections.Generic;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The receivables tab (PanelContasReceber): a customer's open title, as the back office's
    /// receive stores it, settled in cash through the non-fiscal payment (FrmPagamentoNaoFiscal)
    /// with the tab's conclusion.
    /// </summary>
    [Collection("pdv")]
    public class ReceivablesTests
    {
        [Fact]
        public void AnOverdueTitleReceivedInCashIsWrittenOffIntoTheTill()
        {
            Terminal.Entrar();
            var operador = AppConfig.Ambiente.Operador;
            // Dates are relative to the database's current date, so the title is exactly 10 days
            // overdue on whatever day the test runs; the total of 103 is the principal of 100 plus
            // 3 of interest.
            PdvFixture.Run("INSERT INTO TbOpr_FinanceiroContasReceber (cContasReceber, cEmpresa, cCliente, NumeroDocumento, Emissao, Vencimento, Valor, ValorJuros, ValorTotal) " +
                "VALUES (501, 1, 2, '000123-1', DATE_SUB(CURDATE(), INTERVAL 40 DAY), DATE_SUB(CURDATE(), INTERVAL 10 DAY), 100, 3, 103)");

            var titulo = Assert.Single(FinanceiroContasReceberBusiness.GetTituloAbertoCollection(2));
            // DiasAtraso counts from the due date: 10, matching INTERVAL 10 DAY above.
            Assert.Equal(10, titulo.DiasAtraso);
            Assert.Equal(400m, titulo.Cliente.LimiteDisponivel);
            // FrmContasReceberConfirmaValores: the interest offered is accepted.
            titulo.ValorPagoJuros = titulo.ValorJuros;
            // Cash is read before the receipt so the final check is relative and holds whatever
            // earlier tests in the shared collection left in the till.
            decimal caixa;
            using (var em = PdvFixture.NewEm())
                caixa = FinanceiroRegistradoraMovimentoBusiness.GetAberturaConferencia(em, operador).ValorCalculadoDinheiro;

            // FrmPagamentoNaoFiscal: the entry begun with the first payment, then concluded.
            var operacao = OperacaoBusiness.GerarOperacao(operador, "Pagamento - Recebimento de Título(s)");
            using (var em = PdvFixture.NewEm())
            {
                // The operation and the started entry are committed on their own, so both exist
                // before the payment transaction below uses them.
                em.BeginTransaction();
                em.Save(operacao);
                var lancamento = ComprovanteNaoFiscalBusiness.IniciarLancamento(em, operador, AppConfig.Ambiente.Registradora, AppConfig.Ambiente.NumeroSerie, operacao);
                em.CommitTransaction();

                em.BeginTransaction();
                var forma = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoDinheiroPadrao(em);
                var centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoRecebimentoDinheiro();
                // A single cash payment of 103, the full total, covering both the principal of 100
                // and the interest of 3.
                var pagamento = OperacaoBusiness.GerarOperacaoPagamento(operacao, forma, 103m, 1);
                em.Save(pagamento);
                em.Save(new OperacaoPagamentoDinheiroVO
                {
                    Operacao = operacao, FormaPagamento = forma, CentroCusto = centroCusto, Valor = 103m, ValorPagamento = 103m,
                    IsPagamentoConcretizado = true, Emissao = DateTime.Now, OperacaoPagamento = pagamento
                });
                var pagamentos = new List<PagamentoNaoFiscalBusinessArgs> { new PagamentoNaoFiscalBusinessArgs(forma.MeioPagamento, centroCusto, 103m, true) };
                // The title is written off against the operator's till opening that is still not
                // closed.
                ComprovanteNaoFiscalBusiness.EfetuarRecebimentoTitulo(em, lancamento, FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, operador, null),
                    operacao, pagamentos, new[] { titulo }, AppConfig.Ambiente.NumeroSerie);
                em.CommitTransaction();
            }

            // Customer 2 is left with no open title, and exactly one written-off title is found by
            // the operation's id.
            Assert.Empty(FinanceiroContasReceberBusiness.GetTituloAbertoCollection(2));
            var baixa = Assert.Single(FinanceiroContasReceberBusiness.GetTituloBaixadoCollection(operacao.Id.Value));
            Assert.Equal(103m, baixa.ValorTotal);
            // The 3 of interest accepted above is kept on the write-off.
            Assert.Equal(3m, baixa.ValorPagoJuros);
            Assert.True(FinanceiroContasReceberBusiness.ContemTituloBaixadoNaoExportado(2));
            using (var em = PdvFixture.NewEm())
                Assert.Equal(caixa + 103m, FinanceiroRegistradoraMovimentoBusiness.GetAberturaConferencia(em, operador).ValorCalculadoDinheiro);
        }
    }
}
