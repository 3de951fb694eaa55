/*
 * Enters a purchase's billing in duplicates and turns it into the supplier's payable.
 * LancarDuplicatas saves an operation, a billing header and the instalments the payment term
 * yields, and commits them. Faturar then reads them back in a fresh manager and hands each billing
 * and its instalments to the business layer. It does this inside one transaction that is rolled
 * back on any error. The tests check the totals before and after billing, a billing refused for
 * lack of a cost centre, and the due dates a grace period produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.FaturamentoPagar;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Business.Arguments;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A purchase billed to pay (the payable billing pages): 300.00 entered in two duplicates as
    /// the duplicate page saves them, then confirmed as FrmOperacaoRealizarFaturamentoPagar does,
    /// which writes the payable contract and its instalments.
    /// </summary>
    [Collection("NotaFiscal")]
    public class FaturamentoPagarTests
    {
        private readonly NotaFiscalFixture fixture;

        public FaturamentoPagarTests(NotaFiscalFixture fixture)
        {
            this.fixture = fixture;
            CompraEstoqueFaturamento.Semear(fixture);
            // INSERT IGNORE keeps each test's construction from failing on keys seeded by an
            // earlier one. Payment term 90 is two instalments 30 days apart, for purchases, on
            // means of payment 4.
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao, Liquidado) VALUES (1, 'Aberto', 0), (2, 'Liquidado', 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao, IsCompra) VALUES (90, 'COMPRAS', 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Prazo) VALUES (4, 'Duplicata', 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, Compra) " +
                "VALUES (90, 4, '2X 30 DIAS', 2, 30, 1)");
        }

        /// <summary>
        /// Gives a new entity only its key, so it can stand for an existing record in a reference
        /// or an argument without being read.
        /// </summary>
        private static T ComId<T>(T entity, double id) where T : PelnoDexEntity
        {
            entity.SetEntityId(id);
            return entity;
        }

        /// <summary>
        /// The operation billed, and its billing in duplicates as WMOperacaoFaturamentoPagarDocumento
        /// saves it for FrmOperacaoFaturamentoPagarDuplicata: the header and its instalments.
        /// </summary>
        private static OperacaoVO LancarDuplicatas(decimal valor, FinanceiroCentroCustoVO centroCusto)
        {
            var formaPagamento = EntityUtils.GetEntityByKeys<FinanceiroFormaPagamentoVO>(new FinanceiroFormaPagamentoVO(), "90");
            // For 300.00 over term 90 this yields two instalments of 150.00, as the first test
            // asserts. The list's count, due dates and values are copied into the rows below.
            var parcelas = FinanceiroBusiness.GetParcelasGeneric(formaPagamento, valor, new DateTime(2026, 12, 1));

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                var operacao = OperacaoBusiness.GerarOperacao(ComId(new EmpresaVO(), 1), ComId(new UsuarioVO(), 1));
                operacao.Descricao = "Entrada de Estoque";
                // The operation is saved before the header that refers to it.
                em.Save(operacao);

                // ValorPago and ValorFatura both carry the full value. centroCusto may be null,
                // which the cost-centre test uses to make Faturar fail later.
                var faturamento = new OperacaoFaturamentoPagarVO
                {
                    Operacao = operacao,
                    FormaPagamento = formaPagamento,
                    CentroCusto = centroCusto,
                    QtdParcelas = parcelas.Count,
                    ValorPago = valor,
                    ValorFatura = valor,
                    Emissao = new DateTime(2026, 12, 1),
                    Tipo = FaturamentoTipoEnum.Duplicata
                };
                em.Save(faturamento);

                // Instalments are numbered from 1, in the order the payment term produced them.
                int numero = 1;
                foreach (var p in parcelas)
                {
                    em.Save(new OperacaoFaturamentoPagarParcelaVO
                    {
                        Id = numero++,
                        OperacaoFaturamentoPagar = faturamento,
                        Emissao = new DateTime(2026, 12, 1),
                        Vencimento = p.Vencimento,
                        Valor = p.Valor,
                        Tipo = FaturamentoTipoEnum.Duplicata
                    });
                }
                // The rows are committed here so that Faturar, working through a separate manager,
                // can read them.
                em.CommitTransaction();
                return operacao;
            }
        }

        /// <summary>
        /// As FinalizarFaturamento: each billing of the operation in duplicates becomes the
        /// supplier's payable contract with its instalments.
        /// </summary>
        private static void Faturar(OperacaoVO operacao)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                try
                {
                    var empresa = ComId(new EmpresaVO(), 1);
                    var faturamento = new OperacaoFaturamentoPagarVO();
                    // Loads every billing of the operation within its company. The payment term
                    // and its means of payment are filled in for the check below. The company
                    // comes from the Empresa that GerarOperacao set on the operation.
                    var lista = em.GetAllList(faturamento, ExpressionList.New(() => faturamento, () => faturamento.FormaPagamento, () => faturamento.FormaPagamento.MeioPagamento), DetachedCriteria.New(() => faturamento.Operacao.Id == operacao.Id, () => faturamento.Operacao.Empresa.Id == operacao.Empresa.Id));

                    foreach (var item in lista)
                    {
                        var parcela = new OperacaoFaturamentoPagarParcelaVO();
                        // Only this billing's instalments, matched on the billing id and again on
                        // its operation and company.
                        var parcelas = em.GetAllList(parcela, ExpressionList.New(() => parcela), DetachedCriteria.New(
                            () => parcela.OperacaoFaturamentoPagar.Id == item.Id, () => parcela.OperacaoFaturamentoPagar.Operacao.Id == item.Operacao.Id,
                            () => parcela.OperacaoFaturamentoPagar.Operacao.Empresa.Id == item.Operacao.Empresa.Id));

                        // Every billing here must use the duplicate means of payment, because only
                        // GerarFinanceiroDuplicata is called for it.
                        Assert.Equal(ConvertibleUtils.ToInteger(MeioPagamentoEnum.Duplicata), item.FormaPagamento.MeioPagamento.Id);
                        // Writes the payable for supplier 90 with the billing's own cost centre.
                        // When that cost centre is null the refusal surfaces here, and the
                        // rollback below undoes any partial write.
                        OperacaoFaturamentoPagarBusiness.GerarFinanceiroDuplicata(em, new OperacaoFaturamentoPagarArgs
                        {
                            Empresa = empresa,
                            Usuario = ComId(new UsuarioVO(), 1),
                            Operacao = operacao,
                            Pessoa = ComId(new PessoaVO(), 90),
                            OperacaoFaturamentoPagar = item,
                            CentroCusto = item.CentroCusto,
                            TipoOperacaoFinanceiraOrigem = TipoOperacaoFinanceiraEnum.CompraNaoFiscal,
                            OperacaoFaturamentoPagarParcelaList = parcelas
                        });
                    }
                    em.CommitTransaction();
                }
                catch
                {
                    // Rolling back before rethrowing is what leaves no contract and no confirmed
                    // billing when any billing fails.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// The payable contracts the billing of the operation wrote.
        /// </summary>
        private const string Contratos = "TbFin_DocumentoContratoPagar C INNER JOIN TbOpr_OperacaoPagamento OP ON OP.cOperacaoPagamento = C.cOperacaoPagamento " +
            "AND OP.cEmpresa = C.cEmpresa WHERE OP.cOperacao = {0:0}";

        /// <summary>
        /// Runs the SQL on a fresh connection and returns each row's first column as a string.
        /// </summary>
        private string[] Consultar(string sql)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return Dapper.SqlMapper.Query<string>(em.Connection, sql).ToArray();
        }

        [Fact]
        public void BillingInDuplicatesBecomesTheSuppliersPayableInstalments()
        {
            var operacao = LancarDuplicatas(300m, ComId(new FinanceiroCentroCustoVO(), 90));
            // Before billing, the total entered is the duplicates' 300.00, and no billing counts
            // as confirmed.
            Assert.Equal(300m, OperacaoFaturamentoPagarBusiness.GetTotalLancado(operacao));
            Assert.False(OperacaoFaturamentoPagarBusiness.HasFaturamentoConfirmado(operacao));

            Faturar(operacao);

            // Expects one contract for supplier 90, worth 300.00, in 2 instalments. CONCAT prints
            // the numeric columns with two decimals, hence 2.00. {0:0} writes the operation id
            // with no decimal places.
            Assert.Equal(new[] { "90|300.00|2.00" }, Consultar(string.Format("SELECT CONCAT(C.cPessoa, '|', C.ValorTotal, '|', C.QuantidadeParcelas) FROM " + Contratos, operacao.Id)));
            // One open payable instalment for each instalment entered, due when it was entered due
            var parcelas = Consultar(string.Format("SELECT CONCAT(P.ValorRestante, '|', DATE(P.DataVencimento)) FROM TbFin_DocumentoParcelaPagar P " +
                "INNER JOIN TbOpr_OperacaoPagamento OP ON OP.cOperacaoPagamento = P.cOperacaoPagamento AND OP.cEmpresa = P.cEmpresa " +
                "WHERE OP.cOperacao = {0:0} ORDER BY P.DataVencimento", operacao.Id));
            // Both lists are ordered by due date, so comparing them matches value and due date
            // instalment by instalment.
            Assert.Equal(Consultar(string.Format("SELECT CONCAT(Valor, '|', DATE(Vencimento)) FROM TbOpr_OperacaoFaturamentoParcela WHERE cOperacao = {0:0} ORDER BY Vencimento", operacao.Id)), parcelas);
            Assert.Equal(new[] { "150.00", "150.00" }, parcelas.Select(x => x.Split('|')[0]));
            // The page refuses to bill an operation a second time
            Assert.True(OperacaoFaturamentoPagarBusiness.HasFaturamentoConfirmado(operacao));
        }

        [Fact]
        public void PixEnteredCountsInTheTotalEntered()
        {
            var operacao = LancarDuplicatas(300m, ComId(new FinanceiroCentroCustoVO(), 90));
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // A second billing row on the same operation, typed Pix but on the same payment
                // term 90, is enough to raise the total entered.
                em.Save(new OperacaoFaturamentoPagarVO
                {
                    Operacao = operacao,
                    FormaPagamento = EntityUtils.GetEntityByKeys<FinanceiroFormaPagamentoVO>(new FinanceiroFormaPagamentoVO(), "90"),
                    CentroCusto = ComId(new FinanceiroCentroCustoVO(), 90),
                    QtdParcelas = 1,
                    ValorPago = 50m,
                    ValorFatura = 50m,
                    Emissao = new DateTime(2026, 12, 1),
                    Tipo = FaturamentoTipoEnum.Pix
                });
                em.CommitTransaction();
            }

            // 300.00 in duplicates and 50.00 in Pix
            Assert.Equal(350m, OperacaoFaturamentoPagarBusiness.GetTotalLancado(operacao));
        }

        [Fact]
        public void BillingWithoutCostCentreIsRefusedAndWritesNoPayable()
        {
            // With no cost centre the billing is still saved, but its confirmation must fail.
            var operacao = LancarDuplicatas(300m, null);

            // Assert.Throws demands exactly the Exception type, not a subclass.
            var erro = Assert.Throws<Exception>(() => Faturar(operacao));

            Assert.Equal("Centro de custo inválido para esta forma de pagamento.", erro.Message);
            // Nothing reached the payable tables, because Faturar rolled its transaction back.
            Assert.Empty(Consultar(string.Format("SELECT C.cDocumentoContratoPagar FROM " + Contratos, operacao.Id)));
            Assert.False(OperacaoFaturamentoPagarBusiness.HasFaturamentoConfirmado(operacao));
        }

        [Fact]
        public void InstalmentsFallDueAfterThePaymentTermsGraceDays()
        {
            // 2 x 30 days with 10 days of grace, billed on 1 December
            fixture.Executar("INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, Compra, Carencia) " +
                "VALUES (91, 4, '2X 30 DIAS CARENCIA 10', 2, 30, 1, 10)");
            var formaPagamento = EntityUtils.GetEntityByKeys<FinanceiroFormaPagamentoVO>(new FinanceiroFormaPagamentoVO(), "91");

            // The first instalment falls 40 days after the billing day: 30 between instalments
            // plus 10 of grace. The second falls 30 days after the first.
            var parcelas = FinanceiroBusiness.GetParcelasGeneric(formaPagamento, 300m, new DateTime(2026, 12, 1));

            Assert.Equal(new[] { new DateTime(2027, 1, 10), new DateTime(2027, 2, 9) }, parcelas.Select(x => x.Vencimento));
        }
    }
}
