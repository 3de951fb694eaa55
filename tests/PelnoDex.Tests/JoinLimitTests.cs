using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Data.Utils;
using Xunit;

namespace PelnoDex.Tests
{
    /// <summary>
    /// A product's graph of relations joins more tables than MariaDB takes in one query.
    /// </summary>
    [Collection("Business")]
    public class JoinLimitTests
    {
        private readonly BusinessFixture fixture;

        public JoinLimitTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ProductLoadsWithTheKeysOfTheRelationsLeftUnjoined()
        {
            fixture.Execute("INSERT IGNORE INTO TbCad_EFD_NCM (cNCM) VALUES ('22021000')",
                "INSERT INTO TbCad_RegraTributaria (cRegraTributaria, cCfopEntrada) VALUES (500, 1102)",
                "INSERT INTO TbCad_Produto (cProduto, Descricao, cNCM, IdRegraTributariaUnidadeTributavel) VALUES (500, 'REFRIGERANTE 2L', '22021000', 500)");

            var produto = EntityUtils.GetEntityByKeys<ProdutoVO>(new ProdutoVO(), "500");

            Assert.Equal("REFRIGERANTE 2L", produto.Descricao);
            Assert.Equal(1102d, produto.RegraTributariaUnidadeTributavel.CfopEntrada.Id);
        }
    }
}
