/*
 * Runs a purchase order through the business calls its page makes. The order is started for
 * supplier 90, items are saved directly, the totals are recomputed from the saved items and
 * stored, and the state is moved to waiting. The second test shows that a fresh order counts no
 * products and stays open. xUnit builds a new instance per test, so the constructor calls
 * CompraEstoqueFaturamento.Semear with the shared fixture before every test.
 */
using System;
using PelnoDex.Business.Operacoes.Compra;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Enums.Compra;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A purchase order through the calls of its page (FrmPedidoCompraOperacao): the order is
    /// started for the supplier, items are added, the totals recalculated, and the order is
    /// concluded to wait for the goods; an order with no products can't be concluded.
    /// </summary>
    [Collection("NotaFiscal")]
    public class PedidoCompraTests
    {
        private readonly NotaFiscalFixture fixture;

        public PedidoCompraTests(NotaFiscalFixture fixture)
        {
            this.fixture = fixture;
            // Runs once per test, so whatever it writes has to tolerate rows left by an earlier
            // run.
            CompraEstoqueFaturamento.Semear(fixture);
        }

        /// <summary>
        /// Sets the key and returns the same entity so it fits inside an object initializer.
        /// </summary>
        private static T ComId<T>(T entity, double id) where T : PelnoDexEntity
        {
            entity.SetEntityId(id);
            return entity;
        }

        /// <summary>
        /// As btnIniciarPedidoCompra_Click.
        /// </summary>
        private static PedidoCompraVO Iniciar()
        {
            // Company 1, user 1 and supplier 90, with an emission date and a later forecast date.
            return PedidoCompraBusiness.IniciarPedidoCompra(new PedidoCompraArgs
            {
                Empresa = ComId(new EmpresaVO(), 1),
                Usuario = ComId(new UsuarioVO(), 1),
                Fornecedor = ComId(new FornecedorVO(), 90),
                DataEmissao = new DateTime(2026, 12, 1),
                DataPrevisao = new DateTime(2026, 12, 15)
            });
        }

        /// <summary>
        /// As btnConfirmarProduto_Click: the item of the packaging with its quantity and prices.
        /// </summary>
        private static void IncluirItem(PedidoCompraVO pedido, decimal quantidade, decimal preco, decimal desconto)
        {
            // Each item is saved and committed in its own transaction, so the reload and the sums
            // below see it.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // The derived values: 10 x 25.90 gives gross and net 259.00 with a unit net of
                // 25.90. 5 x 25.90 less 4.50 gives gross 129.50, net 125.00 and a unit net of
                // 25.00. The quantity must not be zero, because the unit net divides by it.
                var item = new PedidoCompraItemVO
                {
                    PedidoCompra = pedido,
                    ProdutoEmbalagem = ComId(new ProdutoEmbalagemVO(), 90),
                    Unidade = ComId(new ProdutoUnidadeVO(), 90),
                    Ncm = "00",
                    Descricao = "ARROZ TIPO 1",
                    Ean = "7891234567895",
                    Quantidade = quantidade,
                    ValorUnitarioBruto = preco,
                    DescontoProdutoValor = desconto,
                    ValorTotalBruto = preco * quantidade,
                    ValorTotalLiquido = preco * quantidade - desconto,
                    ValorUnitarioLiquido = (preco * quantidade - desconto) / quantidade,
                    Persisted = true
                };
                em.Save(item);
                em.CommitTransaction();
            }
        }

        [Fact]
        public void OrderWithItemsIsConcludedToWaitForTheGoods()
        {
            var pedido = Iniciar();
            IncluirItem(pedido, 10, 25.90m, 0);
            IncluirItem(pedido, 5, 25.90m, 4.50m);

            // As SavePedidoCompra and btnConcluir: the totals of the items, then the state
            pedido = EntityUtils.GetEntityByKeys<PedidoCompraVO>(pedido, pedido.PrimaryKey);
            // Gross total: 259.00 + 129.50 = 388.50.
            pedido.ValorTotalBruto = PedidoCompraBusiness.GetValorTotalBrutoNormal(pedido);
            // Net total: 259.00 + 125.00 = 384.00.
            pedido.ValorTotalLiquido = PedidoCompraBusiness.GetValorTotalLiquidoNormal(pedido);
            // Only the second item has a discount, so the total is 4.50.
            pedido.DescontoProdutoValor = PedidoCompraBusiness.GetTotalDescontoNormal(pedido);
            // Stores the recomputed totals before the state changes.
            EntityUtils.SaveSingleOperation(pedido);

            // Two items saved, so two products are counted.
            Assert.Equal(2, PedidoCompraBusiness.GetCountProdutos(pedido));
            pedido.Estado = PedidoCompraEstadoEnum.EmEspera;
            // The save is given Estado alone, after the totals were stored by the save above.
            EntityUtils.SaveSingleOperation(pedido, () => pedido.Estado);

            // Reloaded into a new object so the assertions check stored values, not the in-memory
            // order.
            var gravado = EntityUtils.GetEntityByKeys<PedidoCompraVO>(new PedidoCompraVO(), pedido.PrimaryKey);
            Assert.Equal(PedidoCompraEstadoEnum.EmEspera, gravado.Estado);
            Assert.Equal(388.50m, gravado.ValorTotalBruto);
            Assert.Equal(384.00m, gravado.ValorTotalLiquido);
            Assert.Equal(4.50m, gravado.DescontoProdutoValor);
            // Item quantities summed: 10 + 5 = 15.
            Assert.Equal(15m, PedidoCompraBusiness.GetCountQuantidadeItemsNormal(pedido));
        }

        [Fact]
        public void OrderWithoutProductsCountsNoneSoItIsNotConcluded()
        {
            var pedido = Iniciar();

            // The page refuses to conclude an order whose product count is zero
            Assert.Equal(0, PedidoCompraBusiness.GetCountProdutos(pedido));
            // Read back from the database, the fresh order is still Aberto.
            Assert.Equal(PedidoCompraEstadoEnum.Aberto, EntityUtils.GetEntityByKeys<PedidoCompraVO>(new PedidoCompraVO(), pedido.PrimaryKey).Estado);
        }
    }
}
