using PelnoDex.Business.Preferencias;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// What the purchase, stock and billing pages read, in the ERP web tests' database: a
    /// supplier (person 90) and a product (90) sold by the unit in whole quantities (packaging 90).
    /// </summary>
    public static class CompraEstoqueFaturamento
    {
        public static void Semear(NotaFiscalFixture fixture)
        {
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES (90, 'ATACADO NORTE LTDA', '33444555000172', '', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (90)",
                "INSERT IGNORE INTO TbCad_Fornecedor (cFornecedor, cPessoa) VALUES (90, 90)",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (90, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) " +
                "VALUES (90, 'ARROZ TIPO 1', 'ARROZ TIPO 1', '10063021', 1, 90)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) " +
                "VALUES (90, 90, '7891234567895', 90, 1, 100, 0)");

            // The companies and their preferences, as the site loads them when it starts
            PreferenciaBusiness.InitParametros();
        }
    }
}
