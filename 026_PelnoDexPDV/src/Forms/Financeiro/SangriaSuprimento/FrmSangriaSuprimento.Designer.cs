namespace PelnoDex.PDV.Forms.Financeiro.SangriaSuprimento
{
    partial class FrmSangriaSuprimento
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSangriaSuprimento));
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlCentroCustoGestor = new System.Windows.Forms.TableLayoutPanel();
            this.txtCentroGestorDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtCentroCustoGestor = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.txtObservacao = new Veltatec.Util.Lib.Windows.Controls.PMemoBox();
            this.lblValor = new System.Windows.Forms.Label();
            this.lblCentroCustoGestor = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.cmbTipoSangria = new System.Windows.Forms.ComboBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlCentroCustoGestor.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(665, 345);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(665, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(665, 257);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 289);
            this.bottomBar.Size = new System.Drawing.Size(665, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.AutoSize = true;
            this.pnlLayout.ColumnCount = 3;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.txtValor, 1, 1);
            this.pnlLayout.Controls.Add(this.pnlCentroCustoGestor, 1, 2);
            this.pnlLayout.Controls.Add(this.txtObservacao, 1, 3);
            this.pnlLayout.Controls.Add(this.lblValor, 0, 1);
            this.pnlLayout.Controls.Add(this.lblCentroCustoGestor, 0, 2);
            this.pnlLayout.Controls.Add(this.label1, 0, 3);
            this.pnlLayout.Controls.Add(this.lblInfo, 0, 0);
            this.pnlLayout.Controls.Add(this.cmbTipoSangria, 2, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(645, 237);
            this.pnlLayout.TabIndex = 0;
            // 
            // txtValor
            // 
            this.txtValor.BorderColor = System.Drawing.Color.Silver;
            this.txtValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValor.BorderWidth = 1;
            this.txtValor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValor.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtValor.Decimals = 2;
            this.txtValor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtValor.IsEnterTab = true;
            this.txtValor.IsRequired = false;
            this.txtValor.IsSelctAllOnEnter = true;
            this.txtValor.Location = new System.Drawing.Point(108, 42);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(149, 25);
            this.txtValor.TabIndex = 4;
            this.txtValor.Text = "0,00";
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.TextMaxLength = 0;
            // 
            // pnlCentroCustoGestor
            // 
            this.pnlCentroCustoGestor.AutoSize = true;
            this.pnlCentroCustoGestor.ColumnCount = 2;
            this.pnlLayout.SetColumnSpan(this.pnlCentroCustoGestor, 2);
            this.pnlCentroCustoGestor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlCentroCustoGestor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlCentroCustoGestor.Controls.Add(this.txtCentroGestorDescricao, 1, 0);
            this.pnlCentroCustoGestor.Controls.Add(this.txtCentroCustoGestor, 0, 0);
            this.pnlCentroCustoGestor.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCentroCustoGestor.Location = new System.Drawing.Point(105, 71);
            this.pnlCentroCustoGestor.Margin = new System.Windows.Forms.Padding(0);
            this.pnlCentroCustoGestor.Name = "pnlCentroCustoGestor";
            this.pnlCentroCustoGestor.RowCount = 1;
            this.pnlCentroCustoGestor.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlCentroCustoGestor.Size = new System.Drawing.Size(540, 31);
            this.pnlCentroCustoGestor.TabIndex = 6;
            // 
            // txtCentroGestorDescricao
            // 
            this.txtCentroGestorDescricao.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCentroGestorDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtCentroGestorDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCentroGestorDescricao.BorderWidth = 1;
            this.txtCentroGestorDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtCentroGestorDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtCentroGestorDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtCentroGestorDescricao.DataType = Veltatec.Base.Enums.DataType.Undefined;
            this.txtCentroGestorDescricao.Decimals = 2;
            this.txtCentroGestorDescricao.Enabled = false;
            this.txtCentroGestorDescricao.IsEnterTab = true;
            this.txtCentroGestorDescricao.IsRequired = false;
            this.txtCentroGestorDescricao.IsSelctAllOnEnter = true;
            this.txtCentroGestorDescricao.Location = new System.Drawing.Point(158, 3);
            this.txtCentroGestorDescricao.Name = "txtCentroGestorDescricao";
            this.txtCentroGestorDescricao.Size = new System.Drawing.Size(379, 25);
            this.txtCentroGestorDescricao.TabIndex = 1;
            this.txtCentroGestorDescricao.TextMaxLength = 0;
            // 
            // txtCentroCustoGestor
            // 
            this.txtCentroCustoGestor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCentroCustoGestor.BorderColor = System.Drawing.Color.Silver;
            this.txtCentroCustoGestor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCentroCustoGestor.BorderWidth = 1;
            this.txtCentroCustoGestor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtCentroCustoGestor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtCentroCustoGestor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtCentroCustoGestor.DataType = Veltatec.Base.Enums.DataType.Id;
            this.txtCentroCustoGestor.Decimals = 2;
            this.txtCentroCustoGestor.DefaultTextControl = null;
            this.txtCentroCustoGestor.EntityType = null;
            this.txtCentroCustoGestor.Expressions = null;
            this.txtCentroCustoGestor.FormSearchType = null;
            this.txtCentroCustoGestor.IsEnterTab = false;
            this.txtCentroCustoGestor.IsRequired = false;
            this.txtCentroCustoGestor.IsSelctAllOnEnter = true;
            this.txtCentroCustoGestor.Location = new System.Drawing.Point(3, 3);
            this.txtCentroCustoGestor.Name = "txtCentroCustoGestor";
            this.txtCentroCustoGestor.ShowTriggerButton = true;
            this.txtCentroCustoGestor.Size = new System.Drawing.Size(149, 25);
            this.txtCentroCustoGestor.TabIndex = 0;
            this.txtCentroCustoGestor.TextMaxLength = 0;
            this.txtCentroCustoGestor.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtCentroCustoGestor.TriggerImage")));
            // 
            // txtObservacao
            // 
            this.txtObservacao.BorderColor = System.Drawing.Color.Silver;
            this.txtObservacao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtObservacao.BorderWidth = 1;
            this.txtObservacao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtObservacao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtObservacao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.pnlLayout.SetColumnSpan(this.txtObservacao, 2);
            this.txtObservacao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtObservacao.IsRequired = false;
            this.txtObservacao.Location = new System.Drawing.Point(108, 105);
            this.txtObservacao.Multiline = true;
            this.txtObservacao.Name = "txtObservacao";
            this.txtObservacao.Size = new System.Drawing.Size(534, 112);
            this.txtObservacao.TabIndex = 7;
            this.txtObservacao.TextMaxLength = 0;
            this.txtObservacao.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtObservacao_KeyDown);
            // 
            // lblValor
            // 
            this.lblValor.AutoSize = true;
            this.lblValor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValor.Location = new System.Drawing.Point(1, 40);
            this.lblValor.Margin = new System.Windows.Forms.Padding(1);
            this.lblValor.Name = "lblValor";
            this.lblValor.Size = new System.Drawing.Size(103, 30);
            this.lblValor.TabIndex = 1;
            this.lblValor.Text = "Valor:";
            this.lblValor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCentroCustoGestor
            // 
            this.lblCentroCustoGestor.AutoSize = true;
            this.lblCentroCustoGestor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCentroCustoGestor.Location = new System.Drawing.Point(1, 72);
            this.lblCentroCustoGestor.Margin = new System.Windows.Forms.Padding(1);
            this.lblCentroCustoGestor.Name = "lblCentroCustoGestor";
            this.lblCentroCustoGestor.Size = new System.Drawing.Size(103, 29);
            this.lblCentroCustoGestor.TabIndex = 2;
            this.lblCentroCustoGestor.Text = "Centro de Custo:";
            this.lblCentroCustoGestor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(1, 103);
            this.label1.Margin = new System.Windows.Forms.Padding(1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 18);
            this.label1.TabIndex = 3;
            this.label1.Text = "Observação:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.pnlLayout.SetColumnSpan(this.lblInfo, 3);
            this.lblInfo.Location = new System.Drawing.Point(1, 1);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(1, 1, 1, 20);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(128, 18);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "Preencha os campos";
            // 
            // cmbTipoSangria
            // 
            this.cmbTipoSangria.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbTipoSangria.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTipoSangria.FormattingEnabled = true;
            this.cmbTipoSangria.IntegralHeight = false;
            this.cmbTipoSangria.Location = new System.Drawing.Point(263, 42);
            this.cmbTipoSangria.Name = "cmbTipoSangria";
            this.cmbTipoSangria.Size = new System.Drawing.Size(379, 26);
            this.cmbTipoSangria.TabIndex = 5;
            // 
            // FrmSangriaSuprimento
            // 
            this.ClientSize = new System.Drawing.Size(667, 347);
            this.Name = "FrmSangriaSuprimento";
            this.Shown += new System.EventHandler(this.FrmEfetuaSangriaSuprimento_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlCentroCustoGestor.ResumeLayout(false);
            this.pnlCentroCustoGestor.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblValor;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtValor;
        private System.Windows.Forms.Label label1;
        private Veltatec.Util.Lib.Windows.Controls.PMemoBox txtObservacao;
        private System.Windows.Forms.TableLayoutPanel pnlCentroCustoGestor;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtCentroGestorDescricao;
        private Veltatec.Win.UI.Gui.Controls.SearchBox txtCentroCustoGestor;
        private System.Windows.Forms.Label lblCentroCustoGestor;
        private System.Windows.Forms.ComboBox cmbTipoSangria;
    }
}
