/*
 * Shows a modal dialog that asks for the customer's document number (CPF or CNPJ) and gives the
 * static ObtemCpf caller only the digits typed. The text box starts with no data type. Leaving the
 * field or pressing Enter picks CPF or CNPJ formatting from the digit count, and clearing every
 * digit resets the type so it can be picked again. Confirming checks for an empty field and then
 * for a validation error before closing with OK.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Gui.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmVendaCpfNaNota : FrmDialogConfirm
    {
        #region Métodos estáticos

        /// <summary>
        /// Obtém o CPF do cliente
        /// </summary>
        /// <param name="owner">Formulário PAI</param>
        public static bool ObtemCpf(IWin32Window owner, out string cpf)
        {
            cpf = string.Empty;
            using (FrmVendaCpfNaNota frm = new FrmVendaCpfNaNota())
            {
                frm.ShowDialog(owner);

                bool informado = frm.DialogResult == DialogResult.OK;
                if (informado)
                {
                    cpf = frm.Cpf;
                }

                return informado;
            }
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Digits only, so punctuation from the formatted mask never reaches the caller.
        /// </summary>
        internal string Cpf => StringUtils.OnlyNumericChars(txtCpf.Text);

        #endregion

        #region Construtor

        public FrmVendaCpfNaNota()
        {
            this.InitializeComponent();

            this.InitComponent();
        }

        #endregion
        private TableLayoutPanel pnlLayout;
        private Label lblCpf;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtCpf;
        private IContainer components = null;

        private void InitComponent()
        {
            this.Title = "CPF na Nota";
            // Puts the caret in the document field as soon as the dialog opens.
            this.ActiveControl = txtCpf;

            this.pnlLayout.Font = new Font(this.Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);

            this.pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            this.BtnCancelar.Text = "Ignorar";
            // This confirm handler stops at the first failed check without setting DialogResult,
            // so the dialog stays open for a correction.
            this.BtnConfirmar.Click += this.FrmVendaCpfNaNota_Click;
        }

        private void FrmVendaCpfNaNota_Click(object sender, EventArgs e)
        {
            try
            {
                // Exits when FieldIsNull, which is given the label, reports the field as empty.
                if (this.txtCpf.FieldIsNull(this.lblCpf))
                {
                    return;
                }

                if (!string.IsNullOrEmpty(this.txtCpf.ValidationError))
                {
                    this.ShowWarning(nameof(FrmVendaCpfNaNota_Click), this.txtCpf.ValidationError);

                    // Focusing and selecting the whole text lets the user retype the number
                    // straight away.
                    this.txtCpf.Focus();
                    this.txtCpf.SelectAll();

                    return;
                }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void TxtCpf_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter is suppressed so the box does not handle the key itself; the type is set
                // and the value validated before the confirm click runs its checks.
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    e.Handled = true;

                    this.FormatarCampoCpfCnpj();

                    this.txtCpf.ValidateTextValue();

                    this.BtnConfirmar.PerformClick();
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Chooses the type only while it is None. Fourteen digits, as in a CNPJ, give
        /// CnpjFormatted; eleven digits, or any other count, give CpfFormatted.
        /// </summary>
        private void FormatarCampoCpfCnpj()
        {
            var numeros = StringUtils.OnlyNumericChars(txtCpf.Text);

            if (txtCpf.DataType == DataType.None)
            {
                txtCpf.DataType = numeros.Length == 14
                    ? DataType.CnpjFormatted
                    : DataType.CpfFormatted;
            }
        }

        private void TxtCpf_Leave(object sender, EventArgs e)
        {
            try
            {
                var numeros = StringUtils.OnlyNumericChars(txtCpf.Text);
                // With no digits the type stays None, so an empty field gets no mask on leave.
                if (StringUtils.IsEmpty(numeros))
                {
                    return;
                }

                this.FormatarCampoCpfCnpj();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void TxtCpf_TextChanged(object sender, EventArgs e)
        {
            try
            {
                var numeros = StringUtils.OnlyNumericChars(txtCpf.Text);
                // Clearing every digit resets the type to None, so the next leave or Enter chooses
                // CPF or CNPJ again from the new count.
                if (StringUtils.IsEmpty(numeros))
                {
                    txtCpf.DataType = DataType.None;
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        #region Cleanup

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Places the label and the text box side by side in the first row of pnlLayout. The text
        /// box starts untyped and not required, and its three handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblCpf = new System.Windows.Forms.Label();
            this.txtCpf = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(393, 160);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(393, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(393, 72);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 104);
            this.bottomBar.Size = new System.Drawing.Size(393, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Controls.Add(this.lblCpf, 0, 0);
            this.pnlLayout.Controls.Add(this.txtCpf, 1, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(373, 52);
            this.pnlLayout.TabIndex = 0;
            // 
            // lblCpf
            // 
            this.lblCpf.AutoSize = true;
            this.lblCpf.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCpf.Location = new System.Drawing.Point(3, 13);
            this.lblCpf.Margin = new System.Windows.Forms.Padding(3);
            this.lblCpf.Name = "lblCpf";
            this.lblCpf.Size = new System.Drawing.Size(101, 22);
            this.lblCpf.TabIndex = 1;
            this.lblCpf.Text = "Nr. Documento:";
            this.lblCpf.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCpf
            // 
            this.txtCpf.BorderColor = System.Drawing.Color.Silver;
            this.txtCpf.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCpf.BorderWidth = 1;
            this.txtCpf.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtCpf.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtCpf.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtCpf.DataType = Veltatec.Base.Enums.DataType.None;
            this.txtCpf.Decimals = 2;
            this.txtCpf.IsEnterTab = true;
            this.txtCpf.IsRequired = false;
            this.txtCpf.IsSelctAllOnEnter = true;
            this.txtCpf.Location = new System.Drawing.Point(110, 13);
            this.txtCpf.Name = "txtCpf";
            this.txtCpf.Size = new System.Drawing.Size(255, 22);
            this.txtCpf.TabIndex = 2;
            this.txtCpf.TextMaxLength = 0;
            this.txtCpf.TextChanged += new System.EventHandler(this.TxtCpf_TextChanged);
            this.txtCpf.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtCpf_KeyDown);
            this.txtCpf.Leave += new System.EventHandler(this.TxtCpf_Leave);
            // 
            // FrmVendaCpfNaNota
            // 
            this.ClientSize = new System.Drawing.Size(395, 162);
            this.Name = "FrmVendaCpfNaNota";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
