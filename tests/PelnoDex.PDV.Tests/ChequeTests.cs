/*
 * Pays a 50.00 sale partly by cheque on the payment panel, checks the stored cheque instalment,
 * then pays the rest in cash and reads the issued NFC-e's XML. Painel.Pagar hands each form that
 * opens to the callback, which fills the cheque form and then the cheque number form. The means
 * and form of payment 7 and bank 1 are seeded first so the search boxes can load them.
 */
using System.Linq;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Forms.Pagamento;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui.Controls;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A cheque taken at the payment panel (FrmPagamentoCheque, then its cheque number in
    /// FrmPagamentoChequeParcela), from a registered customer within the cheque rules.
    /// </summary>
    [Collection("pdv")]
    public class ChequeTests
    {
        [Fact]
        public void ACustomersChequeIsTakenWithItsBankDataAndGoesIntoTheNfce()
        {
            // INSERT IGNORE keeps rows that already exist, so reruns leave the seeded data as it
            // was.
            PdvFixture.Run("INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Cheque) VALUES (7, 'Cheque', 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, Descricao, cMeioPagamento, QtdeParcelas) VALUES (7, 'Cheque à Vista', 7, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroBanco (cBanco, Descricao) VALUES (1, 'BANCO DO BRASIL')");
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 2);
            VendaBusiness.SubTotalizarVenda(venda);

            var avisos = Painel.Pagar(venda, "Cheque", form =>
            {
                if (form is FrmPagamentoCheque)
                {
                    // The holder picked among the customers (F11), the cheque's bank data typed.
                    var cliente = ClienteBusiness.GetClientesByCpfCnpj("15877516663").Single();
                    form.GetType().GetMethod("FillForm", Tela.Privado).Invoke(form, new object[] { cliente });
                    // Search boxes are loaded by id as a double: 7 for the cheque form of payment
                    // and, below, 1 for the bank.
                    Painel.Campo<SearchBox>(form, "txtPlano").LoadEntity(7d);
                    Painel.Campo<PTextBox>(form, "txtParcelas").Text = "1";
                    Painel.Campo<SearchBox>(form, "txtBanco").LoadEntity(1d);
                    Painel.Campo<PTextBox>(form, "txtAgenciaConta").Text = "1234";
                    Painel.Campo<PTextBox>(form, "txtNumeroConta").Text = "56789-0";
                    // Only 20.00 of the 2 × 25 = 50.00 is taken by cheque, leaving 30.00 for the
                    // cash payment below.
                    Painel.Campo<PTextBox>(form, "txtValor").SetValue(20m);
                    return true;
                }
                if (form is FrmPagamentoChequeParcela)
                {
                    Painel.Campo<PTextBox>(form, "txtNumeroDocumento").Text = "000123";
                    return true;
                }
                return false;
            });
            Assert.Empty(avisos);
            using (var em = PdvFixture.NewEm())
            {
                var pagamento = VendaBusiness.GetVendaPagamentoCollection(em, venda).Single();
                var cheque = VendaBusiness.GetVendaPagamentoChequeParcelaCollection(em, pagamento).Single();
                // The five stored fields are compared as one tuple, so a mismatch shows all of
                // them at once.
                Assert.Equal(("000123", "1234", "56789-0", "15877516663", 20m), (cheque.NumeroCheque, cheque.Agencia, cheque.NumeroConta, cheque.TitularCpfCnpj, cheque.Valor));
            }

            // Form 1 pays the remaining 30 so the 50.00 is covered before the NFC-e is concluded.
            // The XML must then carry the cheque's 20.00 payment group and the holder's CPF.
            Terminal.Pagar(venda, 1, 30m);
            Terminal.ConcluirNfce(venda);
            var xml = NfeBusiness.GetNFe(venda).XmlProcessoNFe;
            Assert.Contains("<tPag>02</tPag><vPag>20.00</vPag>", xml);
            Assert.Contains("<CPF>15877516663</CPF>", xml);
        }
    }
}
