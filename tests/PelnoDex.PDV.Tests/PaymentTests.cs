using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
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

            Assert.Equal(50m, cartao.Valor);
            Assert.Equal(25m, dinheiro.Valor);
            Assert.Equal(30m, dinheiro.ValorIntegral);

            Terminal.ConcluirNfce(venda);
            var xml = NfeBusiness.GetNFe(venda).XmlProcessoNFe;
            Assert.Contains("<tPag>03</tPag><vPag>50.00</vPag>", xml);
            Assert.Contains("<cAut>123456</cAut>", xml);
            Assert.Contains("<tPag>01</tPag><vPag>30.00</vPag>", xml);
            Assert.Contains("<vTroco>5.00</vTroco>", xml);
            Assert.Contains("<cStat>100</cStat>", xml);
        }
    }
}
