/*
 * Drives a sale through the business layer and the main form. The first test rings up items, adds
 * a surcharge and a CPF, pays, concludes an NFC-e and checks the stored XML. The second writes a
 * discount straight to the database, presses Escape on the sale panel and reads the total label by
 * reflection. The third feeds the scanner helper a barcode in two pieces. The "pdv" collection
 * keeps these tests from running in parallel with others on the same terminal.
 */
using ACBrFramework.LCB;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using System.Windows.Forms;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A sale at the sale screen, finished as NFC-e by the payment panel's conclusion, authorised
    /// by the local SEFAZ stand-in.
    /// </summary>
    [Collection("pdv")]
    public class SaleTests
    {
        [Fact]
        public void ItemsByCodeAndBarcodeWithSurchargeAndCpfFinishAsAuthorisedNfce()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 2);
            Terminal.Vender(venda, "7890000000017", 1);

            // Surcharge at the subtotal, and the CPF typed for the receipt.
            VendaBusiness.AtribuirDescontoOuAcrescimoVenda(venda, 0m, 5m);
            var cliente = ClienteBusiness.NewClienteVOLoaded(AppConfig.Ambiente.ClienteConsumidorId);
            cliente.CpfCnpj = "15877516663";
            VendaHelper.IdentificarConsumidorVenda(venda, cliente);

            // The payment panel's validation stores the subtotal.
            VendaBusiness.SubTotalizarVenda(venda);
            // Item 10 costs 50.00 for two units, as the other tests pay, so 80 is that plus the
            // barcode item plus the 5.00 surcharge.
            Assert.Equal(80m, venda.ValorTotal);
            Terminal.Pagar(venda, 1, 80m);
            Terminal.ConcluirNfce(venda);

            Assert.True(NFeHelper.ContemNFeValida(venda));
            var nfe = NfeBusiness.GetNFe(venda);
            Assert.Equal(100, nfe.Status);
            Assert.Contains("<cStat>100</cStat>", nfe.XmlProcessoNFe);
            Assert.Contains("<CPF>15877516663</CPF>", nfe.XmlProcessoNFe);
            Assert.Contains("<vNF>80.00</vNF>", nfe.XmlProcessoNFe);
        }

        [Fact]
        public void EscapeShowsTheLastItemNetOfItsDiscount()
        {
            var venda = Terminal.IniciarVenda();
            Terminal.Vender(venda, "10", 2);
            // The discount goes only into the table, so the in-memory sale does not carry it and
            // the panel's total has to come from the database.
            PdvFixture.Run($"UPDATE TbOpr_VendaItem SET DescontoValor = 5 WHERE cVenda = {venda.Id}");
            // The panel reads the sale from Global.Venda.
            Global.Venda = venda;

            Tela.NaPanelPdv("DoKeyDown", new KeyEventArgs(Keys.Escape));

            var pdv = typeof(FrmMain).GetProperty("PanelPdv", Tela.Privado).GetValue(Tela.Principal());
            var total = (Label)pdv.GetType().GetField("lblPrecoTotal", Tela.Privado).GetValue(pdv);
            string texto = null;
            // The label belongs to the form's thread, so its text is read there.
            Tela.NaTela(() => texto = total.Text);
            // 2 × 25.00 − 5.00 discount = 45.00, formatted as the label formats it.
            Assert.Equal(Veltatec.Base.Utils.FormaterUtils.FormatDecimal(45m), texto);
        }

        [Fact]
        public void ABarcodeTheSerialScannerSendsInTwoPiecesIsReadWhole()
        {
            // The sale screen's serial scanner with the EAN validation on.
            var leitor = new ACBrLCB();
            var ultimaLeitura = typeof(ACBrLCB).GetProperty(nameof(ACBrLCB.UltimaLeitura));
            ultimaLeitura.SetValue(leitor, "789000");
            // The first piece has no line end, so the helper returns empty and waits for the rest.
            Assert.Equal(string.Empty, LeitorSerialHelper.GetLeitura(leitor, true));
            ultimaLeitura.SetValue(leitor, "0000017\r\n");
            // The CR LF ends the reading, and the two pieces come back joined without it.
            Assert.Equal("7890000000017", LeitorSerialHelper.GetLeitura(leitor, true));
        }
    }
}
