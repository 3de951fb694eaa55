/*
 * Shows the details of one product in a strip: description, reference, location, sale price,
 * wholesale price and quantity, and stock. The constructor styles the value labels, wires hover
 * tooltips and hides or marks fields from the AppConfig.Venda flags, then clears every field;
 * callers fill it later through the Set methods. The stock flag is checked both here and in
 * SetEstoqueParcial, so the red "X" set when it is off stays in place.
 */
using System;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.Consultas.Produto {
    public partial class PanelProdutoBottomDetalhe : UserControl {
        private readonly ToolTip toolTip;

        public PanelProdutoBottomDetalhe() {
            this.InitializeComponent();

            // Sizing runs before the bold fonts below, because each new Font copies the label's
            // current size and family.
            FontSizeHelper.SetContentFontSize(this, System.Drawing.FontStyle.Regular);
            this.BackColor = System.Drawing.Color.WhiteSmoke;

            this.lblDescricao.Font = new System.Drawing.Font(this.lblDescricao.Font, System.Drawing.FontStyle.Bold);
            this.lblReferencia.Font = new System.Drawing.Font(this.lblReferencia.Font, System.Drawing.FontStyle.Bold);
            this.lblPrecoVenda.Font = new System.Drawing.Font(this.lblPrecoVenda.Font, System.Drawing.FontStyle.Bold);
            this.lblPrecoAtacado.Font = new System.Drawing.Font(this.lblPrecoAtacado.Font, System.Drawing.FontStyle.Bold);
            this.lblQtdeAtacado.Font = new System.Drawing.Font(this.lblQtdeAtacado.Font, System.Drawing.FontStyle.Bold);
            this.lblEstoque.Font = new System.Drawing.Font(this.lblEstoque.Font, System.Drawing.FontStyle.Bold);
            this.lblLocalizacao.Font = new System.Drawing.Font(this.lblLocalizacao.Font, System.Drawing.FontStyle.Bold);

            this.toolTip = new ToolTip {
                IsBalloon = false,
                ShowAlways = false,
                ToolTipIcon = ToolTipIcon.Info,
                AutoPopDelay = 5000,
                ToolTipTitle = "Informação"
            };

            // The tooltip text is read from the label when the pointer enters, so it shows
            // whatever the Set methods last wrote.
            this.lblDescricao.MouseEnter += (sender, e) => ShowToolTip("Descrição", sender);
            this.lblReferencia.MouseEnter += (sender, e) => ShowToolTip("Referência", sender);
            this.lblLocalizacao.MouseEnter += (sender, e) => ShowToolTip("Localização", sender);

            // The reference column is always hidden here, whatever SetReferencia writes into it.
            this.lblReferencia.Visible = false;
            this.lblReferenciaTitle.Visible = false;

            if (!AppConfig.Venda.IsConsultarProdutoPorLocalizacaoF9) {
                this.lblLocalizacao.Visible = false;
                this.lblLocalizacaoTitle.Visible = false;
            }

            // With stock display off, the "X" marker is set once. SetEstoqueParcial returns early
            // in this mode, so the ClearAllFields call below does not replace it with "0".
            if (!AppConfig.Venda.IsMostrarProdutoEstoqueAtualF9) {
                this.lblEstoque.Text = "X";
                this.lblEstoque.ForeColor = System.Drawing.Color.Red;
            }

            this.ClearAllFields();
        }

        /// <summary>
        /// The sender is cast to Control, so this handler only works for controls, and the labels'
        /// current Text becomes the tooltip body.
        /// </summary>
        private static void ShowToolTip(string title, object sender) {
            var control = (Control)sender;
            ToolTipHelper.Show(control, control.Text, title);
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            this.DoubleBuffered = true;
        }

        #region Set Controls

        /// <summary>
        /// The color is a packed 32-bit ARGB integer in text form; for example "-16777216" gives
        /// opaque black. Empty or non-numeric text falls back to 0.
        /// </summary>
        public void SetDescricao(string value, string cor) {
            if (!int.TryParse(cor, out int colorValue)) {
                colorValue = 0;
            }

            this.lblDescricao.ForeColor = System.Drawing.Color.FromArgb(colorValue);
            this.lblDescricao.Text = value;
        }

        /// <summary>
        /// Text from the first " |" onward is dropped; for example "ABC |12" becomes "ABC". A match
        /// at position 0 is kept whole, and any exception during formatting leaves the label empty.
        /// </summary>
        public void SetReferencia(string value) {
            try {
                value = FormaterUtils.FormatString(value);
                var pos = value.IndexOf(" |");
                if (pos > 0) {
                    value = value.Substring(0, pos);
                }
            } catch {
                value = string.Empty;
            }

            this.lblReferencia.Text = value;
        }

        public void SetLocalizacao(string value) {
            this.lblLocalizacao.Text = FormaterUtils.FormatString(value);
        }

        public void SetPrecoVenda(decimal value) {
            this.lblPrecoVenda.Text = FormaterUtils.FormatNumber(value, 2, 0, true);
        }

        public void SetPrecoAtacado(decimal value) {
            this.lblPrecoAtacado.Text = FormaterUtils.FormatDecimal(value);
        }

        public void SetQuantidadePrecoAtacado(decimal value) {
            this.lblQtdeAtacado.Text = FormaterUtils.FormatDoubleOrLong(value);
        }

        /// <summary>
        /// Color follows the sign: negative stock is red, zero is black, positive is blue.
        /// </summary>
        public void SetEstoqueParcial(decimal value) {
            if (!AppConfig.Venda.IsMostrarProdutoEstoqueAtualF9) {
                return;
            }

            this.lblEstoque.Text = FormaterUtils.FormatDoubleOrLong(value);
            if (value < 0) {
                this.lblEstoque.ForeColor = System.Drawing.Color.Red;
            } else if (value == 0) {
                this.lblEstoque.ForeColor = System.Drawing.Color.Black;
            } else {
                this.lblEstoque.ForeColor = System.Drawing.Color.Blue;
            }
        }

        /// <summary>
        /// Resets every visible field to its empty or zero form. It is also called from the
        /// constructor.
        /// </summary>
        public void ClearAllFields() {
            this.SetDescricao(string.Empty, string.Empty);
            this.SetLocalizacao(string.Empty);
            this.SetPrecoAtacado(0);
            this.SetQuantidadePrecoAtacado(0);
            this.SetPrecoVenda(0);
            this.SetEstoqueParcial(0);
        }

        #endregion
    }
}
