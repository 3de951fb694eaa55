/*
 * Pays single sales through Terminal.Pagar as the payment forms do, then checks the recorded
 * payments, the store-credit instalments, the customer check and the resulting NFC-e XML. Each
 * test opens its own sale of product 10 at 25.00 a unit and subtotals it before paying. The NFC-e
 * is concluded last, because the XML is read from the stored note.
 */
using System.Linq;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Helpers;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The payment panel's means on one sale, as its forms hand them over.
    /// </summary>
    [Collection("pdv")]
    public class PaymentTests
    {
        [Fact]
        public void CardInInstalmentsAndCashWithChangeGoIntoTheNfce()
        {
            // Three units at 25.00 make 75.00: 50 goes on the card, leaving 25 for cash.
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 3);
            VendaBusiness.SubTotalizarVenda(venda);

            // FrmPagamentoCartao: a credit card on the POS machine, in 2 instalments.
            var cartao = Terminal.Pagar(venda, 2, 50m, new PagamentoCartaoBusinessArgs
            {
                RedeCartao = FinanceiroFormaPagamentoBusiness.GetRedeCartaoSeForUnica(),
                QuantidadeParcelas = 2,
                NrAutorizacao = "123456"
            });
            // FrmPagamentoDinheiro: 30 handed over for the 25 left.
            var dinheiro = Terminal.Pagar(venda, 1, 30m);

            // The cash payment keeps 25 as its value and the 30 handed over as its full amount;
            // the 5 of change is the difference between them.
            Assert.Equal(50m, cartao.Valor);
            Assert.Equal(25m, dinheiro.Valor);
            Assert.Equal(30m, dinheiro.ValorIntegral);

            Terminal.ConcluirNfce(venda);
            var xml = NfeBusiness.GetNFe(venda).XmlProcessoNFe;
            // In the note, the card pays 50.00 with its authorisation number, and cash shows the
            // 30.00 handed over with 5.00 of change. cStat 100 marks the note as authorised.
            Assert.Contains("<tPag>03</tPag><vPag>50.00</vPag>", xml);
            Assert.Contains("<cAut>123456</cAut>", xml);
            Assert.Contains("<tPag>01</tPag><vPag>30.00</vPag>", xml);
            Assert.Contains("<vTroco>5.00</vTroco>", xml);
            Assert.Contains("<cStat>100</cStat>", xml);
        }

        [Fact]
        public void StoreCreditInTwoInstalmentsForACustomerWithinTheLimit()
        {
            var venda = Terminal.IniciarVenda();
            // Four units make 100.00, all paid on store credit.
            Terminal.Vender(venda, "10", 4);
            VendaBusiness.SubTotalizarVenda(venda);

            // FrmPagamentoPrazo: the customer's standing is checked before the term payment.
            var cliente = ClienteBusiness.GetClienteById(2);
            // Customer 2 has a limit of 500 with 100 already in open titles, so another 100 fits
            // (400 left) and no restriction comes back.
            Assert.True(ClienteHelper.ChecarSituacao(cliente, 100m, out var restricao));
            Assert.Null(restricao);
            var prazo = Terminal.Pagar(venda, 3, 100m, cliente: cliente, quantidadeParcelas: 2);

            // Payment plan 3 is two instalments 30 days apart, so 100 splits into 50 and 50, due
            // 30 and 60 days after the sale.
            var parcelas = VendaBusiness.GetVendaPagamentoParcelaCollection(prazo).OrderBy(p => p.Parcela).ToList();
            Assert.Equal(new[] { 50m, 50m }, parcelas.Select(p => p.Valor));
            Assert.Equal(venda.DataHora.Date.AddDays(30), parcelas[0].Vencimento.Date);
            Assert.Equal(venda.DataHora.Date.AddDays(60), parcelas[1].Vencimento.Date);

            Terminal.ConcluirNfce(venda);
            var xml = NfeBusiness.GetNFe(venda).XmlProcessoNFe;
            Assert.Contains("<tPag>05</tPag><vPag>100.00</vPag>", xml);
            // Customer 2's CPF from the seed rows goes into the note as the buyer.
            Assert.Contains("<CPF>15877516663</CPF>", xml);
        }

        [Fact]
        public void ACustomerWithABouncedChequeIsRefusedTermPayment()
        {
            // Customer 3 has the state 5 set by the fixture and is refused even for 10, although
            // it has no open titles.
            var cliente = ClienteBusiness.GetClienteById(3);

            Assert.False(ClienteHelper.ChecarSituacao(cliente, 10m, out var restricao));
            Assert.False(string.IsNullOrEmpty(restricao));
        }
    }
}
