/*
 * Drives attendance business methods against the shared test database of BusinessFixture. Each
 * test deletes and reseeds its own ids, calls the method, then reads the result back with plain
 * SQL or from the return value. Atendimento builds the attendance reference the methods take,
 * always of company 1. Consultar opens an entity manager on the test database configuration just
 * long enough to run one scalar query. The last test works on objects alone, with no database.
 */
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Xunit;

namespace PelnoDex.Tests
{
    /// <summary>
    /// An attendance's items and billing rows, seeded in the test database, through the business
    /// calls the sale pages make.
    /// </summary>
    [Collection("Business")]
    public class AtendimentoBusinessTests
    {
        private readonly BusinessFixture fixture;

        public AtendimentoBusinessTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        private static AtendimentoVO Atendimento(double id)
        {
            var empresa = new EmpresaVO();
            empresa.SetEntityId(1d);
            return new AtendimentoVO { Id = id, Empresa = empresa };
        }

        private static object Consultar(string sql)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(ConfigurationEnvironment.Configurations[BusinessFixture.Database]))
                return Dapper.SqlMapper.ExecuteScalar(em.Connection, sql);
        }

        [Fact]
        public void FinalServiceDiscountGivenOnlyAsAPercentageIsSpreadOverTheServices()
        {
            // The deletes come first so a rerun on the same database starts from the same rows.
            fixture.Execute(
                "DELETE FROM TbOpr_ServicoItem WHERE cAtendimento = 700", "DELETE FROM TbOpr_Atendimento WHERE cAtendimento = 700",
                "INSERT IGNORE INTO TbCad_Servico (cServico, Descricao) VALUES (700, 'Instalação')",
                "INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa) VALUES (700, 1)",
                // Two services of 100.00 and 200.00
                "INSERT INTO TbOpr_ServicoItem (cServicoItem, cAtendimento, cEmpresa, cServico, Descricao, Quantidade, ValorTotalBruto, ValorTotalLiquido, Estado) VALUES " +
                "(701, 700, 1, 700, 'Instalação', 1, 100, 100, 0), (702, 700, 1, 700, 'Instalação', 1, 200, 200, 0)");

            var servicos = AtendimentoBusiness.GetAtendimentoServicoList(Atendimento(700));
            // 10%, with no value typed
            AtendimentoBusiness.ExecutarLogicaDescontoFinalAtendimentoServico(servicos, 10, 0);

            Assert.Equal(10m, System.Convert.ToDecimal(Consultar("SELECT DescontoValor FROM TbOpr_ServicoItem WHERE cServicoItem = 701")));
            Assert.Equal(20m, System.Convert.ToDecimal(Consultar("SELECT DescontoValor FROM TbOpr_ServicoItem WHERE cServicoItem = 702")));
            Assert.Equal(270m, System.Convert.ToDecimal(Consultar("SELECT SUM(ValorTotalLiquido) FROM TbOpr_ServicoItem WHERE cAtendimento = 700")));
        }

        [Fact]
        public void WeightOfTheItemsIsTheirProductsWeightTimesQuantityAndPackage()
        {
            fixture.Execute(
                "DELETE FROM TbOpr_AtendimentoItem WHERE cAtendimento = 710", "DELETE FROM TbCad_ProdutoEmbalagem WHERE cProdutoEmbalagem = 711",
                "DELETE FROM TbCad_Produto WHERE cProduto = 712",
                // A product weighing 0.5 sold in a box of 6, whose id is not the product's
                "INSERT INTO TbCad_Produto (cProduto, Descricao, Peso) VALUES (712, 'FARINHA 500G', 0.5)",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Ean, QtdeEmbalagem, Fator) VALUES (711, 712, '7891000007110', 6, 100)",
                "INSERT INTO TbOpr_AtendimentoItem (cAtendimentoItem, cAtendimento, cEmpresa, cProdutoEmbalagem, Quantidade, Estado) VALUES (710, 710, 1, 711, 3, 0)");

            // The package id 711 differs from the product id 712, so the weight must be reached
            // through the package. 0.5 times the 3 sold times the 6 per box gives 9; Fator 100
            // does not enter it.
            using (var em = EntityManagerHelper.CreateEntityManager(ConfigurationEnvironment.Configurations[BusinessFixture.Database]))
                Assert.Equal(9m, AtendimentoBusiness.GetPesoItems(em, Atendimento(710)));
        }

        [Fact]
        public void CashBilledKeepsItsCents()
        {
            fixture.Execute(
                "DELETE FROM TbOpr_AtendimentoFaturamento WHERE cAtendimento = 720", "DELETE FROM TbOpr_Atendimento WHERE cAtendimento = 720",
                "INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa) VALUES (720, 1)",
                // 10.40 billed in cash, confirmed
                "INSERT INTO TbOpr_AtendimentoFaturamento (cAtendimentoFaturamento, cAtendimento, cEmpresa, Tipo, ValorFatura, ValorPago, IsConfirmado) VALUES (720, 720, 1, 1, 10.40, 10.40, 1)");

            // The cash total must come back as exactly 10.40, cents included, from the confirmed
            // row.
            using (var em = EntityManagerHelper.CreateEntityManager(ConfigurationEnvironment.Configurations[BusinessFixture.Database]))
                Assert.Equal(10.40m, AtendimentoFaturamentoBusiness.GetTotalLancadoFaturaDinheiro(em, Atendimento(720), true));
        }

        [Fact]
        public void InstalmentsSplitKeepTheBillingsServiceAndProductParts()
        {
            // 10.00 billed, 5.00 of services and 5.00 of products, in three instalments
            var faturamento = new AtendimentoFaturamentoVO { ValorPago = 10m, ValorPagoServico = 5m, ValorPagoProduto = 5m };
            var parcelas = new List<AtendimentoFaturamentoParcelaVO>
            {
                new AtendimentoFaturamentoParcelaVO { Valor = 3.33m },
                new AtendimentoFaturamentoParcelaVO { Valor = 3.33m },
                new AtendimentoFaturamentoParcelaVO { Valor = 3.34m }
            };

            // The first argument is null, so the split works from the instalments and the billing
            // alone. The instalments 3.33, 3.33 and 3.34 make the 10.00 paid, and the service and
            // product parts must each total 5.00 across them, with no cent lost to rounding.
            FormaPagamentoBusiness.SerValorRateioParcela(null, parcelas, faturamento);

            Assert.Equal(5m, parcelas.Sum(p => p.ValorServico));
            Assert.Equal(5m, parcelas.Sum(p => p.ValorProduto));
        }
    }
}
