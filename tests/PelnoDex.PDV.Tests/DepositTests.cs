/*
 * Pays a 50.00 sale of two units of product 10 partly by bank deposit on the payment panel and
 * partly in cash, then reads the NFC-e's XML. The deposit means, its form of payment 6 and bank
 * account 2 are seeded first so the form can find the account.
 */
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Forms.Pagamento;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui.Controls;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A bank deposit taken at the payment panel (FrmPagamentoDeposito).
    /// </summary>
    [Collection("pdv")]
    public class DepositTests
    {
        [Fact]
        public void ADepositIntoTheCompanysAccountGoesIntoTheNfce()
        {
            // INSERT IGNORE leaves rows that already exist in place.
            PdvFixture.Run("INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Deposito) VALUES (6, 'Depósito', 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, Descricao, cMeioPagamento, QtdeParcelas) VALUES (6, 'Depósito Bancário', 6, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroContaBancaria (cContaBancaria, Descricao, Agencia) VALUES (2, 'CONTA MOVIMENTO', '0001')");
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 2);
            VendaBusiness.SubTotalizarVenda(venda);

            // The operator picks the account and takes 20.00 of the 50.00 by deposit.
            var avisos = Painel.Pagar(venda, "Deposito", form =>
            {
                // Any other form that opens is left unhandled.
                if (!(form is FrmPagamentoDeposito))
                    return false;
                Painel.Campo<SearchBox>(form, "txtContaBancaria").LoadEntity(2d);
                Painel.Campo<PTextBox>(form, "txtValor").SetValue(20m);
                return true;
            });
            Assert.Empty(avisos);

            // Form 1 covers the other 30.00, so the NFC-e carries two payment groups whose
            // amounts, 20.00 and 30.00, add up to the 50.00 total.
            Terminal.Pagar(venda, 1, 30m);
            Terminal.ConcluirNfce(venda);
            var xml = NfeBusiness.GetNFe(venda).XmlProcessoNFe;
            Assert.Contains("<tPag>16</tPag><vPag>20.00</vPag>", xml);
            Assert.Contains("<tPag>01</tPag><vPag>30.00</vPag>", xml);
        }
    }
}
