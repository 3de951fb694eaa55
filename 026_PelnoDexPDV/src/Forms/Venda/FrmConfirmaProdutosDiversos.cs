/*
 * A modal dialog, titled "Diversos", collects a unit, a description and a unit price for the
 * product returned by ProdutoHelper.GetProdutoDiverso. InformarProduto opens the dialog with that
 * product's description filled in. When the dialog closes, it reads the cleaned-up values through
 * the private properties backed by GetUnidade, GetDescricao and GetPrecoUnitario. Clicking the
 * confirm button and pressing Enter in the price box run the same validation, which sets
 * DialogResult to OK only when every check passes.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static PelnoDex.PDV.Sistema.Global;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmConfirmaProdutosDiversos : FrmDialogConfirm
    {
        /// <summary>
        /// Returns true only when the dialog ends with OK and yields a non-empty unit, a non-empty
        /// description and a price above zero. produtoResult is assigned the helper's product on
        /// every path, so callers must check the return value. For example, a confirmed price of 0
        /// makes this return false and leaves the product unmodified.
        /// </summary>
        public static bool InformarProduto(out ProdutoVW produtoResult)
        {
            produtoResult = ProdutoHelper.GetProdutoDiverso();

            string unidade = null;
            string descricao = null;
            decimal precoUnitario = 0;

            // The ProdutoVO casts assume the helper returns that type at runtime; any other type
            // throws InvalidCastException.
            using (FrmConfirmaProdutosDiversos frm = new FrmConfirmaProdutosDiversos(((ProdutoVO)produtoResult).Descricao))
            {
                if (frm.ShowDialog(PDV.Sistema.Global.FrmMain) == DialogResult.OK)
                {
                    unidade = frm.Unidade;
                    descricao = frm.Descricao;
                    precoUnitario = frm.PrecoUnitario;
                }

                // GetUnidade never returns an empty string, so the unit test fails only when the
                // dialog was not confirmed and unidade is still null.
                if (!string.IsNullOrEmpty(unidade) && !string.IsNullOrEmpty(descricao) && precoUnitario > 0)
                {                    
                    ((ProdutoVO)produtoResult).Descricao = descricao;
                    ((ProdutoVO)produtoResult).Unidade = unidade;
                    ((ProdutoVO)produtoResult).PrecoVenda = precoUnitario;
                    // The typed price is written to both PrecoVenda and PrecoTabela.
                    produtoResult.PrecoTabela = precoUnitario;
                    return true;
                }
                else
                {
                    return false;
                }
            }            
        }
        /// <summary>
        /// Each read recomputes its value from the current text box contents, so these are read
        /// after ShowDialog but inside the using block, before the form is disposed.
        /// </summary>
        private string Unidade => GetUnidade();
        private string Descricao => GetDescricao();
        private decimal PrecoUnitario => GetPrecoUnitario();
        private IContainer components = null;
        private TableLayoutPanel pnlLayout;
        private Label lblPrecoUnitario;
        private Label lblDescricao;
        private Label lblUnidade;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtPrecoUnitario;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDescricao;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtUnidade;

        public FrmConfirmaProdutosDiversos()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmConfirmaProdutosDiversos(string descricao) : this()
        {            
            // With these defaults, confirming without typing a price gives 0, and InformarProduto
            // then returns false.
            txtUnidade.Text = "UN";
            txtDescricao.Text = descricao;
            txtPrecoUnitario.Text = "0";
        }

        private void InitComponent()
        {
            Title = "Diversos";
            ActiveControl = txtDescricao;

            pnlLayout.Font = new System.Drawing.Font(this.Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);
            
            // This overrides the designer's true value because it runs after InitializeComponent.
            // Enter in the price box therefore reaches TxtPrecoUnitario_KeyPress and confirms
            // instead of moving focus.
            txtPrecoUnitario.IsEnterTab = false;            
            
            this.BtnConfirmar.Click += BtnConfirmar_Click;
        }

        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
            // Escape closes the form without OK, which InformarProduto treats as a cancel.
            ControlUtils.CloseFormWhenEscapeKeyPress(this, e);
        }

        private string GetUnidade()
        {
            // The unit is trimmed, filtered, cut to at most two characters and upper-cased; if
            // nothing is left, it falls back to "UN".
            string unidade = StringUtils.StrMax(StringUtils.RemoveInvalidChars(StringUtils.OnlyAlphaChars(txtUnidade.Text.Trim())), 2).ToUpper();
            if (string.IsNullOrEmpty(unidade))
            {
                unidade = "UN";
            }
            return unidade;
        }

        /// <summary>
        /// The description is capped at 60 characters and upper-cased, with no fallback. A
        /// description that ends up empty makes InformarProduto return false.
        /// </summary>
        private string GetDescricao() => StringUtils.StrMax(StringUtils.RemoveInvalidChars(txtDescricao.Text.Trim()), 60).ToUpper();

        private decimal GetPrecoUnitario()
        {
            decimal precoUnitario = txtPrecoUnitario.DecimalValue;
            // Negative prices are clamped to 0, which InformarProduto then rejects.
            if (precoUnitario < 0)
            {
                precoUnitario = 0;
            }
            return precoUnitario;
        }

        #region Events
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // The checks run in field order and stop at the first failure, leaving
                // DialogResult unset so the dialog stays open.
                if (PdvControlUtils.IsEmpty(txtUnidade, lblUnidade))
                {
                    return;
                }
                else if (PdvControlUtils.IsEmpty(txtDescricao, lblDescricao))
                {
                    return;
                }
                if (!ControlUtils.ValidarNumericField(txtPrecoUnitario, lblPrecoUnitario, false))
                {
                    return;
                }

                // Setting DialogResult closes the modal dialog and makes ShowDialog return OK.
                this.DialogResult = DialogResult.OK;                
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void FrmConfirmaProdutosDiversos_Shown(object sender, EventArgs e)
        {
            try
            {
                this.Update();
                txtUnidade.SelectAll();
            }
            catch (Exception ex)
            {
                ShowError(ex);
                // If an error occurs while showing the form, the dialog closes without OK, and
                // InformarProduto returns false.
                this.Close();
            }
        }

        private void TxtPrecoUnitario_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // '\r' is the Enter key; marking the event handled suppresses the control's
                // default handling before confirming.
                if (e.KeyChar == '\r')
                {
                    e.Handled = true;
                    BtnConfirmar_Click(this.BtnConfirmar, e);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            txtPrecoUnitario = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            txtDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            lblPrecoUnitario = new System.Windows.Forms.Label();
            lblDescricao = new System.Windows.Forms.Label();
            lblUnidade = new System.Windows.Forms.Label();
            txtUnidade = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            pnlMain.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlLayout.SuspendLayout();
            SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.Size = new System.Drawing.Size(522, 203);
            // 
            // titleBar
            // 
            titleBar.Size = new System.Drawing.Size(522, 32);
            // 
            // pnlContent
            // 
            pnlContent.Controls.Add(pnlLayout);
            pnlContent.Size = new System.Drawing.Size(522, 115);
            // 
            // bottomBar
            // 
            bottomBar.Location = new System.Drawing.Point(0, 147);
            bottomBar.Size = new System.Drawing.Size(522, 56);
            // 
            // pnlLayout
            // 
            pnlLayout.ColumnCount = 2;
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayout.Controls.Add(txtPrecoUnitario, 1, 2);
            pnlLayout.Controls.Add(txtDescricao, 1, 1);
            pnlLayout.Controls.Add(lblPrecoUnitario, 0, 2);
            pnlLayout.Controls.Add(lblDescricao, 0, 1);
            pnlLayout.Controls.Add(lblUnidade, 0, 0);
            pnlLayout.Controls.Add(txtUnidade, 1, 0);
            pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlLayout.Location = new System.Drawing.Point(10, 10);
            pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 4;
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            pnlLayout.Size = new System.Drawing.Size(502, 95);
            pnlLayout.TabIndex = 0;
            // 
            // txtPrecoUnitario
            // 
            txtPrecoUnitario.BorderColor = System.Drawing.Color.Silver;
            txtPrecoUnitario.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtPrecoUnitario.BorderWidth = 1;
            txtPrecoUnitario.ColorEnabled = System.Drawing.SystemColors.Window;
            txtPrecoUnitario.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            txtPrecoUnitario.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            txtPrecoUnitario.DataType = Veltatec.Base.Enums.DataType.Double;
            txtPrecoUnitario.Decimals = 2;
            txtPrecoUnitario.IsEnterTab = true;
            txtPrecoUnitario.IsRequired = false;
            txtPrecoUnitario.IsSelctAllOnEnter = true;
            txtPrecoUnitario.Location = new System.Drawing.Point(78, 65);
            txtPrecoUnitario.Name = "txtPrecoUnitario";
            txtPrecoUnitario.Size = new System.Drawing.Size(146, 25);
            txtPrecoUnitario.TabIndex = 7;
            txtPrecoUnitario.TextMaxLength = 0;
            txtPrecoUnitario.KeyPress += TxtPrecoUnitario_KeyPress;
            // 
            // txtDescricao
            // 
            txtDescricao.BorderColor = System.Drawing.Color.Silver;
            txtDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtDescricao.BorderWidth = 1;
            txtDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            txtDescricao.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            txtDescricao.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            txtDescricao.DataType = Veltatec.Base.Enums.DataType.String;
            txtDescricao.Decimals = 2;
            txtDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            txtDescricao.IsEnterTab = true;
            txtDescricao.IsRequired = false;
            txtDescricao.IsSelctAllOnEnter = true;
            txtDescricao.Location = new System.Drawing.Point(78, 34);
            txtDescricao.Name = "txtDescricao";
            txtDescricao.Size = new System.Drawing.Size(421, 25);
            txtDescricao.TabIndex = 6;
            txtDescricao.TextMaxLength = 0;
            // 
            // lblPrecoUnitario
            // 
            lblPrecoUnitario.AutoSize = true;
            lblPrecoUnitario.Dock = System.Windows.Forms.DockStyle.Fill;
            lblPrecoUnitario.Location = new System.Drawing.Point(3, 63);
            lblPrecoUnitario.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            lblPrecoUnitario.Name = "lblPrecoUnitario";
            lblPrecoUnitario.Size = new System.Drawing.Size(69, 29);
            lblPrecoUnitario.TabIndex = 3;
            lblPrecoUnitario.Text = "Pr. Venda:";
            lblPrecoUnitario.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDescricao
            // 
            lblDescricao.AutoSize = true;
            lblDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            lblDescricao.Location = new System.Drawing.Point(3, 32);
            lblDescricao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            lblDescricao.Name = "lblDescricao";
            lblDescricao.Size = new System.Drawing.Size(69, 29);
            lblDescricao.TabIndex = 2;
            lblDescricao.Text = "Descrição:";
            lblDescricao.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblUnidade
            // 
            lblUnidade.AutoSize = true;
            lblUnidade.Dock = System.Windows.Forms.DockStyle.Fill;
            lblUnidade.Location = new System.Drawing.Point(3, 1);
            lblUnidade.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            lblUnidade.Name = "lblUnidade";
            lblUnidade.Size = new System.Drawing.Size(69, 29);
            lblUnidade.TabIndex = 0;
            lblUnidade.Text = "UN:";
            lblUnidade.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtUnidade
            // 
            txtUnidade.BorderColor = System.Drawing.Color.Silver;
            txtUnidade.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtUnidade.BorderWidth = 1;
            txtUnidade.ColorEnabled = System.Drawing.SystemColors.Window;
            txtUnidade.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            txtUnidade.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            txtUnidade.DataType = Veltatec.Base.Enums.DataType.String;
            txtUnidade.Decimals = 2;
            txtUnidade.IsEnterTab = true;
            txtUnidade.IsRequired = false;
            txtUnidade.IsSelctAllOnEnter = true;
            txtUnidade.Location = new System.Drawing.Point(78, 3);
            txtUnidade.Name = "txtUnidade";
            txtUnidade.Size = new System.Drawing.Size(146, 25);
            txtUnidade.TabIndex = 5;
            txtUnidade.TextMaxLength = 0;
            // 
            // FrmConfirmaProdutosDiversos
            // 
            ClientSize = new System.Drawing.Size(524, 205);
            Name = "FrmConfirmaProdutosDiversos";
            Shown += FrmConfirmaProdutosDiversos_Shown;
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ResumeLayout(false);

        }
        #endregion
    }
}
