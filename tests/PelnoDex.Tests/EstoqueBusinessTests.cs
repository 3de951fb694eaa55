using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Estoque;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Xunit;

namespace PelnoDex.Tests
{
    [Collection("Business")]
    public class EstoqueBusinessTests
    {
        private readonly BusinessFixture fixture;

        public EstoqueBusinessTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        private decimal Estoque(string coluna)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(ConfigurationEnvironment.Configurations[BusinessFixture.Database]))
                return System.Convert.ToDecimal(Dapper.SqlMapper.ExecuteScalar(em.Connection, "SELECT " + coluna + " FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 50"));
        }

        [Fact]
        public void SaleLowersTheStockOfThePackagingButNotTheCancelledOneNorTheCancelledItem()
        {
            fixture.Execute(
                "DELETE FROM TbCad_ProdutoEstoque", "DELETE FROM TbCad_ProdutoEmbalagem", "DELETE FROM TbOpr_EntradaEstoque",
                "DELETE FROM TbOpr_Venda", "DELETE FROM TbOpr_AtendimentoItem",
                // A box of 6 (factor 100%) with its stock row, 10 boxes entered
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, QtdeEmbalagem, Fator) VALUES (50, 6, 100)",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa) VALUES (50, 1)",
                "INSERT INTO TbOpr_EntradaEstoque (cEntradaEstoque, cEmpresa, cProdutoEmbalagem, Quantidade, DataHora) VALUES (1, 1, 50, 10, '2026-11-02 08:00:00')",
                // Sale 1 sold 3 boxes and had a cancelled item of 1; sale 2 (cancelled) had 2
                "INSERT INTO TbOpr_Venda (cVenda, cEmpresa, cAtendimento, Estado) VALUES (1, 1, 100, 0), (2, 1, 200, 10)",
                "INSERT INTO TbOpr_AtendimentoItem (cAtendimentoItem, cAtendimento, cEmpresa, cProdutoEmbalagem, Quantidade, Estado) VALUES (1, 100, 1, 50, 3, 0), (2, 100, 1, 50, 1, 1), (3, 200, 1, 50, 2, 0)");

            var empresa = new EmpresaVO();
            empresa.SetEntityId(1d);
            using (var em = EntityManagerHelper.CreateEntityManager(ConfigurationEnvironment.Configurations[BusinessFixture.Database]))
            {
                em.BeginTransaction();
                EstoqueBusiness.ExecuteProcedureCalcularEstoque(em, empresa, 1d, new double?[] { 50 },
                    new[] { TipoOperacaoEstoqueEnum.EntradaEstoque, TipoOperacaoEstoqueEnum.Vendas }, null, null);
                em.CommitTransaction();
            }

            Assert.Equal(60m, Estoque("EntradaEstoque"));
            Assert.Equal(18m, Estoque("Vendas"));
            Assert.Equal(42m, Estoque("EstoqueAtual"));
        }
    }
}
