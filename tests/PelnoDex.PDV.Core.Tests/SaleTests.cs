/*
 * These tests drive sales on register 1 through VendaBusiness and the financial, product,
 * attendance and NFC-e business classes, using a shared set of helpers. AbrirRegistradora opens
 * the register, IniciarVenda starts a sale, VenderArroz adds product 10, and VendaPaga subtotals
 * the sale and pays it in cash. Most facts call AbrirRegistradora first. Each write goes through
 * an entity manager from PdvFixture.NewEm, between BeginTransaction and CommitTransaction. The
 * classes in the "pdv" collection share one database, so facts that seed promotion rows delete
 * them afterwards.
 */
using System;
using System.Linq;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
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
            // Opens the register only when operator 1 has no opening yet, so each fact can call
            // this and the register is opened at most once across the collection.
            if (FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(VendedorBusiness.GetOperadorById(1), null))
                return;

            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                FinanceiroRegistradoraMovimentoBusiness.EfetuarAbertura(em, VendedorBusiness.GetOperadorById(1), 0, "127.0.0.1", "pdv");
                em.CommitTransaction();
            }
        }

        /// <summary>
        /// Model 65, series 1, serial PDV001, today's date, operator 1 and consumer client 1. The
        /// returned VendaVO is what the other helpers and VendaBusiness calls take.
        /// </summary>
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

        /// <summary>
        /// Product 10 is looked up by code, and its table price times the quantity is the line
        /// total. CancelAnItem's remaining total of 25 for one unit implies 25 a unit, so 2 units
        /// give 50.
        /// </summary>
        internal static int VenderArroz(VendaVO venda, decimal quantidade)
        {
            var produto = ProdutoBusiness.GetProdutoByCodigo(10, 1);
            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                // The returned item value is what CancelarVendaItem takes in CancelAnItem.
                var item = VendaBusiness.IncluirVendaItem(em, venda, new IncluirVendaItemBusinessArgs
                {
                    Produto = produto,
                    Descricao = produto.Descricao,
                    Unidade = produto.Unidade,
                    Preco = produto.PrecoTabela,
                    Quantidade = quantidade,
                    PrecoTotal = produto.PrecoTabela * quantidade
                });
                // The commit comes before the return so the item is stored when the caller reads
                // totals.
                em.CommitTransaction();
                return item;
            }
        }

        /// <summary>
        /// An open sale of the given quantity of rice, subtotalled, paid in cash with the given amount.
        /// </summary>
        internal static VendaVO VendaPaga(decimal quantidade, decimal devido, decimal entregue)
        {
            var venda = IniciarVenda();
            VenderArroz(venda, quantidade);
            // All three amounts are zero, so the payment is measured against the full gross total.
            VendaBusiness.SubTotalizarVenda(venda, 0m, 0m, 0m);
            using (var em = PdvFixture.NewEm())
            {
                em.BeginTransaction();
                // One instalment of payment form 1, with change given in that form's own payment
                // means. devido is the document value and entregue the amount handed over.
                VendaBusiness.IncluirVendaPagamento(new IncluiVendaPagamentoBusinessArgs
                {
                    EntityManager = em,
                    Venda = venda,
                    ValorDocumento = devido,
                    ValorPagamento = entregue,
                    QuantidadeParcelas = 1,
                    FormaPagamento = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoById(1),
                    MeioPagamentoTroco = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoById(1).MeioPagamento,
                    ClienteConsumidorId = 1
                });
                em.CommitTransaction();
            }

            return venda;
        }

        [Fact]
        public void SaleWithDiscountAndCashChange()
        {
            // Two units at 25 are 50 gross. A discount of 5 makes 45 due, 50 is handed over, and 5
            // is due back as change.
            AbrirRegistradora();
            var venda = IniciarVenda();
            VenderArroz(venda, 2);

            // The first amount is the discount value, as the finalized sale's DescontoValor of 5
            // shows.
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
                // Change is the payment's full value minus the part applied to the sale: 50 - 45 =
                // 5.
                Assert.Equal(5m, pagamento.ValorIntegral - pagamento.Valor);
            }

            VendaBusiness.FinalizarVenda(venda);

            var finalizada = VendaBusiness.GetVendaPorId(venda.Id.Value);
            // Finalizing closes the sale with the discounted total and the discount kept
            // separately.
            Assert.Equal(VendaEstadoEnum.Fechada, finalizada.Estado);
            Assert.Equal(45m, finalizada.ValorTotal);
            Assert.Equal(5m, finalizada.DescontoValor);
        }

        [Fact]
        public void NoFinishWhilePaymentShort()
        {
            AbrirRegistradora();
            // Two units make 50, but only 30 is paid and handed over, leaving the sale 20 short.
            var venda = VendaPaga(2, 30m, 30m);

            // Finalizing a short sale throws, and the reread sale is still open, so nothing was
            // closed partway.
            Assert.Throws<InvalidOperationException>(() => VendaBusiness.FinalizarVenda(venda));
            Assert.Equal(VendaEstadoEnum.Aberta, VendaBusiness.GetVendaPorId(venda.Id.Value).Estado);
        }

        [Fact]
        public void CancelAnItem()
        {
            AbrirRegistradora();
            var venda = IniciarVenda();
            VenderArroz(venda, 1);
            // Only the second item, of 3 units, is kept to be cancelled. The first item, of 1
            // unit, stays.
            var item = VenderArroz(venda, 3);

            // "SUPERVISOR" is passed as the one authorising the cancellation.
            VendaBusiness.CancelarVendaItem(venda, item, "SUPERVISOR");

            // Only the 1-unit line counts toward the gross total after cancelling, so the total is
            // 25.
            Assert.Equal(25m, VendaBusiness.GetValorTotalBruto(PdvFixture.NewEm(), venda));
        }

        [Fact]
        public void ScanntechItemsCarryTheirItemsType()
        {
            // Rice in a pack promotion of type 2 whose item (3 units a pack) is of type 1.
            PdvFixture.Run("INSERT INTO TbCad_PromocaoScan (cPromocao, PromocaoId, Titulo, Descricao, Tipo, Preco, Desconto, LimitePorVenda) VALUES (1, 900, 'LEVE 3', 'LEVE 3 PAGUE 2', 2, 50, 25, 1)",
                "INSERT INTO TbCad_PromocaoScanItem (cPromocao, cPromocaoItem, Tipo, Quantidade) VALUES (1, 1, 1, 3)",
                "INSERT INTO TbCad_PromocaoScanProd (cPromocao, cPromocaoItem, cProduto) VALUES (1, 1, 10)");
            // The promotion rows are removed in finally even if an assertion fails, so later facts
            // in the collection never see the promotion.
            try
            {
                AbrirRegistradora();
                var venda = IniciarVenda();
                // Three units match the promotion item's quantity of 3.
                VenderArroz(venda, 3);

                // Single also proves that exactly one sale item is tied to the promotion.
                var item = VendaBusiness.GetVendaItemPromocaoScanntechCollection(venda).Single();
                // The promotion's own type (2) and its item's type (1) are read separately and
                // must not be confused.
                Assert.Equal(2, (int)item.ScanntechPromocaoTipo);
                Assert.Equal(1, (int)item.ScanntechPromocaoItemTipo);
            }
            finally
            {
                // Product links go first, then items, then the promotion, child rows before their
                // parents.
                PdvFixture.Run("DELETE FROM TbCad_PromocaoScanProd", "DELETE FROM TbCad_PromocaoScanItem", "DELETE FROM TbCad_PromocaoScan");
            }
        }

        [Fact]
        public void ProductFoundByALetteredReference()
        {
            // INSERT IGNORE lets the fact run again without failing on the existing reference.
            PdvFixture.Run("INSERT IGNORE INTO TbCad_ProdutoReferencia (cProduto, Referencia) VALUES (10, 'ARZ-5KG')");

            // A reference with letters and a dash still finds product 10.
            var achados = ProdutoBusiness.GetProdutosByReferencia(PdvFixture.NewEm(), "ARZ-5KG", 1);
            Assert.Equal(10, achados.Single().Id);

            // A code that is no id, barcode or reference finds nothing.
            Assert.Empty(ProdutoBusiness.GetProdutosByReferencia(PdvFixture.NewEm(), "XYZ-1", 1));
        }

        [Fact]
        public void CancelASale()
        {
            AbrirRegistradora();
            // One unit paid exactly, so FinalizarVenda succeeds before the cancellation.
            var venda = VendaPaga(1, 25m, 25m);
            VendaBusiness.FinalizarVenda(venda);

            // "SUPERVISOR" authorises, and "Desistência" is the reason stored on the sale.
            VendaBusiness.CancelarVenda(venda, "SUPERVISOR", "Desistência");

            var cancelada = VendaBusiness.GetVendaPorId(venda.Id.Value);
            Assert.Equal(VendaEstadoEnum.Cancelada, cancelada.Estado);
            Assert.Equal("Desistência", cancelada.MotivoCancelamento);
        }

        [Fact]
        public void NfceNumbersFollowEachOther()
        {
            AbrirRegistradora();
            var primeira = VendaPaga(1, 25m, 25m);
            VendaBusiness.FinalizarVenda(primeira);
            // Each NFC-e is started only after its sale is finalized.
            var nfe1 = NfeBusiness.IniciarNFe(primeira);

            var segunda = VendaPaga(1, 25m, 25m);
            VendaBusiness.FinalizarVenda(segunda);
            var nfe2 = NfeBusiness.IniciarNFe(segunda);

            // NumeroNf is a string, so it is parsed before comparing. The second number must be
            // exactly one past the first.
            Assert.Equal(double.Parse(nfe1.NumeroNf) + 1, double.Parse(nfe2.NumeroNf));
            // The last NFC-e number the business reports is the second note's.
            Assert.Equal(nfe2.NumeroNf, NfeBusiness.GetNfceUltimoNumero().ToString());
        }

        [Fact]
        public void DroppingASalesBillingsKeepsThoseOfAnotherOrderType()
        {
            // Attendance 77 gets a billing and an instalment for each of types 0 and 1.
            PdvFixture.Run(
                "INSERT INTO TbOpr_AtendimentoFaturamTemp (cAtendimentoFaturamento, cAtendimento, Tipo, Valor) VALUES (1, 77, 0, 10), (1, 77, 1, 10)",
                "INSERT INTO TbOpr_AtendimentoFatParcTemp (cAtendimentoFaturamentoParcela, cAtendimentoFaturamento, cAtendimento, Tipo, Valor) VALUES (1, 1, 77, 0, 10), (1, 1, 77, 1, 10)");

            // A sale from order 77 of the sale type drops the billing of that type only.
            AtendimentoBusiness.ExcluirAtendimentoFaturamentos(new VendaVO { PreVendaId = 77, Tipo = VendaTipoEnum.Venda });

            // Only one instalment of attendance 77 must remain.
            var restantes = PdvFixture.NewEm().GetDataTable("SELECT Tipo FROM TbOpr_AtendimentoFatParcTemp WHERE cAtendimento = 77");
            // The row that is left is the one whose Tipo is PreVendaTipoEnum.PreVenda's value.
            Assert.Equal((int)PreVendaTipoEnum.PreVenda, Convert.ToInt32(restantes.Rows.Cast<System.Data.DataRow>().Single()["Tipo"]));
        }

        [Fact]
        public void AnNfceOfAnotherNumberIsNotTheSales()
        {
            // No database work is involved: the sale's number is numeric, while the note's is a
            // string.
            var venda = new VendaVO { Modelo = "65", Serie = "1", NumeroNf = 100 };

            // A note with the same model, series and number passes without throwing.
            NfeBusiness.ChecarSeNFePercenteAVenda(venda, new NfeVO { Modelo = "65", Serie = "1", NumeroNf = "100" });
            // Changing only the number to 101 makes the check throw.
            Assert.Throws<InvalidOperationException>(() => NfeBusiness.ChecarSeNFePercenteAVenda(venda, new NfeVO { Modelo = "65", Serie = "1", NumeroNf = "101" }));
        }

        [Fact]
        public void ExportListHoldsTheUnsentSales()
        {
            AbrirRegistradora();
            var venda = VendaPaga(1, 25m, 25m);
            VendaBusiness.FinalizarVenda(venda);

            // A finalized sale not yet confirmed as sent is still listed as pending.
            var pendentes = VendaBusiness.GetVendasAbertasOuNaoEnviadasIds();
            Assert.Contains(venda.Id.Value, pendentes);

            // The sync loop asks for the next unsent sale after the last one it sent.
            var entidades = VendaBusiness.GetEntidadesDeVendaParaExportacao(venda.RegistradoraAbertura.Id, venda.Id - 1);
            // Passing the sale's id minus one as the last sent id makes this sale the next one
            // returned. The returned entities then include its items and payments.
            Assert.Equal(venda.Id, entidades.OfType<VendaVO>().Single().Id);
            Assert.Contains(entidades, e => e is VendaItemVO);
            Assert.Contains(entidades, e => e is VendaPagamentoVO);

            // The back-office id is set on the sale before the send is confirmed.
            venda.IdGestor = 9001;
            // The empty array is passed as the second argument, and the sale then leaves the
            // pending list.
            VendaBusiness.ConfirmarEnvioVenda(venda, new double[0]);
            Assert.DoesNotContain(venda.Id.Value, VendaBusiness.GetVendasAbertasOuNaoEnviadasIds());
        }
    }
}
