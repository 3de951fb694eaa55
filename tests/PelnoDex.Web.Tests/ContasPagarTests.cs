/*
 * Enters a supplier's payable as duplicates and pays it through the business classes, checking the
 * instalment rows in TbFin_DocumentoParcelaPagar. Lancar splits a value into two instalments with
 * payment form 20 and saves operation, payment operation, contract and instalments in one
 * transaction. It then reloads them through Carregar. Pagar starts the payment, records its
 * values, takes the cash from treasury 1 and confirms, all in one transaction that is rolled back
 * on any failure. The constructor seeds situations, payment means and forms with INSERT IGNORE, so
 * it can run before every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Xunit;
using static PelnoDex.Web.Tests.ContaBancariaTests;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A supplier's payable entered in duplicates as ContasPagar/Duplicata/FrmInserirDuplicatas saves
    /// them, then paid as FrmContasPagarPagamento pays it: the payment started on its instalments,
    /// their values set, the cash taken from the treasury (FrmPagamentoDinheiro), the payment confirmed.
    /// </summary>
    [Collection("Financeiro")]
    public class ContasPagarTests
    {
        private readonly FinanceiroFixture fixture;
        /// <summary>
        /// Company 1 and user 1 by id only, shared by every test and call.
        /// </summary>
        private static readonly EmpresaVO Empresa = ComId(new EmpresaVO(), 1);
        private static readonly UsuarioVO Usuario = ComId(new UsuarioVO(), 1);

        public ContasPagarTests(FinanceiroFixture fixture)
        {
            this.fixture = fixture;
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao, Liquidado) VALUES (1, 'ABERTO', 0), (2, 'LIQUIDADO', 1), (6, 'LIQUIDADO PARCIALMENTE', 0), (7, 'CANCELADO', 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo) VALUES (1, 'DINHEIRO', 1, 0), (4, 'DUPLICATA', 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Compra) " +
                "VALUES (1, 1, 'A VISTA', 1, 0, 0, 1), (20, 4, '2X 30 DIAS', 2, 30, 1, 1)");
        }

        /// <summary>The page's inclusion of the supplier's duplicates: the operation, the contract and its instalments.</summary>
        private static List<DocumentoParcelaPagarVO> Lancar(decimal valor)
        {
            var formaPagamento = EntityUtils.GetEntityByKeys(new FinanceiroFormaPagamentoVO(), "20");
            // The document parcels are built from form 20, the value, reference "NF 123", count 2,
            // a first due date 30 days ahead and today's date, then turned into duplicates; for
            // 300 the tests read 150 per instalment.
            var duplicatas = ContaPagarDuplicataBusiness.GerarDuplicataParcelas(
                ContaPagarDocumentoParcelaBusiness.GerarDocumentoParcelas(formaPagamento, valor, "NF 123", null, 2, DateTime.Today.AddDays(30), DateTime.Today));
            var pessoa = ComId(new PessoaVO(), 3);

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                var operacao = OperacaoBusiness.GerarOperacao(Empresa, Usuario, true);
                operacao.Descricao = "Inclusão de Duplicatas a Pagar";
                operacao.Persisted = true;
                em.Save(operacao);
                em.Save(new DuplicataPagarOperacaoInclusaoVO { Operacao = operacao, Persisted = true });

                // The payment operation's value is the sum of the instalments' capital, so it
                // equals the contract total.
                var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, duplicatas.Sum(x => x.DocumentoParcelaPagar.ValorCapitalTotal),
                    TipoOperacaoFinanceiraEnum.InclusaoDuplicataPagar, TipoOperacaoFinanceiraEnum.InclusaoDuplicataPagar);
                operacaoPagamento.QuantidadeParcelas = duplicatas.Count;
                operacaoPagamento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                operacaoPagamento.Persisted = true;
                em.Save(operacaoPagamento);

                // The contract groups the instalments for person 3, and situation 1 is the seeded
                // 'ABERTO', so every instalment starts open.
                var contrato = ContaPagarDocumentoParcelaBusiness.GerarDocumento(duplicatas.Select(x => x.DocumentoParcelaPagar).ToList(), operacaoPagamento, Empresa, pessoa);
                contrato.Referencia = "NF 123";
                contrato.Situacao = EntityUtils.GetEntityByKeys(new DocumentoSituacaoVO(), "1");
                contrato.Persisted = true;
                em.Save(contrato);
                var duplicataContrato = new DuplicataContratoPagarVO { DocumentoContratoPagar = contrato, Persisted = true };
                em.Save(duplicataContrato);

                // Each instalment is tied to the payment operation, the generating operation, cost
                // centre 13 and the contract, and gets its financial record through the same
                // entity manager before it is saved.
                foreach (var duplicata in duplicatas)
                {
                    duplicata.DocumentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                    duplicata.DocumentoParcelaPagar.OperacaoGeradora = operacao;
                    duplicata.DocumentoParcelaPagar.CentroCusto = ComId(new FinanceiroCentroCustoVO(), 13);
                    duplicata.DocumentoParcelaPagar.DocumentoContratoPagar = contrato;
                    duplicata.DocumentoParcelaPagar.Tipo = DocumentoTipoEnum.Duplicata;
                    duplicata.DocumentoParcelaPagar.Persisted = true;
                    FinanceiroBusiness.AtribuirRegistroFinanceiro(em, Empresa, duplicata.DocumentoParcelaPagar);
                    em.Save(duplicata.DocumentoParcelaPagar);
                    duplicata.DuplicataContratoPagar = duplicataContrato;
                    duplicata.Persisted = true;
                    em.Save(duplicata);
                }
                em.CommitTransaction();
            }

            // Reloaded rather than returned as built, so each instalment carries its saved id,
            // situation and supplier the way Carregar reads them.
            return Carregar(duplicatas[0].DocumentoParcelaPagar.DocumentoContratoPagar.Id);
        }

        /// <summary>A contract's instalments as the payables list gives them to the payment: with their situation and supplier.</summary>
        private static List<DocumentoParcelaPagarVO> Carregar(double? contrato)
        {
            var parcela = new DocumentoParcelaPagarVO();
            // Only the listed properties are loaded, including the nested situation id and the
            // contract's person id, for every instalment of the contract.
            return EntityUtils.GetAll(parcela, ExpressionList.New(() => parcela.Id, () => parcela.ValorCapitalTotal, () => parcela.DataVencimento, () => parcela.PercentualJurosDiario,
                    () => parcela.Situacao.Id, () => parcela.DocumentoContratoPagar.Id, () => parcela.DocumentoContratoPagar.Pessoa.Id),
                DetachedCriteria.New(() => parcela.DocumentoContratoPagar.Id == contrato)).ToList();
        }

        /// <summary>The payment page: started, its values set, paid in cash from the treasury, confirmed.</summary>
        private static DocumentoPagamentoVO Pagar(List<DocumentoParcelaPagarVO> parcelas, decimal valorPago)
        {
            // IniciarPagamento throws when any instalment isn't open, which the first test relies
            // on after paying.
            var pagamento = ContasPagarPagamentoBusiness.IniciarPagamento(parcelas, Empresa, Usuario, false);
            decimal total = parcelas.Sum(x => x.ValorCapitalTotal);
            // Capital and total are both the instalments' sum, so no interest or discount is
            // applied; the values are recorded before the transaction opens.
            var args = new ConfirmarPagamentoArgs { Usuario = Usuario, Pagamento = pagamento, DocTipo = DocumentoTipoEnum.Duplicata, ValorCapital = total, ValorTotal = total };
            ContasPagarPagamentoBusiness.GravarValores(args);

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                try
                {
                    // The cash out is -valorPago from treasury 1 under cost centre 12, which the
                    // first test reads back as a debit.
                    var movimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(em, Empresa, Usuario, pagamento.Operacao, ComId(new PessoaVO(), 3),
                        ComId(new FinanceiroTesourariaVO(), 1), -valorPago, ComId(new FinanceiroCentroCustoVO(), 12), "Pagamento", null, false, DateTime.Now);
                    movimentacao.OperacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamentoAVista(pagamento.Operacao, -valorPago, TipoOperacaoFinanceiraEnum.Pagamento, TipoOperacaoFinanceiraEnum.TesourariaEspecie);
                    em.Save(movimentacao.OperacaoPagamento);
                    // The payment operation is saved first so that the movement saved next can
                    // refer to it.
                    em.Save(movimentacao, () => movimentacao.OperacaoPagamento);

                    // The remainder is total minus paid. Paying 300 of 300 leaves 0; paying 100 of
                    // 300 leaves value on both instalments, which ConfirmarPagamento refuses as a
                    // partial payment of more than one instalment.
                    args.ValorPago = valorPago;
                    args.ValorRestante = total - valorPago;
                    ContasPagarPagamentoBusiness.ConfirmarPagamento(em, args);
                    ContasPagarPagamentoBusiness.PersistPagamento(em, pagamento);
                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure, such as that refusal, undoes the treasury movement of this
                    // transaction and is rethrown for Assert.Throws.
                    em.RollbackTransaction();
                    throw;
                }
            }
            return pagamento;
        }

        private string[] Parcelas(List<DocumentoParcelaPagarVO> parcelas)
        {
            // Situation, amount settled and amount left for each instalment of the contract, in
            // instalment order.
            return fixture.Consultar("SELECT cDocumentoSituacao, ValorLiquidado, ValorRestante FROM TbFin_DocumentoParcelaPagar WHERE cDocumentoContratoPagar = " +
                parcelas[0].DocumentoContratoPagar.Id.Value + " ORDER BY Parcela");
        }

        [Fact]
        public void DuplicatasDoFornecedorSaoPagasComDinheiroDaTesouraria()
        {
            var parcelas = Lancar(300m);
            // Both instalments are open (situation 1) with 150 left each.
            Assert.Equal(new[] { "1|0.00|150.00", "1|0.00|150.00" }, Parcelas(parcelas));

            Pagar(parcelas, 300m);

            // Both are settled: situation 2, 150 paid and nothing left.
            Assert.Equal(new[] { "2|150.00|0.00", "2|150.00|0.00" }, Parcelas(parcelas));
            // The 300 paid out appears as the debit summed under cost centre 12.
            Assert.Equal(new[] { "300.00" }, fixture.Consultar("SELECT SUM(Debito) FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cCentroCusto = 12"));
            // Paid, the instalments can't be paid again
            var erro = Assert.Throws<Exception>(() => ContasPagarPagamentoBusiness.IniciarPagamento(Carregar(parcelas[0].DocumentoContratoPagar.Id), Empresa, Usuario, false));
            // The error raised when starting a payment on instalments that are already paid.
            Assert.Equal("Todas as parcelas devem estar em aberto.", erro.Message);
        }

        [Fact]
        public void PagamentoParcialDeMaisDeUmaParcelaERecusado()
        {
            var parcelas = Lancar(300m);

            // 100 of 300 spread over two instalments is refused.
            var erro = Assert.Throws<Exception>(() => Pagar(parcelas, 100m));

            Assert.Equal("Não possível realizar o pagamento parcial de mais de uma parcela.", erro.Message);
            // After the rollback, both instalments are exactly as entered.
            Assert.Equal(new[] { "1|0.00|150.00", "1|0.00|150.00" }, Parcelas(parcelas));
        }

        [Fact]
        public void PagamentoCanceladoReabreAsParcelasComOValorRestante()
        {
            var parcelas = Lancar(300m);
            var pagamento = Pagar(parcelas, 300m);

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // The cancellation runs in its own transaction and is committed.
                ContasPagarPagamentoBusiness.CancelarPagamento(em, Empresa, Usuario, pagamento);
                em.CommitTransaction();
            }

            // Cancelling reopens both instalments with 150 left and nothing settled.
            Assert.Equal(new[] { "1|0.00|150.00", "1|0.00|150.00" }, Parcelas(parcelas));
        }

        [Fact]
        public void ParcelasVencidasComDescontoTotalTemOsValoresGravados()
        {
            var parcelas = Lancar(300m);
            // Due dates are moved 10 days back so both instalments are overdue, and then reloaded
            // so the payment sees the new dates.
            fixture.Executar("UPDATE TbFin_DocumentoParcelaPagar SET DataVencimento = '" + DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd") +
                "' WHERE cDocumentoContratoPagar = " + parcelas[0].DocumentoContratoPagar.Id.Value);
            parcelas = Carregar(parcelas[0].DocumentoContratoPagar.Id);
            var pagamento = ContasPagarPagamentoBusiness.IniciarPagamento(parcelas, Empresa, Usuario, false);
            // A full capital discount: 300 off a capital of 300 (100%), leaving a total of 0.
            var args = new ConfirmarPagamentoArgs { Usuario = Usuario, Pagamento = pagamento, DocTipo = DocumentoTipoEnum.Duplicata, ValorCapital = 300m, ValorTotal = 0m,
                ValorDescontoCapital = 300m, PercentualDescontoCapital = 100m };

            var gravadas = ContasPagarPagamentoBusiness.GravarValores(args);

            // The 300 discount is split as 150 on each instalment.
            Assert.Equal(new[] { 150m, 150m }, gravadas.Select(x => x.ValorDescontoPagar));
        }

    }
}
