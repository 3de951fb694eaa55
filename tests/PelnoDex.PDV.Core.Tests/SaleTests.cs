using System;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using Xunit;

namespace PelnoDex.PDV.Core.Tests
{
    /// <summary>
    /// Sales on register 1 through VendaBusiness, as the PDV's sale and payment panels call it.
    /// </summary>
    [Collection("pdv")]
    public class SaleTests
    {
        internal static void AbrirRegistradora()
        {
            if (FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(VendedorBusiness.GetOperadorById(1), null))
                return;

            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                FinanceiroRegistradoraMovimentoBusiness.EfetuarAbertura(em, VendedorBusiness.GetOperadorById(1), 0, "127.0.0.1", "pdv");
                em.CommitTransaction();
            }
        }

        internal static VendaVO IniciarVenda()
        {
            return VendaBusiness.IniciarVenda(new IniciarVendaBusinessArgs
            {
                NumSerie = "PDV001",
                Modelo = "65",
                Serie = "1",
                DataMovimento = DateTime.Today,
                OperadorId = 1,
                ClienteConsumidorId = 1
            });
        }

        internal static int VenderArroz(VendaVO venda, decimal quantidade)
        {
            var produto = ProdutoBusiness.GetProdutoByCodigo(10, 1);
            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                var item = VendaBusiness.IncluirVendaItem(em, venda, new IncluirVendaItemBusinessArgs
                {
                    Produto = produto,
                    Descricao = produto.Descricao,
                    Unidade = produto.Unidade,
                    Preco = produto.PrecoTabela,
                    Quantidade = quantidade,
                    PrecoTotal = produto.PrecoTabela * quantidade
                });
                em.CommitTransaction();
                return item;
            }
        }

        [Fact]
        public void SaleWithDiscountAndCashChange()
        {
            AbrirRegistradora();
            var venda = IniciarVenda();
            VenderArroz(venda, 2);

            VendaBusiness.SubTotalizarVenda(venda, 5m, 0m, 0m);

            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                var pagamento = VendaBusiness.IncluirVendaPagamento(new IncluiVendaPagamentoBusinessArgs
                {
                    EntityManager = em,
                    Venda = venda,
                    ValorDocumento = 45m,
                    ValorPagamento = 50m,
                    QuantidadeParcelas = 1,
                    FormaPagamento = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoById(1),
                    MeioPagamentoTroco = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoById(1).MeioPagamento,
                    ClienteConsumidorId = 1
                });
                em.CommitTransaction();
                Assert.Equal(5m, pagamento.ValorIntegral - pagamento.Valor);
            }

            VendaBusiness.FinalizarVenda(venda);

            var finalizada = VendaBusiness.GetVendaPorId(venda.Id.Value);
            Assert.Equal(VendaEstadoEnum.Fechada, finalizada.Estado);
            Assert.Equal(45m, finalizada.ValorTotal);
            Assert.Equal(5m, finalizada.DescontoValor);
        }
    }
}
