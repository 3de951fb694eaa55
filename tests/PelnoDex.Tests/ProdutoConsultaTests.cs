/*
 * Seeds one product with one packaging, a sale price in price table 1 and a storage-place
 * preference for company 1, then reads it back through two query types filtered on packaging 600.
 * The view test selects only the packaging id and the preference's location, while the search-row
 * test loads the row with no column list and checks its price and its empty item.
 */
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Xunit;

namespace PelnoDex.Tests
{
    /// <summary>
    /// The product query view (made by the updater) over one packaging priced in table 1 with a
    /// storage place in company 1.
    /// </summary>
    [Collection("Business")]
    public class ProdutoConsultaTests
    {
        private readonly BusinessFixture fixture;

        public ProdutoConsultaTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
            // INSERT IGNORE keeps these seeds repeatable, because xUnit builds a new instance and
            // reruns this constructor for every test, and rows whose keys already exist are
            // skipped instead of failing. The order follows the references: user, price table,
            // unit and product come before the packaging, and the price adjustment and user come
            // before the price formation row that names them.
            fixture.Execute("INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, Ativo) VALUES (1, 'Caixa', 'caixa', '', 1)",
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco) VALUES (1)",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Sigla) VALUES (600, 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao) VALUES (600, 'ARROZ 5KG')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, cProdutoUnidade, QtdeEmbalagem) VALUES (600, 600, 600, 1)",
                "INSERT IGNORE INTO TbOpr_ReajustePreco (cReajustePreco, cEmpresa) VALUES (600, 1)",
                "INSERT IGNORE INTO TbCad_FormacaoPreco (cTabelaPreco, cProdutoEmbalagem, cReajustePreco, cUsuarioUltimaAlteracao, PrecoVenda) VALUES (1, 600, 600, 1, 25.9)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagemPreferencia (cProdutoEmbalagem, cEmpresa, cUsuario, Localizacao) VALUES (600, 1, 1, 'CORREDOR 3')");
        }

        [Fact]
        public void ViewJoinsThePreferenceOfItsPackaging()
        {
            var consulta = new ProdutoConsultaVW();

            // Only the two listed expressions are selected. Single fails the test if the filter on
            // packaging 600 matches no row or more than one.
            var produto = consulta.GetAll(ExpressionList.New<object>(() => consulta.ProdutoEmbalagem.Id, () => consulta.ProdutoEmbalagemPreferencia.Localizacao),
                DetachedCriteria.New(() => consulta.ProdutoEmbalagem.Id == 600)).Single();

            Assert.Equal("CORREDOR 3", produto.ProdutoEmbalagemPreferencia.Localizacao);
        }

        [Fact]
        public void SearchRowLoadsWithoutTheItemTheApplicationFills()
        {
            var pesquisa = new ProdutoPesquisaAtendimentoVC();

            // No column list is passed here. The price checked below is the 25.9 seeded in the
            // price formation row for table 1.
            var produto = pesquisa.GetAll(DetachedCriteria.New(() => pesquisa.ProdutoEmbalagem.Id == 600)).Single();

            Assert.Equal(25.9m, produto.PrecoVenda);
            Assert.Null(produto.AtendimentoItem);
        }
    }
}
