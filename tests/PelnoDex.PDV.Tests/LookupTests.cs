using System;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Forms.Consultas.Cliente;
using PelnoDex.PDV.Forms.Consultas.Produto;
using PelnoDex.PDV.Helpers;
using Veltatec.Util.Lib.Windows.Controls;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The lookups of the sale screen, on the main form: the product lookup (F9), the customer
    /// lookup (Ctrl+F11) and the price check (Ctrl+F9, and the whole screen of the -c mode).
    /// </summary>
    [Collection("pdv")]
    public class LookupTests
    {
        /// <summary>
        /// The terminal's settings for the product lookup (F9), saved as its settings screen saves
        /// them; products without stock are listed, as the test product has none.
        /// </summary>
        static void ConsultaF9(bool habilitada)
        {
            Terminal.Entrar();
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            preferencias.VendaHabilitarConsultaF9 = habilitada;
            preferencias.VendaMostrarProdutoComEstoqueInsuficienteF9 = true;
            preferencias.SavePreferences();
        }

        [Fact]
        public void TheProductLookupFindsTheProductByDescriptionAndByBarcodeWithItsPrice()
        {
            ConsultaF9(true);
            ProdutoVW produto = null;
            var achou = false;

            Dialogo.Operar(() => achou = FrmProduto.ConsultarProduto(out produto), form =>
            {
                var consulta = (FrmProduto)form;
                consulta.TxtPesquisa.Text = "arroz";
                consulta.TxtPesquisa.PerformTrigger();
                Assert.Equal(1, consulta.DataGrid.Rows.Count);
                consulta.TxtPesquisa.Text = "7890000000017";
                consulta.TxtPesquisa.PerformTrigger();
                Assert.Equal(1, consulta.DataGrid.Rows.Count);
                consulta.BtnConfirmar.PerformClick();
            });

            Assert.True(achou);
            Assert.Equal(10, produto.Id);
            Assert.Equal("ARROZ 5KG", produto.Descricao);
            Assert.Equal(25m, produto.PrecoVenda);
        }

        [Fact]
        public void TheProductLookupIsRefusedWhenTheSettingsLeaveItOff()
        {
            ConsultaF9(false);
            var achou = true;

            var mensagens = Dialogo.Operar(() => achou = FrmProduto.ConsultarProduto(out _), form => form.Close());

            Assert.False(achou);
            Assert.Contains("Consulta (F9) não habilitada.", mensagens);
        }

        [Fact]
        public void TheCustomerLookupFindsTheCustomerByNameAndByCpf()
        {
            Terminal.Entrar();
            ClienteVW cliente = null;
            var achou = false;

            Dialogo.Operar(() => achou = FrmCliente.ConsultarCliente(out cliente), form =>
            {
                var consulta = (FrmCliente)form;
                consulta.TxtPesquisa.Text = "MARIA";
                consulta.TxtPesquisa.PerformTrigger();
                Assert.Equal(1, consulta.DataGrid.Rows.Count);
                consulta.TxtPesquisa.Text = "15877516663";
                consulta.TxtPesquisa.PerformTrigger();
                Assert.Equal(1, consulta.DataGrid.Rows.Count);
                consulta.BtnConfirmar.PerformClick();
            });

            Assert.True(achou);
            Assert.Equal(2, cliente.Id);
            Assert.Equal("JOSE DA SILVA", cliente.NomeRazao);
        }

        /// <summary>
        /// A code scanned at the price check (Enter in its code box), and what the screen then
        /// shows; the refresh from the back office (offline here) is waited for.
        /// </summary>
        static string[] Escanear(Form form, string codigo)
        {
            var txtCodigo = Dialogo.Campo<PTextBox>(form, "txtCodigo");
            txtCodigo.Text = codigo;
            Dialogo.Chamar(form, "TxtCodigo_KeyDown", txtCodigo, new KeyEventArgs(Keys.Enter));
            while (txtCodigo.ReadOnly)
                Application.DoEvents();
            return new[] { "lblDescricao", "lblPrecoUnitario", "lblPrecoPromocional" }.Select(l => Dialogo.Campo<Label>(form, l).Text).ToArray();
        }

        [Fact]
        public void ThePriceCheckShowsTheScannedProductAndItsPricesAndRefusesAnUnknownBarcode()
        {
            Terminal.Entrar();
            // A product on promotion, as the back office sends it: its price and, in the price
            // table, the promotional one.
            PdvFixture.Run("INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, Ean, Unidade, PrecoVenda, PrecoNaoPromocional, NCM, Origem, Cfop, IcmsCst, PisCst, CofinsCst) " +
                "VALUES (11, 'FEIJAO 1KG', '7891000100103', 'UN', 10.00, 10.00, '07133399', '0', '5102', '102', '07', '07')",
                "INSERT IGNORE INTO TbCad_ProdutoTabelaPreco (cTabelaPreco, cProduto, PrecoVenda) VALUES (1, 11, 8.50)");
            string[] encontrado = null, desconhecido = null;

            var mensagens = Dialogo.Operar(() => FrmConsultaPreco.ConsultarPreco(true), form =>
            {
                encontrado = Escanear(form, "7891000100103");
                desconhecido = Escanear(form, "7890000000024");
                form.Close();
            });

            Assert.Equal(new[] { "FEIJAO 1KG", FormaterUtils.FormatDecimal(10m), FormaterUtils.FormatDecimal(8.5m) }, encontrado);
            // The back office is offline: the local prices stay on screen and the operator is told.
            Assert.Contains($"Falha ao atualizar produto.{Environment.NewLine}Favor receber dados.", mensagens);
            Assert.Equal(new[] { "Código ou GTIN/EAN (7890000000024) não localizado", FormaterUtils.FormatDecimal(0m), FormaterUtils.FormatDecimal(0m) }, desconhecido);
        }

        [Fact]
        public void ABarcodeOfTwoProductsIsRefusedAtThePriceCheck()
        {
            Terminal.Entrar();
            PdvFixture.Run("INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, Ean, Unidade, PrecoVenda, NCM, Origem, Cfop, IcmsCst, PisCst, CofinsCst) " +
                "VALUES (12, 'LEITE INTEGRAL', '7891000100110', 'UN', 5.00, '04012010', '0', '5102', '102', '07', '07'), " +
                "(13, 'LEITE DESNATADO', '7891000100110', 'UN', 5.50, '04012010', '0', '5102', '102', '07', '07')",
                "INSERT IGNORE INTO TbCad_ProdutoTabelaPreco (cTabelaPreco, cProduto, PrecoVenda) VALUES (1, 12, 5.00), (1, 13, 5.50)");
            string[] tela = null;

            var mensagens = Dialogo.Operar(() => FrmConsultaPreco.ConsultarPreco(true), form =>
            {
                tela = Escanear(form, "7891000100110");
                form.Close();
            });

            Assert.Contains("Produto '12' com duplicidade.\nVerifique o cadastro no Sistema Gestor.", mensagens);
            // Neither product is shown.
            Assert.Equal(string.Empty, tela[0]);
        }
    }
}
