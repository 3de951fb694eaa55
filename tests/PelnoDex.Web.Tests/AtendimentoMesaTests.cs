/*
 * Drives the table-service business calls directly against the database of the shared Financeiro
 * fixture. The constructor seeds the rows the tests need: a waiter, table 7, one product packaging
 * with a stock of 10 and a price of 32.50, a price table and a kitchen comanda printer. It also
 * points user 1's attendant preference at that waiter. Adicionar runs the add-item path inside its
 * own transaction, Enviar runs the send path, and Itens reads back each item of the table's
 * service together with the service total. A test must call Adicionar before Enviar, because
 * sending works on the order that the add step opened.
 */
using System;
using System.Collections.Generic;
using PelnoDex.Business.Operacoes.Atendimento.Mesa;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Xunit;
using static PelnoDex.Web.Tests.ContaBancariaTests;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A table's order as FrmAtendimentoMesa takes it: the waiter adds a product to the table (its
    /// open service and his open order), then sends the order, which validates its items, totals the
    /// service and queues the kitchen ticket on the product's comanda printer; past the stock, refused.
    /// </summary>
    [Collection("Financeiro")]
    public class AtendimentoMesaTests
    {
        /// <summary>
        /// One instance of the Financeiro collection fixture is shared by every test class in that
        /// collection, since xUnit collection fixtures are shared that way; its Executar, Consultar
        /// and Preferencias reach the database.
        /// </summary>
        private readonly FinanceiroFixture fixture;
        /// <summary>
        /// Company 1 and user 1 are bare value objects with only their ids set; ComId comes in
        /// through the static import of ContaBancariaTests.
        /// </summary>
        private static readonly EmpresaVO Empresa = ComId(new EmpresaVO(), 1);
        private static readonly UsuarioVO Usuario = ComId(new UsuarioVO(), 1);

        public AtendimentoMesaTests(FinanceiroFixture fixture)
        {
            this.fixture = fixture;
            // This runs before every test, because xUnit builds a new instance of the class for
            // each test. INSERT IGNORE leaves rows that already exist untouched, so repeated runs
            // don't fail on duplicate keys. The preference rows are instead deleted and
            // reinserted, so user 1 ends with exactly one AtendimentoVendedor value, '5', the
            // seller seeded above.
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (4, 'PEDRO GARCOM', '52998224725', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (4)",
                "INSERT IGNORE INTO TbCad_Vendedor (cVendedor, cEmpresa, cPessoa, cUsuario) VALUES (5, 1, 4, 1)",
                "INSERT IGNORE INTO TbCad_Comanda (cComanda, cEmpresa, Descricao, Numero) VALUES (7, 1, 'MESA 7', '7')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao) VALUES (10, 'PORCAO DE FRITAS')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, Ean, QtdeEmbalagem, Fator) VALUES (100, 10, 'PORCAO DE FRITAS', '7890000000100', 1, 100)",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueAtual) VALUES (100, 1, 10)",
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "INSERT IGNORE INTO TbCad_FormacaoPreco (cTabelaPreco, cProdutoEmbalagem, PrecoVenda) VALUES (1, 100, 32.50)",
                "INSERT IGNORE INTO TbCad_ImpressoraComanda (cImpressoraComanda, cEmpresa, Descricao, Caminho) VALUES (3, 1, 'COZINHA', '/tmp/cozinha')",
                "INSERT IGNORE INTO TbCad_ImpressoraComandaProduto (cImpressoraComanda, cProdutoEmbalagem, IsRespeitarPontoVenda) VALUES (3, 100, 0)",
                // The waiter is the user's attendant in the user's service preferences
                "DELETE FROM TbCad_UsuarioParametroConfig WHERE cUsuario = 1",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, '5' FROM TbSys_UsuarioParametro WHERE `Key` = 'AtendimentoVendedor'");
            // Consumer client 2 and price table 1 are set as preferences; table 1 carries the
            // 32.50 price, so two portions come to 65.00.
            fixture.Preferencias(new Dictionary<string, string> { ["ClienteConsumidorGeral"] = "2", ["TabelaPrecoPadrao"] = "1" });
        }

        /// <summary>The page's product added to the table (btnAdicionar).</summary>
        private static void Adicionar(decimal quantidade)
        {
            // The item gets its own entity manager and transaction, so it is committed before
            // Itens queries the tables.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                try
                {
                    // Each lookup feeds the next: the table's service for seller 5, then the
                    // seller's order on that service, which the item call receives as
                    // atendimentoMesaPedido together with the seller, table and packaging ids.
                    var comanda = GourmetBusiness.GetComanda(7);
                    var vendedor = ComId(new VendedorVO(), 5);
                    var produtoEmbalagem = GourmetBusiness.GetProdutoEmbalagem(em, 100);
                    var atendimento = GourmetBusiness.GetAtendimento(em, Empresa, Usuario, vendedor, comanda, true);
                    var atendimentoMesa = GourmetBusiness.GetAtendimentoMesaPedido(em, Empresa, Usuario, vendedor, atendimento, null, false, true);
                    var erro = GourmetBusiness.IncluirAtedimentoItem(em, Empresa, vendedor.Id.Value, comanda.Id.Value, produtoEmbalagem.Id.Value, quantidade, false, atendimentoMesaPedido: atendimentoMesa);
                    // IncluirAtedimentoItem reports failure in the third element of its tuple
                    // instead of throwing. Rethrowing it sends control to the catch, which rolls
                    // back, so a refused item such as 20 portions against a stock of 10 leaves no
                    // rows behind.
                    if (erro.Item3 != null)
                        throw erro.Item3;
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>The page's order sent (btnEnviarAtendimentoMesa).</summary>
        private static void Enviar()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // The table and seller are loaded by primary key from the rows the constructor
                // seeded.
                var comanda = EntityUtils.NewLoadedByPrimaryKey<ComandaVO>("7");
                var vendedor = EntityUtils.NewLoadedByPrimaryKey<VendedorVO>("5");
                var usuario = GourmetBusiness.GetUsuarioLogado(em, 1, 5);
                var error = GourmetBusiness.EnviarAtendimentoMesa(em, Empresa, comanda, vendedor, usuario);
                // EnviarAtendimentoMesa returns its failure as an exception object instead of
                // throwing; wrapping the message in a plain Exception surfaces it to the test.
                if (error != null)
                    throw new Exception(error.Message);
            }
        }

        /// <summary>
        /// Gives one line per item of table 7's services, with the fields joined by '|': item
        /// quantity, item state, item net total, then the service's net total.
        /// </summary>
        private string[] Itens() => fixture.Consultar("SELECT I.Quantidade, I.Estado, I.ValorTotalLiquido, A.ValorTotalLiquido FROM TbOpr_AtendimentoItem I " +
            "INNER JOIN TbOpr_Atendimento A ON A.cAtendimento = I.cAtendimento WHERE A.cComanda = 7");

        [Fact]
        public void PedidoDaMesaEnviadoValidaOsItensTotalizaEImprimeNaCozinha()
        {
            // Before sending, 2 × 32.50 gives the item 65.00, its state is 2 and the service total
            // is still 0.00.
            Adicionar(2m);
            Assert.Equal(new[] { "2.0000|2|65.00|0.00" }, Itens());

            Enviar();

            // After sending, the item's state becomes 0 and the service total takes the item's
            // 65.00. The order is flagged as sent, and one pending print is queued on printer 3,
            // the printer the constructor tied to packaging 100.
            Assert.Equal(new[] { "2.0000|0|65.00|65.00" }, Itens());
            Assert.Equal(new[] { "True" }, fixture.Consultar("SELECT IsEnviado FROM TbCad_AtendimentoMesaPedido"));
            Assert.Equal(new[] { "3" }, fixture.Consultar("SELECT cImpressoraComanda FROM TbOpr_ImpressaoPendenteComanda"));
        }

        [Fact]
        public void ProdutoAlemDoEstoqueERecusado()
        {
            // Twenty portions exceed the seeded stock of 10, and the error reaches the test
            // through Adicionar's rethrow after the rollback.
            var erro = Assert.Throws<Exception>(() => Adicionar(20m));

            Assert.StartsWith("Produto [100 - PORCAO DE FRITAS] sem estoque.", erro.Message);
        }
    }
}
