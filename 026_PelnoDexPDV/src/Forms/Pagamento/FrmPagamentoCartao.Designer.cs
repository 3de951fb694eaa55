using System.ComponentModel;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public partial class FrmPagamentoCartao
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #region Windows Form Designer generated code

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPagamentoCartao));
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlBandeira = new System.Windows.Forms.TableLayoutPanel();
            this.txtBandeiraDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtBandeira = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.lblBandeira = new System.Windows.Forms.Label();
            this.pnlPlano = new System.Windows.Forms.TableLayoutPanel();
            this.txtPlanoDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtPlano = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.lblValorPagamento = new System.Windows.Forms.Label();
            this.txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblRede = new System.Windows.Forms.Label();
            this.lblPlano = new System.Windows.Forms.Label();
            this.lblParcelas = new System.Windows.Forms.Label();
            this.lblNrAutorizacao = new System.Windows.Forms.Label();
            this.lblNrDoc = new System.Windows.Forms.Label();
            this.txtParcelas = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtNrAutorizacao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtNrDoc = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlRede = new System.Windows.Forms.TableLayoutPanel();
            this.txtRedeDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtRede = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.groupMeioPagamento = new System.Windows.Forms.GroupBox();
            this.listBoxMeioPagamento = new System.Windows.Forms.ListBox();
            this.pnlPagamentoContent.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlBandeira.SuspendLayout();
            this.pnlPlano.SuspendLayout();
            this.pnlRede.SuspendLayout();
            this.groupMeioPagamento.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPagamentoContent
            // 
            this.pnlPagamentoContent.Controls.Add(this.pnlLayout);
            this.pnlPagamentoContent.Size = new System.Drawing.Size(698, 373);
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(718, 572);
            // 
            // titleBar
            // 
            ((System.Windows.Forms.Control)this.titleBar).Size = new System.Drawing.Size(718, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Size = new System.Drawing.Size(718, 484);
            // 
            // bottomBar
            // 
            ((System.Windows.Forms.Control)this.bottomBar).Location = new System.Drawing.Point(0, 516);
            ((System.Windows.Forms.Control)this.bottomBar).Size = new System.Drawing.Size(718, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.Controls.Add(this.pnlBandeira, 1, 2);
            this.pnlLayout.Controls.Add(this.lblBandeira, 0, 2);
            this.pnlLayout.Controls.Add(this.pnlPlano, 1, 3);
            this.pnlLayout.Controls.Add(this.lblValorPagamento, 0, 7);
            this.pnlLayout.Controls.Add(this.txtValor, 1, 7);
            this.pnlLayout.Controls.Add(this.lblRede, 0, 1);
            this.pnlLayout.Controls.Add(this.lblPlano, 0, 3);
            this.pnlLayout.Controls.Add(this.lblParcelas, 0, 4);
            this.pnlLayout.Controls.Add(this.lblNrAutorizacao, 0, 5);
            this.pnlLayout.Controls.Add(this.lblNrDoc, 0, 6);
            this.pnlLayout.Controls.Add(this.txtParcelas, 1, 4);
            this.pnlLayout.Controls.Add(this.txtNrAutorizacao, 1, 5);
            this.pnlLayout.Controls.Add(this.txtNrDoc, 1, 6);
            this.pnlLayout.Controls.Add(this.pnlRede, 1, 1);
            this.pnlLayout.Controls.Add(this.groupMeioPagamento, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 9;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(698, 363);
            this.pnlLayout.TabIndex = 2;
            // 
            // pnlBandeira
            // 
            this.pnlBandeira.AutoSize = true;
            this.pnlBandeira.ColumnCount = 2;
            this.pnlBandeira.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBandeira.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.pnlBandeira.Controls.Add(this.txtBandeiraDescricao, 1, 0);
            this.pnlBandeira.Controls.Add(this.txtBandeira, 0, 0);
            this.pnlBandeira.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlBandeira.Location = new System.Drawing.Point(167, 115);
            this.pnlBandeira.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBandeira.Name = "pnlBandeira";
            this.pnlBandeira.RowCount = 1;
            this.pnlBandeira.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBandeira.Size = new System.Drawing.Size(531, 41);
            this.pnlBandeira.TabIndex = 9;
            // 
            // txtBandeiraDescricao
            // 
            this.txtBandeiraDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtBandeiraDescricao.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtBandeiraDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtBandeiraDescricao.BorderWidth = 1;
            this.txtBandeiraDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtBandeiraDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtBandeiraDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtBandeiraDescricao.DataType = Veltatec.Base.Enums.DataType.Text;
            this.txtBandeiraDescricao.Decimals = 2;
            this.txtBandeiraDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBandeiraDescricao.Enabled = false;
            this.txtBandeiraDescricao.IsEnterTab = true;
            this.txtBandeiraDescricao.IsRequired = false;
            this.txtBandeiraDescricao.IsSelctAllOnEnter = true;
            this.txtBandeiraDescricao.Location = new System.Drawing.Point(148, 3);
            this.txtBandeiraDescricao.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.txtBandeiraDescricao.Name = "txtBandeiraDescricao";
            this.txtBandeiraDescricao.Size = new System.Drawing.Size(382, 35);
            this.txtBandeiraDescricao.TabIndex = 1;
            this.txtBandeiraDescricao.TextMaxLength = 0;
            // 
            // txtBandeira
            // 
            this.txtBandeira.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBandeira.BorderColor = System.Drawing.Color.Silver;
            this.txtBandeira.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtBandeira.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtBandeira.BorderWidth = 1;
            this.txtBandeira.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtBandeira.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtBandeira.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtBandeira.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtBandeira.Decimals = 2;
            this.txtBandeira.DefaultTextControl = null;
            this.txtBandeira.EntityType = null;
            this.txtBandeira.Expressions = null;
            this.txtBandeira.FormSearchType = null;
            this.txtBandeira.IsEnterTab = false;
            this.txtBandeira.IsRequired = false;
            this.txtBandeira.IsSelctAllOnEnter = true;
            this.txtBandeira.Location = new System.Drawing.Point(3, 3);
            this.txtBandeira.Name = "txtBandeira";
            this.txtBandeira.ShowTriggerButton = true;
            this.txtBandeira.Size = new System.Drawing.Size(139, 35);
            this.txtBandeira.TabIndex = 0;
            this.txtBandeira.TextMaxLength = 0;
            this.txtBandeira.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtBandeira.TriggerImage")));
            // 
            // lblBandeira
            // 
            this.lblBandeira.AutoSize = true;
            this.lblBandeira.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblBandeira.Location = new System.Drawing.Point(3, 116);
            this.lblBandeira.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblBandeira.Name = "lblBandeira";
            this.lblBandeira.Size = new System.Drawing.Size(161, 39);
            this.lblBandeira.TabIndex = 2;
            this.lblBandeira.Text = "Bandeira:";
            this.lblBandeira.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlPlano
            // 
            this.pnlPlano.AutoSize = true;
            this.pnlPlano.ColumnCount = 2;
            this.pnlPlano.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPlano.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.pnlPlano.Controls.Add(this.txtPlanoDescricao, 1, 0);
            this.pnlPlano.Controls.Add(this.txtPlano, 0, 0);
            this.pnlPlano.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPlano.Location = new System.Drawing.Point(167, 156);
            this.pnlPlano.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPlano.Name = "pnlPlano";
            this.pnlPlano.RowCount = 1;
            this.pnlPlano.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPlano.Size = new System.Drawing.Size(531, 41);
            this.pnlPlano.TabIndex = 10;
            // 
            // txtPlanoDescricao
            // 
            this.txtPlanoDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtPlanoDescricao.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtPlanoDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPlanoDescricao.BorderWidth = 1;
            this.txtPlanoDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtPlanoDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtPlanoDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtPlanoDescricao.DataType = Veltatec.Base.Enums.DataType.Text;
            this.txtPlanoDescricao.Decimals = 2;
            this.txtPlanoDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtPlanoDescricao.Enabled = false;
            this.txtPlanoDescricao.IsEnterTab = true;
            this.txtPlanoDescricao.IsRequired = false;
            this.txtPlanoDescricao.IsSelctAllOnEnter = true;
            this.txtPlanoDescricao.Location = new System.Drawing.Point(148, 3);
            this.txtPlanoDescricao.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.txtPlanoDescricao.Name = "txtPlanoDescricao";
            this.txtPlanoDescricao.Size = new System.Drawing.Size(382, 35);
            this.txtPlanoDescricao.TabIndex = 1;
            this.txtPlanoDescricao.TextMaxLength = 0;
            // 
            // txtPlano
            // 
            this.txtPlano.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPlano.BorderColor = System.Drawing.Color.Silver;
            this.txtPlano.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtPlano.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPlano.BorderWidth = 1;
            this.txtPlano.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtPlano.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtPlano.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtPlano.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtPlano.Decimals = 2;
            this.txtPlano.DefaultTextControl = null;
            this.txtPlano.EntityType = null;
            this.txtPlano.Expressions = null;
            this.txtPlano.FormSearchType = null;
            this.txtPlano.IsEnterTab = false;
            this.txtPlano.IsRequired = false;
            this.txtPlano.IsSelctAllOnEnter = true;
            this.txtPlano.Location = new System.Drawing.Point(3, 3);
            this.txtPlano.Name = "txtPlano";
            this.txtPlano.ShowTriggerButton = true;
            this.txtPlano.Size = new System.Drawing.Size(139, 35);
            this.txtPlano.TabIndex = 0;
            this.txtPlano.TextMaxLength = 0;
            this.txtPlano.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtPlano.TriggerImage")));
            // 
            // lblValorPagamento
            // 
            this.lblValorPagamento.AutoSize = true;
            this.lblValorPagamento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorPagamento.Location = new System.Drawing.Point(3, 321);
            this.lblValorPagamento.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorPagamento.Name = "lblValorPagamento";
            this.lblValorPagamento.Size = new System.Drawing.Size(161, 39);
            this.lblValorPagamento.TabIndex = 7;
            this.lblValorPagamento.Text = "Vlr. Pagamento:";
            this.lblValorPagamento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtValor
            // 
            this.txtValor.BorderColor = System.Drawing.Color.Silver;
            this.txtValor.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValor.BorderWidth = 1;
            this.txtValor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValor.DataType = Veltatec.Base.Enums.DataType.Money;
            this.txtValor.Decimals = 2;
            this.txtValor.IsEnterTab = true;
            this.txtValor.IsRequired = false;
            this.txtValor.IsSelctAllOnEnter = true;
            this.txtValor.Location = new System.Drawing.Point(170, 323);
            this.txtValor.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(185, 35);
            this.txtValor.TabIndex = 13;
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.TextMaxLength = 0;
            // 
            // lblRede
            // 
            this.lblRede.AutoSize = true;
            this.lblRede.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblRede.Location = new System.Drawing.Point(3, 75);
            this.lblRede.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblRede.Name = "lblRede";
            this.lblRede.Size = new System.Drawing.Size(161, 39);
            this.lblRede.TabIndex = 1;
            this.lblRede.Text = "Rede:";
            this.lblRede.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPlano
            // 
            this.lblPlano.AutoSize = true;
            this.lblPlano.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPlano.Location = new System.Drawing.Point(3, 157);
            this.lblPlano.Margin = new System.Windows.Forms.Padding(3, 1, 3, 0);
            this.lblPlano.Name = "lblPlano";
            this.lblPlano.Size = new System.Drawing.Size(161, 40);
            this.lblPlano.TabIndex = 3;
            this.lblPlano.Text = "Plano:";
            this.lblPlano.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblParcelas
            // 
            this.lblParcelas.AutoSize = true;
            this.lblParcelas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblParcelas.Location = new System.Drawing.Point(3, 198);
            this.lblParcelas.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblParcelas.Name = "lblParcelas";
            this.lblParcelas.Size = new System.Drawing.Size(161, 39);
            this.lblParcelas.TabIndex = 4;
            this.lblParcelas.Text = "Parcelas:";
            this.lblParcelas.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblNrAutorizacao
            // 
            this.lblNrAutorizacao.AutoSize = true;
            this.lblNrAutorizacao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNrAutorizacao.Location = new System.Drawing.Point(3, 239);
            this.lblNrAutorizacao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblNrAutorizacao.Name = "lblNrAutorizacao";
            this.lblNrAutorizacao.Size = new System.Drawing.Size(161, 39);
            this.lblNrAutorizacao.TabIndex = 5;
            this.lblNrAutorizacao.Text = "Nr. Autorização:";
            this.lblNrAutorizacao.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblNrDoc
            // 
            this.lblNrDoc.AutoSize = true;
            this.lblNrDoc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNrDoc.Location = new System.Drawing.Point(3, 280);
            this.lblNrDoc.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblNrDoc.Name = "lblNrDoc";
            this.lblNrDoc.Size = new System.Drawing.Size(161, 39);
            this.lblNrDoc.TabIndex = 6;
            this.lblNrDoc.Text = "Nr. Doc:";
            this.lblNrDoc.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtParcelas
            // 
            this.txtParcelas.BorderColor = System.Drawing.Color.Silver;
            this.txtParcelas.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtParcelas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtParcelas.BorderWidth = 1;
            this.txtParcelas.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtParcelas.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtParcelas.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtParcelas.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtParcelas.Decimals = 2;
            this.txtParcelas.IsEnterTab = true;
            this.txtParcelas.IsRequired = false;
            this.txtParcelas.IsSelctAllOnEnter = true;
            this.txtParcelas.Location = new System.Drawing.Point(170, 200);
            this.txtParcelas.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
            this.txtParcelas.Name = "txtParcelas";
            this.txtParcelas.Size = new System.Drawing.Size(139, 35);
            this.txtParcelas.TabIndex = 10;
            this.txtParcelas.TextMaxLength = 0;
            // 
            // txtNrAutorizacao
            // 
            this.txtNrAutorizacao.BorderColor = System.Drawing.Color.Silver;
            this.txtNrAutorizacao.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtNrAutorizacao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNrAutorizacao.BorderWidth = 1;
            this.txtNrAutorizacao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtNrAutorizacao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtNrAutorizacao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtNrAutorizacao.DataType = Veltatec.Base.Enums.DataType.Text;
            this.txtNrAutorizacao.Decimals = 2;
            this.txtNrAutorizacao.IsEnterTab = true;
            this.txtNrAutorizacao.IsRequired = false;
            this.txtNrAutorizacao.IsSelctAllOnEnter = true;
            this.txtNrAutorizacao.Location = new System.Drawing.Point(170, 241);
            this.txtNrAutorizacao.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
            this.txtNrAutorizacao.Name = "txtNrAutorizacao";
            this.txtNrAutorizacao.Size = new System.Drawing.Size(185, 35);
            this.txtNrAutorizacao.TabIndex = 11;
            this.txtNrAutorizacao.TextMaxLength = 0;
            // 
            // txtNrDoc
            // 
            this.txtNrDoc.BorderColor = System.Drawing.Color.Silver;
            this.txtNrDoc.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtNrDoc.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNrDoc.BorderWidth = 1;
            this.txtNrDoc.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtNrDoc.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtNrDoc.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtNrDoc.DataType = Veltatec.Base.Enums.DataType.Text;
            this.txtNrDoc.Decimals = 2;
            this.txtNrDoc.IsEnterTab = true;
            this.txtNrDoc.IsRequired = false;
            this.txtNrDoc.IsSelctAllOnEnter = true;
            this.txtNrDoc.Location = new System.Drawing.Point(170, 282);
            this.txtNrDoc.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
            this.txtNrDoc.Name = "txtNrDoc";
            this.txtNrDoc.Size = new System.Drawing.Size(185, 35);
            this.txtNrDoc.TabIndex = 12;
            this.txtNrDoc.TextMaxLength = 0;
            // 
            // pnlRede
            // 
            this.pnlRede.AutoSize = true;
            this.pnlRede.ColumnCount = 2;
            this.pnlRede.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlRede.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.pnlRede.Controls.Add(this.txtRedeDescricao, 1, 0);
            this.pnlRede.Controls.Add(this.txtRede, 0, 0);
            this.pnlRede.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRede.Location = new System.Drawing.Point(167, 74);
            this.pnlRede.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRede.Name = "pnlRede";
            this.pnlRede.RowCount = 1;
            this.pnlRede.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlRede.Size = new System.Drawing.Size(531, 41);
            this.pnlRede.TabIndex = 8;
            // 
            // txtRedeDescricao
            // 
            this.txtRedeDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtRedeDescricao.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtRedeDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRedeDescricao.BorderWidth = 1;
            this.txtRedeDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtRedeDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtRedeDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtRedeDescricao.DataType = Veltatec.Base.Enums.DataType.Text;
            this.txtRedeDescricao.Decimals = 2;
            this.txtRedeDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtRedeDescricao.Enabled = false;
            this.txtRedeDescricao.IsEnterTab = true;
            this.txtRedeDescricao.IsRequired = false;
            this.txtRedeDescricao.IsSelctAllOnEnter = true;
            this.txtRedeDescricao.Location = new System.Drawing.Point(148, 3);
            this.txtRedeDescricao.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.txtRedeDescricao.Name = "txtRedeDescricao";
            this.txtRedeDescricao.Size = new System.Drawing.Size(382, 35);
            this.txtRedeDescricao.TabIndex = 1;
            this.txtRedeDescricao.TextMaxLength = 0;
            // 
            // txtRede
            // 
            this.txtRede.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRede.BorderColor = System.Drawing.Color.Silver;
            this.txtRede.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtRede.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRede.BorderWidth = 1;
            this.txtRede.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtRede.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtRede.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtRede.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtRede.Decimals = 2;
            this.txtRede.DefaultTextControl = null;
            this.txtRede.EntityType = null;
            this.txtRede.Expressions = null;
            this.txtRede.FormSearchType = null;
            this.txtRede.IsEnterTab = false;
            this.txtRede.IsRequired = false;
            this.txtRede.IsSelctAllOnEnter = true;
            this.txtRede.Location = new System.Drawing.Point(3, 3);
            this.txtRede.Name = "txtRede";
            this.txtRede.ShowTriggerButton = true;
            this.txtRede.Size = new System.Drawing.Size(139, 35);
            this.txtRede.TabIndex = 0;
            this.txtRede.TextMaxLength = 0;
            this.txtRede.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtRede.TriggerImage")));
            // 
            // groupMeioPagamento
            // 
            this.pnlLayout.SetColumnSpan(this.groupMeioPagamento, 2);
            this.groupMeioPagamento.Controls.Add(this.listBoxMeioPagamento);
            this.groupMeioPagamento.Location = new System.Drawing.Point(1, 1);
            this.groupMeioPagamento.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.groupMeioPagamento.Name = "groupMeioPagamento";
            this.groupMeioPagamento.Padding = new System.Windows.Forms.Padding(10, 1, 10, 1);
            this.groupMeioPagamento.Size = new System.Drawing.Size(461, 63);
            this.groupMeioPagamento.TabIndex = 0;
            this.groupMeioPagamento.TabStop = false;
            this.groupMeioPagamento.Text = "Meios de Pagamentos";
            // 
            // listBoxMeioPagamento
            // 
            this.listBoxMeioPagamento.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBoxMeioPagamento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxMeioPagamento.ItemHeight = 25;
            this.listBoxMeioPagamento.Location = new System.Drawing.Point(10, 29);
            this.listBoxMeioPagamento.Margin = new System.Windows.Forms.Padding(0);
            this.listBoxMeioPagamento.Name = "listBoxMeioPagamento";
            this.listBoxMeioPagamento.Size = new System.Drawing.Size(441, 33);
            this.listBoxMeioPagamento.TabIndex = 0;
            // 
            // FrmPagamentoCartao
            // 
            this.ClientSize = new System.Drawing.Size(720, 574);
            this.Name = "FrmPagamentoCartao";
            this.Load += new System.EventHandler(this.FrmPagamentoCartao_Load);
            this.Shown += new System.EventHandler(this.FrmPagamentoCartao_Shown);
            this.pnlPagamentoContent.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlBandeira.ResumeLayout(false);
            this.pnlBandeira.PerformLayout();
            this.pnlPlano.ResumeLayout(false);
            this.pnlPlano.PerformLayout();
            this.pnlRede.ResumeLayout(false);
            this.pnlRede.PerformLayout();
            this.groupMeioPagamento.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
