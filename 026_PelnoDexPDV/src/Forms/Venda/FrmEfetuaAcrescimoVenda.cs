/*
 * Lets the operator add a surcharge to a sale, typed either as a percentage or as an amount, and
 * keeps the surcharge box and the subtotal box in step. EfetuarAcrescimo computes the base total,
 * shows the form modally and hands back the confirmed surcharge. Each text box's Leave handler
 * recomputes the other box, and RefreshFields redraws the surcharge label from the surcharge box.
 * Confirming reads only the subtotal and stores the surcharge as subtotal minus ValorTotal. The
 * percent/amount choice is restored from form preferences on load and saved again on every close.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Utils;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda {

    public partial class FrmEfetuaAcrescimoVenda : FrmDialogConfirm {

        /// <summary>
        /// Returns true only when the dialog closed with OK and the confirmed surcharge is above
        /// zero. On cancel or error, acrescimoValor stays 0. Example: a base of 100 and a confirmed
        /// subtotal of 110 give acrescimoValor 10 and true.
        /// </summary>
        public static bool EfetuarAcrescimo(VendaVO venda, out decimal acrescimoValor) {

            acrescimoValor = default;

            // This sum becomes ValorTotal, the base for every percentage, subtotal check and
            // surcharge difference in the form.
            var valorTotal = VendaBusiness.GetPrecoTotalLiquidoItensComDescontoDinamico(venda) + VendaBusiness.GetServicosValor(venda);

            using (FrmEfetuaAcrescimoVenda form = new FrmEfetuaAcrescimoVenda(valorTotal)) {

                if (form.ShowDialog(PDV.Sistema.Global.FrmMain) == DialogResult.OK) {
                    acrescimoValor = form.AcrescimoValor;
                }

                return acrescimoValor > 0;
            }
        }

        /// <summary>
        /// Set only by the constructor that takes a value; the parameterless constructor leaves it
        /// 0.
        /// </summary>
        private decimal ValorTotal { get; }

        /// <summary>
        /// Written only by BtnConfirmar_Click after the subtotal passes validation.
        /// </summary>
        private decimal AcrescimoValor { get; set; }

        /// <summary>
        /// All parsing and formatting of the text boxes goes through this culture, so comma-decimal
        /// text such as the designer's "0,00" reads the same everywhere.
        /// </summary>
        private readonly System.Globalization.CultureInfo culture = CultureUtils.PT_BR;
        /// <summary>
        /// Preference key whose stored value is "$" for amount mode or "%" for percent mode.
        /// </summary>
        private const string TIPO_ACRESCIMO_SECTION = "TipoAcrescimo";

        public FrmEfetuaAcrescimoVenda() {
            InitializeComponent();
        
            IniComponent();
        }

        public FrmEfetuaAcrescimoVenda(decimal valorTotal) : this() {
            this.ValorTotal = valorTotal;
        }

        /// <summary>
        /// Runs after the form is visible, so the radio mode restored in OnLoad is already set. If
        /// filling the fields throws, the form closes without OK, and EfetuarAcrescimo then returns
        /// false.
        /// </summary>
        private void FrmEfetuaAcrescimoVenda_Shown(object sender, EventArgs e) {

            GravarLogOperadorTask("Acessou operação: EfetuarAcrescimo - FrmEfetuaAcrescimoVenda");

            try {
                this.Update();
                this.lbLTotalVenda.Text = FormaterUtils.FormatNumber(ValorTotal, 2, 0, true);
                this.txtSubTotal.Text = ValorTotal.ToString(culture);
                RefreshFields();
            } catch (Exception ex) {
                ShowError(ex);
                this.Close();
            }
        }

        private void IniComponent() {

            this.Title = "Acréscimo na Venda";

            this.ActiveControl = this.txtAcrescimo;

            // Locks the minimum width to the designer width and leaves the height free to shrink.
            this.MinimumSize = new Size(this.Width, 0);

            // The two info labels inherit the panel font, so their original size is captured here
            // and reapplied after the panel switches to FONT_SIZE_LARGE.
            var fontSizeTotalVenda = lbLTotalVendaInfo.Font.Size;

            this.pnlLayout.Font = new Font(this.Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);

            ControlUtils.SetAutoSizeModelWhithAllParents(this.pnlLayout, AutoSizeMode.GrowAndShrink);

            this.lbLTotalVendaInfo.Font = new Font(lbLTotalVendaInfo.Font.Name, fontSizeTotalVenda, FontStyle.Regular);
            this.lblAcrescimoValorEPercentualInfo.Font = new Font(lblAcrescimoValorEPercentualInfo.Font.Name, fontSizeTotalVenda, FontStyle.Regular);

            this.lbLTotalVenda.Font = new Font(this.lbLTotalVenda.Font, FontStyle.Bold);
            this.lblAcrescimoValorEPercentual.Font = new Font(lblAcrescimoValorEPercentual.Font, FontStyle.Bold);

            this.BtnConfirmar.Click += BtnConfirmar_Click;
        }

        /// <summary>
        /// Non-positive input gives 0. Amount mode returns the typed number. Any other state,
        /// including neither radio checked, passes ValorTotal and the typed number to
        /// FinancialsUtils.GetRealValue.
        /// </summary>
        private decimal GetAcrescimoValor() {

            var acrescimoValor = ConvertibleUtils.ToDecimal(this.txtAcrescimo.Text, culture);

            if (acrescimoValor <= 0) {
                return 0;

            } else if (radioAcrescimoValor.Checked) {
                return acrescimoValor;
            }

            return FinancialsUtils.GetRealValue(ValorTotal, acrescimoValor);
        }

        /// <summary>
        /// In percent mode the typed number is already the percentage. Otherwise the amount is
        /// turned into a percentage of ValorTotal with 3 decimals.
        /// </summary>
        private decimal GetAcrescimoPercentual(decimal acrescimoValor) {

            if (acrescimoValor == 0) {
                return 0;
            }

            return radioAcrescimoPercentual.Checked
                 ? ConvertibleUtils.ToDecimal(this.txtAcrescimo.Text, culture)
                 : FinancialsUtils.GetPercentualValue(ValorTotal, acrescimoValor, 3);
        }

        /// <summary>
        /// A positive surcharge shows as "(p%) amount"; anything else shows the bare formatted
        /// value.
        /// </summary>
        private void RefreshFields() {

            var acrescimoValor = GetAcrescimoValor();

            if (acrescimoValor > 0) {

                var acrescimoPercentual = GetAcrescimoPercentual(acrescimoValor);

                lblAcrescimoValorEPercentual.Text = $"({FormaterUtils.FormatDecimalOrInteger(acrescimoPercentual, culture, true)}%) " +
                                                    $"{FormaterUtils.FormatNumber(acrescimoValor, 2, 0, true)}";

            } else {
                lblAcrescimoValorEPercentual.Text = FormaterUtils.FormatNumber(acrescimoValor, 2, 0, true);
            }

        }

        /// <summary>
        /// Sets the subtotal to ValorTotal plus the surcharge amount, rounded to 2 decimals and
        /// floored at 0. Example in amount mode: base 100 and 15 typed give 115; -150 typed gives
        /// -50, which is floored to 0.
        /// </summary>
        private void TxtAcrescimo_Leave(object sender, EventArgs e) {

            try {

                decimal valorAcrescimo;

                if (radioAcrescimoValor.Checked) {
                    valorAcrescimo = ConvertibleUtils.ToDecimal(this.txtAcrescimo.Text, culture);

                } else {
                    valorAcrescimo = FinancialsUtils.GetRealValue(ValorTotal, ConvertibleUtils.ToDecimal(this.txtAcrescimo.Text, culture));
                }

                var valorLiquidoVenda = MathUtils.RoundD(ValorTotal + valorAcrescimo, 2);

                if (valorLiquidoVenda < 0) {
                    valorLiquidoVenda = 0;
                }

                this.txtSubTotal.Text = valorLiquidoVenda.ToString(culture);

                RefreshFields();

            } catch (Exception ex) {
                ShowError(ex);
            }

        }

        /// <summary>
        /// A subtotal below the base resets the surcharge to "0" and returns without calling
        /// RefreshFields. Otherwise the difference goes back into the surcharge box, as an amount
        /// or as a percentage of ValorTotal. Example in amount mode: base 200 and subtotal 230 put
        /// 30 in the box.
        /// </summary>
        private void TxtSubTotal_Leave(object sender, EventArgs e) {

            try {

                var subtotal = ConvertibleUtils.ToDecimal(this.txtSubTotal.Text, culture);

                if (subtotal < ValorTotal) {
                    this.txtAcrescimo.Text = "0";
                    lblAcrescimoValorEPercentual.Text = FormaterUtils.FormatNumber(0, 2, 0, true);
                    return;
                }

                decimal acrescimo;

                if (radioAcrescimoValor.Checked) {
                    acrescimo = MathUtils.RoundD(subtotal - ValorTotal, 2);
                    this.txtAcrescimo.Text = acrescimo.ToString(culture);
                } else {
                    acrescimo = subtotal - ValorTotal;
                    this.txtAcrescimo.Text = FinancialsUtils.GetPercentualValue(ValorTotal, acrescimo).ToString(culture);
                }

                RefreshFields();

            } catch (Exception ex) {
                ShowError(ex);
            }

        }

        /// <summary>
        /// On Enter, the key is suppressed and SendTab is called before the confirm click is
        /// triggered, so confirmation runs straight from the subtotal box.
        /// </summary>
        private void TxtSubTotal_KeyDown(object sender, KeyEventArgs e) {

            try {

                if (e.KeyCode == Keys.Return) {

                    e.Handled = e.SuppressKeyPress = true;

                    this.SendTab();
                    this.BtnConfirmar.PerformClick();
                }
            } catch (Exception ex) {
                ShowError(ex);
            }

        }

        /// <summary>
        /// Numpad '*' toggles the mode. Setting Checked raises
        /// RadioAcrescimoPercentual_CheckedChanged, which converts the typed value, and the focused
        /// PTextBox then has its text reselected.
        /// </summary>
        private void FrmEfetuaAcrescimoVenda_KeyDown(object sender, KeyEventArgs e) {

            try {

                if (e.KeyCode == Keys.Multiply) {

                    e.SuppressKeyPress = true;

                    if (this.radioAcrescimoPercentual.Checked) {
                        this.radioAcrescimoValor.Checked = true;
                    } else {
                        this.radioAcrescimoPercentual.Checked = true;
                    }

                    var activeControl = this.ActiveControl;

                    if (activeControl is PTextBox ptxt) {
                        ptxt.SelectAll();
                    }
                }

            } catch (Exception ex) {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Fires when the percent radio changes in either direction, because both radios share one
        /// panel. The current value is converted to the newly selected mode. Nothing changes when
        /// the input or the converted result is not positive, as with the initial "0,00" during
        /// OnLoad.
        /// </summary>
        private void RadioAcrescimoPercentual_CheckedChanged(object sender, EventArgs e) {

            try {

                radioAcrescimoPercentual.TabStop = false;
                radioAcrescimoValor.TabStop = false;

                var acrescimo = ConvertibleUtils.ToDecimal(this.txtAcrescimo.Text, culture);

                if (acrescimo <= 0) {
                    return;
                }

                if (radioAcrescimoPercentual.Checked) {
                    acrescimo = FinancialsUtils.GetPercentualValue(ValorTotal, acrescimo);
                } else {
                    acrescimo = FinancialsUtils.GetRealValue(ValorTotal, acrescimo);
                }

                if (acrescimo <= 0) {
                    return;
                }

                this.txtAcrescimo.Text = acrescimo.ToString(culture);
                RefreshFields();

            } catch (Exception ex) {
                ShowError(ex);
            }

        }

        /// <summary>
        /// Rejects a subtotal that is zero or below the base, then resets both boxes and refocuses
        /// the subtotal. A subtotal equal to the base is accepted as a surcharge of 0, for which
        /// EfetuarAcrescimo returns false.
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e) {

            try {

                var valorTotalComAcrescimo = ConvertibleUtils.ToDecimal(this.txtSubTotal.Text, culture);

                if (valorTotalComAcrescimo <= 0 || valorTotalComAcrescimo < ValorTotal) {

                    ShowWarning(MethodBase.GetCurrentMethod(), $"Subtotal '{this.txtSubTotal.Text}' inválido.");

                    this.txtAcrescimo.Text = "0";
                    this.txtSubTotal.Text = ValorTotal.ToString(culture);
                    this.txtSubTotal.Focus();
                    this.txtSubTotal.SelectAll();

                    return;
                }

                this.AcrescimoValor = valorTotalComAcrescimo - ValorTotal;

                this.DialogResult = DialogResult.OK;

            } catch (Exception ex) {
                AnalisarExcecao(ex);
            }

        }

        /// <summary>
        /// The mode is restored before Shown fills the fields, so the first RefreshFields uses the
        /// saved mode.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            LerTipoAcrescimo();
        }

        /// <summary>
        /// Saves the mode on every close, whether confirmed, cancelled or closed after an error.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);

            GravarTipoAcrescimo();
        }

        private void GravarTipoAcrescimo() {

            var item = radioAcrescimoValor.Checked ? "$" : "%";

            AppConfig.FormPreferences.WriteValue(this, TIPO_ACRESCIMO_SECTION, item);
        }

        /// <summary>
        /// Uses percent mode when nothing is stored; any stored value other than "%" selects amount
        /// mode.
        /// </summary>
        private void LerTipoAcrescimo() {

            string tipoAcrescimo = AppConfig.FormPreferences.ReadValue(this, TIPO_ACRESCIMO_SECTION, "%");

            if (tipoAcrescimo == "%") {

                radioAcrescimoPercentual.Checked = true;

            } else {

                radioAcrescimoValor.Checked = true;

            }
        }


        /// <summary>
        /// Recenters the form whenever its size changes, for example when the autosized panels
        /// grow.
        /// </summary>
        private void FrmEfetuaAcrescimoVenda_Resize(object sender, EventArgs e) {
            try {
                PdvControlUtils.CenterForm(this);
            } catch {
            }
        }
    }
}
