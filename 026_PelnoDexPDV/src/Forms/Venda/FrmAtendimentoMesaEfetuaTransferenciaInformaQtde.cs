/*
 * Prompts for a quantity in one text box prefilled with the maximum, and returns it only once the
 * value passes validation. InformarQuantidade shows the dialog modally and copies the private
 * field that the confirm handler set; any close other than OK gives false with zero. The handler
 * parses with the current culture and rejects zero, negatives and values over the maximum. When
 * the product's stock is not fractional, it also rejects any value with a fractional part.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Gui.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    /// <summary>
    /// Asks how much of an item to transfer: more than zero, at most the item's quantity, and a
    /// whole number unless the product's stock is fractional.
    /// </summary>
    public class FrmAtendimentoMesaEfetuaTransferenciaInformaQtde : FrmDialogConfirm
    {
        /// <summary>
        /// Returns true only after BtnConfirmar_Click accepted a value, so quantidade then lies
        /// above zero and at most quantidadeMaxima.
        /// </summary>
        public static bool InformarQuantidade(IWin32Window owner, string tipo, ProdutoVO produto, decimal quantidadeMaxima, out decimal quantidade)
        {
            quantidade = 0;
            using (var frm = new FrmAtendimentoMesaEfetuaTransferenciaInformaQtde(tipo, produto, quantidadeMaxima))
            {
                if (frm.ShowDialog(owner) != DialogResult.OK)
                    return false;

                quantidade = frm.quantidade;
                return true;
            }
        }

        private readonly ProdutoVO produto;
        private readonly decimal quantidadeMaxima;
        private decimal quantidade;
        private TextBox txtQuantidade;

        public FrmAtendimentoMesaEfetuaTransferenciaInformaQtde(string tipo, ProdutoVO produto, decimal quantidadeMaxima)
        {
            this.produto = produto;
            this.quantidadeMaxima = quantidadeMaxima;
            Title = $"{tipo}: {produto.Descricao}";
            // The prefilled text uses the current culture, the same one the handler parses with,
            // so the default round-trips; 2.5 shows as 2,5 under a comma culture.
            txtQuantidade = new TextBox { Dock = DockStyle.Top, Font = new Font(Font.Name, FONT_SIZE_LARGE), Text = quantidadeMaxima.ToString(CultureInfo.CurrentCulture) };
            // Both controls dock Top, and the one added last is docked first, so the label added
            // next sits above the text box.
            pnlContent.Controls.Add(txtQuantidade);
            // The "0.###" format keeps at most three decimals and drops trailing zeros: a maximum
            // of 5 shows as 5, and 2.50 shows as 2.5 in the culture's notation.
            pnlContent.Controls.Add(new Label { Dock = DockStyle.Top, AutoSize = true, Text = $"Quantidade (máximo {quantidadeMaxima:0.###})" });
            ClientSize = new Size(420, 160);
            ActiveControl = txtQuantidade;
            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            // Example with a maximum of 3 and a whole-unit product: 2 passes, 2.5 fails the
            // truncate check, 0 and 4 fail the range checks, and text that does not parse fails
            // first. NumberStyles.Number allows a leading sign, so -1 parses and is then caught by
            // the zero check.
            if (!decimal.TryParse(txtQuantidade.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out var valor) || valor <= 0 || valor > quantidadeMaxima
                || (!produto.IsEstoqueFracionado && valor != decimal.Truncate(valor)))
            {
                ShowWarning(nameof(BtnConfirmar_Click), "Quantidade inválida.");
                txtQuantidade.Focus();
                return;
            }

            // The field is set before OK so that the static caller reads the accepted value after
            // ShowDialog returns.
            quantidade = valor;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
