/*
 * Shows a modal dialog that collects freight, box count, box numbering and notes for a sale's
 * delivery control, and on confirm passes them to VendaBusiness.GerarControleEntrega. Freight is
 * typed either as a percentage or as a money amount of a sale total taken from VendaBusiness, and
 * two radio buttons choose the mode. Switching the mode converts the typed number, and a label
 * beside the field shows the other form. The chosen mode is read from form preferences on load and
 * saved on closing. When shown, the dialog prefills from the sale and its existing delivery
 * control, and GerarComprovante returns true only when it closes with OK.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda {
    public class FrmGeraControleEntrega : FrmDialogConfirm {

        private readonly VendaVO venda;
        /// <summary>
        /// Base for every percent/value conversion; it is fixed at construction, so the conversions
        /// do not change while the dialog is open.
        /// </summary>
        private readonly decimal valorTotalVenda;

        /// <summary>
        /// Preference key whose stored value is "$" for value mode or "%" for percent mode.
        /// </summary>
        private const string TIPO_FRETE_SECTION = "TipoFrete";

        public static bool GerarComprovante(VendaVO venda) {
            return GerarComprovante(Global.FrmMain, venda);
        }

        /// <summary>
        /// The form is disposed when the using block ends. The result is OK only after
        /// BtnConfirmar_Click has called GerarControleEntrega without throwing.
        /// </summary>
        public static bool GerarComprovante(IWin32Window owner, VendaVO venda) {
            using(var frm = new FrmGeraControleEntrega(venda)) {
                var dlgResult = frm.ShowDialog(owner);
                return dlgResult == DialogResult.OK;
            }
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Used alone, this constructor leaves venda null, so the Shown handler skips all prefill.
        /// </summary>
        public FrmGeraControleEntrega() {
            InitializeComponent();
            InitComponent();
        }

        public FrmGeraControleEntrega(VendaVO venda) : this() {
            this.venda = venda;
            this.valorTotalVenda = VendaBusiness.GetValorTotalVendaBaseCalculoFrete(venda);
            this.radioFretePercentual.Checked = true;
        }

        #region Inicialização

        /// <summary>
        /// Runs after InitializeComponent because it uses the designer controls; initial focus goes
        /// to the freight field.
        /// </summary>
        private void InitComponent() {
            Title = "Controle de Entrega";
            ActiveControl = txtFrete;

            pnlLayout.SetLargeFontSize();
            pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        #endregion

        #region Eventos

        /// <summary>
        /// Update paints the form before the business lookups run.
        /// </summary>
        private void FrmGeraControleEntrega_Shown(object sender, EventArgs e) {
            try {
                this.Update();
                if(venda == null) {
                    return;
                }

                // The mode is switched before the amount is set. The toggle handler converts
                // whatever txtFrete holds at that moment, so the stored money amount is loaded
                // only after the switch and is not reinterpreted as a percentage.
                if(venda.FreteValor > decimal.Zero) {
                    radioFreteValor.Checked = true;
                    txtFrete.SetValue(venda.FreteValor);
                }

                var controleEntrega = VendaBusiness.GetControleEntrega(venda);
                if(controleEntrega != null) {
                    txtVolumes.Text = Convert.ToString(controleEntrega.QuantidadeCaixas);
                    txtNumeracaoVolumes.Text = controleEntrega.NumerosCaixas;
                    txtObs.Text = controleEntrega.Obs;
                }

                txtFrete.SelectAll();
            }
            catch(Exception ex) {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Only radioFretePercentual is wired to this handler. Both radios share one panel, so any
        /// switch changes its Checked state, and the handler runs once with the new state already
        /// set.
        /// </summary>
        private void RadioFretePercentual_CheckedChanged(object sender, EventArgs e) {
            try {
                // Takes both radios out of the tab order, so Tab moves between the input fields.
                radioFretePercentual.TabStop = false;
                radioFreteValor.TabStop = false;

                var valor = txtFrete.DecimalValue;
                // A zero or negative entry is left alone: there is no conversion and no label
                // refresh.
                if(valor <= decimal.Zero) {
                    return;
                }

                // Percent now checked means the number was a money amount, so it goes through
                // GetPercentualValue; otherwise the number was a percentage and goes through
                // GetRealValue.
                if(radioFretePercentual.Checked) {
                    valor = FinancialsUtils.GetPercentualValue(valorTotalVenda, valor);
                } else {
                    valor = FinancialsUtils.GetRealValue(valorTotalVenda, valor);
                }

                // If the conversion gives zero or less, the text stays as it was typed.
                if(valor <= decimal.Zero) {
                    return;
                }

                txtFrete.Text = valor.ToString();
                RefreshFields();
            }
            catch(Exception ex) {
                ShowError(ex);
            }
        }

        /// <summary>
        /// The numeric keypad '*' toggles the mode. SuppressKeyPress keeps the character out of the
        /// focused box.
        /// </summary>
        private void FrmGeraControleEntrega_KeyDown(object sender, KeyEventArgs e) {
            try {
                if(e.KeyCode == Keys.Multiply) {
                    e.SuppressKeyPress = true;
                    if(radioFretePercentual.Checked) {
                        radioFreteValor.Checked = true;
                    } else {
                        radioFretePercentual.Checked = true;
                    }

                    // The text is reselected after the conversion, so the next keystrokes replace
                    // the converted number.
                    var control = ActiveControl;
                    (control as Veltatec.Util.Lib.Windows.Controls.PTextBox)?.SelectAll();
                }
            }
            catch(Exception ex) {
                ShowError(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e) {
            try {
                if(!pnlLayout.ValidarCamposNoContainer()) {
                    return;
                }

                var fretValor = this.GetFreteValor();
                // An empty volumes box is sent as null instead of zero.
                var qtdCaixas = !string.IsNullOrEmpty(this.txtVolumes.Text) ? ConvertibleUtils.ToInteger(this.txtVolumes.Text) : (int?)null;

                // Both the money amount and the percentage are sent, each worked out from the
                // single freight entry and the current mode.
                VendaBusiness.GerarControleEntrega(venda, qtdCaixas, txtNumeracaoVolumes.Text.Trim(), txtObs.Text.Trim(), fretValor, this.GetFretePercentual());
                DialogResult = DialogResult.OK;
            }
            catch(Exception ex) {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Updates the side label once the user leaves the freight field.
        /// </summary>
        private void TxtFrete_Leave(object sender, EventArgs e) {
            try {
                RefreshFields();
            }
            catch(Exception ex) {
                ShowError(ex);
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// The label always shows the form that is not being typed: currency in percent mode,
        /// percentage in value mode.
        /// </summary>
        private void RefreshFields() {
            if(radioFretePercentual.Checked) {
                lblFreteValor.Text = string.Format("({0})", FormaterUtils.FormatCurrency(GetFreteValor(), 2));
            } else {
                lblFreteValor.Text = string.Format("({0}%)", FormaterUtils.FormatNumber(GetFretePercentual(), 2, 0, true));
            }
        }

        /// <summary>
        /// Zero or negative input gives zero. Value mode returns the entry as typed; percent mode
        /// converts it against valorTotalVenda.
        /// </summary>
        private decimal GetFreteValor() {
            if(txtFrete.DecimalValue <= decimal.Zero) {
                return decimal.Zero;
            } else if(radioFreteValor.Checked) {
                return txtFrete.DecimalValue;
            } else {
                return FinancialsUtils.GetRealValue(valorTotalVenda, txtFrete.DecimalValue);
            }
        }

        /// <summary>
        /// Mirror of GetFreteValor: the entry is returned directly in percent mode and converted in
        /// value mode.
        /// </summary>
        private decimal GetFretePercentual() {
            if(txtFrete.DecimalValue <= decimal.Zero) {
                return decimal.Zero;
            } else if(radioFretePercentual.Checked) {
                return txtFrete.DecimalValue;
            } else {
                return FinancialsUtils.GetPercentualValue(valorTotalVenda, txtFrete.DecimalValue);
            }
        }

        /// <summary>
        /// The saved mode is applied after the constructor's percent default and before Shown,
        /// where a sale with existing freight forces value mode.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            LerTipoFrete();
        }

        /// <summary>
        /// The mode is saved on every close, Cancel included.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);
            GravarTipoFrete();
        }

        private void GravarTipoFrete() {
            var value = radioFreteValor.Checked ? "$" : "%";
            AppConfig.FormPreferences.WriteValue(this, TIPO_FRETE_SECTION, value);
        }

        private void LerTipoFrete() {
            var tipoModeloFrete = AppConfig.FormPreferences.ReadValue<string>(this, TIPO_FRETE_SECTION, "%");
            // Any stored text other than "%" selects value mode.
            if(tipoModeloFrete == "%") {
                radioFretePercentual.Checked = true;
            } else {
                radioFreteValor.Checked = true;
            }
        }

        private void TxtObs_KeyDown(object sender, KeyEventArgs e) {
            try {
                // Enter in the notes memo confirms the dialog instead of adding a line; Handled
                // stops the key from reaching the memo.
                if(e.KeyCode == Keys.Return) {
                    e.Handled = true;

                    BtnConfirmar.PerformClick();
                }
            }
            catch(Exception ex) {
                ShowError(ex);
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Designer

        private TableLayoutPanel pnlLayout;
        private Label label7;
        private Label lblNumeracaoVolumes;
        private Label lblVolumes;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtVolumes;
        private Veltatec.Util.Lib.Windows.Controls.PMemoBox txtObs;
        private Label label8;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtFrete;
        private Veltatec.Util.Lib.Windows.Controls.PMemoBox txtNumeracaoVolumes;
        private TableLayoutPanel pnlFrte;
        private Label lblFreteValor;
        private GroupBox groupTipoFrete;
        private FlowLayoutPanel pnlTipoFrete;
        private RadioButton radioFretePercentual;
        private RadioButton radioFreteValor;
        /// <summary>
        /// Wires the Shown, KeyDown, Leave and notes KeyDown handlers, plus CheckedChanged on the
        /// percent radio only. The confirm button's Click is wired in InitComponent.
        /// </summary>
        private void InitializeComponent() {
            pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            groupTipoFrete = new System.Windows.Forms.GroupBox();
            pnlTipoFrete = new System.Windows.Forms.FlowLayoutPanel();
            radioFretePercentual = new System.Windows.Forms.RadioButton();
            radioFreteValor = new System.Windows.Forms.RadioButton();
            label8 = new System.Windows.Forms.Label();
            lblVolumes = new System.Windows.Forms.Label();
            lblNumeracaoVolumes = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            txtVolumes = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            txtObs = new Veltatec.Util.Lib.Windows.Controls.PMemoBox();
            txtNumeracaoVolumes = new Veltatec.Util.Lib.Windows.Controls.PMemoBox();
            pnlFrte = new System.Windows.Forms.TableLayoutPanel();
            txtFrete = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            lblFreteValor = new System.Windows.Forms.Label();
            pnlMain.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlLayout.SuspendLayout();
            groupTipoFrete.SuspendLayout();
            pnlTipoFrete.SuspendLayout();
            pnlFrte.SuspendLayout();
            SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.Size = new System.Drawing.Size(673, 422);
            // 
            // titleBar
            // 
            titleBar.Size = new System.Drawing.Size(673, 32);
            // 
            // pnlContent
            // 
            pnlContent.Controls.Add(pnlLayout);
            pnlContent.Size = new System.Drawing.Size(673, 334);
            // 
            // bottomBar
            // 
            bottomBar.Location = new System.Drawing.Point(0, 366);
            bottomBar.Size = new System.Drawing.Size(673, 56);
            // 
            // pnlLayout
            // 
            pnlLayout.ColumnCount = 2;
            pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlLayout.Controls.Add(groupTipoFrete, 0, 0);
            pnlLayout.Controls.Add(label8, 0, 1);
            pnlLayout.Controls.Add(lblVolumes, 0, 2);
            pnlLayout.Controls.Add(lblNumeracaoVolumes, 0, 3);
            pnlLayout.Controls.Add(label7, 0, 4);
            pnlLayout.Controls.Add(txtVolumes, 1, 2);
            pnlLayout.Controls.Add(txtObs, 1, 4);
            pnlLayout.Controls.Add(txtNumeracaoVolumes, 1, 3);
            pnlLayout.Controls.Add(pnlFrte, 1, 1);
            pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlLayout.Location = new System.Drawing.Point(10, 10);
            pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 6;
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            pnlLayout.Size = new System.Drawing.Size(653, 314);
            pnlLayout.TabIndex = 2;
            // 
            // groupTipoFrete
            // 
            groupTipoFrete.AutoSize = true;
            pnlLayout.SetColumnSpan(groupTipoFrete, 2);
            groupTipoFrete.Controls.Add(pnlTipoFrete);
            groupTipoFrete.Dock = System.Windows.Forms.DockStyle.Left;
            groupTipoFrete.Location = new System.Drawing.Point(3, 3);
            groupTipoFrete.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            groupTipoFrete.Name = "groupTipoFrete";
            groupTipoFrete.Padding = new System.Windows.Forms.Padding(10);
            groupTipoFrete.Size = new System.Drawing.Size(214, 66);
            groupTipoFrete.TabIndex = 0;
            groupTipoFrete.TabStop = false;
            groupTipoFrete.Text = "Tipo de Frete [*]";
            // 
            // pnlTipoFrete
            // 
            pnlTipoFrete.AutoSize = true;
            pnlTipoFrete.Controls.Add(radioFretePercentual);
            pnlTipoFrete.Controls.Add(radioFreteValor);
            pnlTipoFrete.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlTipoFrete.Location = new System.Drawing.Point(10, 28);
            pnlTipoFrete.Margin = new System.Windows.Forms.Padding(0);
            pnlTipoFrete.Name = "pnlTipoFrete";
            pnlTipoFrete.Size = new System.Drawing.Size(194, 28);
            pnlTipoFrete.TabIndex = 1;
            // 
            // radioFretePercentual
            // 
            radioFretePercentual.AutoSize = true;
            radioFretePercentual.Location = new System.Drawing.Point(3, 3);
            radioFretePercentual.Name = "radioFretePercentual";
            radioFretePercentual.Size = new System.Drawing.Size(109, 22);
            radioFretePercentual.TabIndex = 0;
            radioFretePercentual.Text = "Percentual (%)";
            radioFretePercentual.UseVisualStyleBackColor = true;
            radioFretePercentual.CheckedChanged += RadioFretePercentual_CheckedChanged;
            // 
            // radioFreteValor
            // 
            radioFreteValor.AutoSize = true;
            radioFreteValor.Location = new System.Drawing.Point(118, 3);
            radioFreteValor.Name = "radioFreteValor";
            radioFreteValor.Size = new System.Drawing.Size(73, 22);
            radioFreteValor.TabIndex = 1;
            radioFreteValor.Text = "Valor ($)";
            radioFreteValor.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Dock = System.Windows.Forms.DockStyle.Fill;
            label8.Location = new System.Drawing.Point(3, 82);
            label8.Margin = new System.Windows.Forms.Padding(3);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(101, 25);
            label8.TabIndex = 1;
            label8.Text = "Frete:";
            label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblVolumes
            // 
            lblVolumes.AutoSize = true;
            lblVolumes.Dock = System.Windows.Forms.DockStyle.Fill;
            lblVolumes.Location = new System.Drawing.Point(3, 113);
            lblVolumes.Margin = new System.Windows.Forms.Padding(3);
            lblVolumes.Name = "lblVolumes";
            lblVolumes.Size = new System.Drawing.Size(101, 25);
            lblVolumes.TabIndex = 2;
            lblVolumes.Text = "Total Volume(s):";
            lblVolumes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblNumeracaoVolumes
            // 
            lblNumeracaoVolumes.AutoSize = true;
            lblNumeracaoVolumes.Dock = System.Windows.Forms.DockStyle.Top;
            lblNumeracaoVolumes.Location = new System.Drawing.Point(3, 144);
            lblNumeracaoVolumes.Margin = new System.Windows.Forms.Padding(3);
            lblNumeracaoVolumes.Name = "lblNumeracaoVolumes";
            lblNumeracaoVolumes.Size = new System.Drawing.Size(101, 18);
            lblNumeracaoVolumes.TabIndex = 3;
            lblNumeracaoVolumes.Text = "Nr. Volume(s):";
            lblNumeracaoVolumes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Dock = System.Windows.Forms.DockStyle.Top;
            label7.Location = new System.Drawing.Point(3, 228);
            label7.Margin = new System.Windows.Forms.Padding(3);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(101, 18);
            label7.TabIndex = 4;
            label7.Text = "Observação:";
            label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtVolumes
            // 
            txtVolumes.BorderColor = System.Drawing.Color.Silver;
            txtVolumes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtVolumes.BorderWidth = 1;
            txtVolumes.ColorEnabled = System.Drawing.SystemColors.Window;
            txtVolumes.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            txtVolumes.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            txtVolumes.DataType = DataType.Integer;
            txtVolumes.Decimals = 2;
            txtVolumes.Dock = System.Windows.Forms.DockStyle.Fill;
            txtVolumes.IsEnterTab = true;
            txtVolumes.IsRequired = false;
            txtVolumes.IsSelctAllOnEnter = true;
            txtVolumes.Location = new System.Drawing.Point(110, 113);
            txtVolumes.Name = "txtVolumes";
            txtVolumes.Size = new System.Drawing.Size(540, 25);
            txtVolumes.TabIndex = 6;
            txtVolumes.TextMaxLength = 0;
            // 
            // txtObs
            // 
            txtObs.BorderColor = System.Drawing.Color.Silver;
            txtObs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtObs.BorderWidth = 1;
            txtObs.ColorEnabled = System.Drawing.SystemColors.Window;
            txtObs.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            txtObs.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            txtObs.Dock = System.Windows.Forms.DockStyle.Fill;
            txtObs.IsRequired = false;
            txtObs.Location = new System.Drawing.Point(110, 228);
            txtObs.Multiline = true;
            txtObs.Name = "txtObs";
            txtObs.Size = new System.Drawing.Size(540, 78);
            txtObs.TabIndex = 8;
            txtObs.TextMaxLength = 0;
            txtObs.KeyDown += TxtObs_KeyDown;
            // 
            // txtNumeracaoVolumes
            // 
            txtNumeracaoVolumes.BorderColor = System.Drawing.Color.Silver;
            txtNumeracaoVolumes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtNumeracaoVolumes.BorderWidth = 1;
            txtNumeracaoVolumes.ColorEnabled = System.Drawing.SystemColors.Window;
            txtNumeracaoVolumes.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            txtNumeracaoVolumes.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            txtNumeracaoVolumes.Dock = System.Windows.Forms.DockStyle.Fill;
            txtNumeracaoVolumes.IsRequired = false;
            txtNumeracaoVolumes.Location = new System.Drawing.Point(110, 144);
            txtNumeracaoVolumes.Multiline = true;
            txtNumeracaoVolumes.Name = "txtNumeracaoVolumes";
            txtNumeracaoVolumes.Size = new System.Drawing.Size(540, 78);
            txtNumeracaoVolumes.TabIndex = 7;
            txtNumeracaoVolumes.TextMaxLength = 0;
            // 
            // pnlFrte
            // 
            pnlFrte.AutoSize = true;
            pnlFrte.ColumnCount = 3;
            pnlFrte.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlFrte.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlFrte.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlFrte.Controls.Add(txtFrete, 0, 0);
            pnlFrte.Controls.Add(lblFreteValor, 1, 0);
            pnlFrte.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlFrte.Location = new System.Drawing.Point(107, 79);
            pnlFrte.Margin = new System.Windows.Forms.Padding(0);
            pnlFrte.Name = "pnlFrte";
            pnlFrte.RowCount = 1;
            pnlFrte.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlFrte.Size = new System.Drawing.Size(546, 31);
            pnlFrte.TabIndex = 5;
            // 
            // txtFrete
            // 
            txtFrete.BorderColor = System.Drawing.Color.Silver;
            txtFrete.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtFrete.BorderWidth = 1;
            txtFrete.ColorEnabled = System.Drawing.SystemColors.Window;
            txtFrete.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            txtFrete.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            txtFrete.DataType = DataType.Currency;
            txtFrete.Decimals = 2;
            txtFrete.IsEnterTab = true;
            txtFrete.IsRequired = false;
            txtFrete.IsSelctAllOnEnter = true;
            txtFrete.Location = new System.Drawing.Point(3, 3);
            txtFrete.Name = "txtFrete";
            txtFrete.Size = new System.Drawing.Size(151, 25);
            txtFrete.TabIndex = 0;
            txtFrete.Text = "0,00";
            txtFrete.TextMaxLength = 0;
            txtFrete.Leave += TxtFrete_Leave;
            // 
            // lblFreteValor
            // 
            lblFreteValor.AutoSize = true;
            lblFreteValor.Dock = System.Windows.Forms.DockStyle.Left;
            lblFreteValor.Location = new System.Drawing.Point(167, 3);
            lblFreteValor.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            lblFreteValor.Name = "lblFreteValor";
            lblFreteValor.Size = new System.Drawing.Size(32, 25);
            lblFreteValor.TabIndex = 1;
            lblFreteValor.Text = "0,00";
            lblFreteValor.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // FrmGeraControleEntrega
            // 
            ClientSize = new System.Drawing.Size(675, 424);
            Name = "FrmGeraControleEntrega";
            Shown += FrmGeraControleEntrega_Shown;
            KeyDown += FrmGeraControleEntrega_KeyDown;
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            groupTipoFrete.ResumeLayout(false);
            groupTipoFrete.PerformLayout();
            pnlTipoFrete.ResumeLayout(false);
            pnlTipoFrete.PerformLayout();
            pnlFrte.ResumeLayout(false);
            pnlFrte.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }


}
