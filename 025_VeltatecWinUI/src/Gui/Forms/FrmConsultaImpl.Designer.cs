using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui;
using Veltatec.Win.UI.Gui.Controls;
using Veltatec.Base.Enums;
using Veltatec.Win.UI.Utils;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using System;

namespace Veltatec.Win.UI.Gui.Forms
{
    public class FrmConsultaImpl : FrmDialogConfirm
    {
        private TableLayoutPanel pnlTop;
        private PTriggerBox txtPesquisa;
        private TableLayoutPanel pnlBottomContent;
        private TableLayoutPanel pnlLayout;
        private PDataGridViewPagination dataGridPaginator;
        private System.Windows.Forms.Label lblPesquisa;
        private CheckBox chkIsConsultaPorTextoLivre;
        private Panel pnlRightContent;

        string textoAntigo;
        bool isApenasConsulta;

        [Browsable(false)]
        protected bool IsPodeConfirmar { get; set; }

        [Browsable(false)]
        public bool IsApenasConsulta
        {
            get => this.isApenasConsulta;
            set => this.SetIsApenasConsulta(value);
        }

        [Browsable(false)]
        public bool IsConsultaPorTextoLivre
        {
            get => this.chkIsConsultaPorTextoLivre.Checked;
            set => this.chkIsConsultaPorTextoLivre.Checked = value;
        }

        [Browsable(false)]
        public System.Windows.Forms.TableLayoutPanel PnlTop => this.pnlTop;

        [Browsable(false)]
        public System.Windows.Forms.TableLayoutPanel PnlLayout => this.pnlLayout;

        [Browsable(false)]
        public Panel PnlRightContent => this.pnlRightContent;

        [Browsable(false)]
        public System.Windows.Forms.TableLayoutPanel PnlBottomContent => this.pnlBottomContent;

        [Browsable(false)]
        public PDataGridView DataGrid => this.dataGridPaginator.GetDataGrid();

        [Browsable(false)]
        public PDataGridViewPagination DataGridPagination => this.dataGridPaginator;

        [Browsable(false)]
        public System.Windows.Forms.Label LblPesquisa => this.lblPesquisa;

        [Browsable(false)]
        public PTriggerBox TxtPesquisa => this.txtPesquisa;

        [Browsable(false)]
        public Color PesquisaTextColor { get; set; } = Color.Blue;

        private System.ComponentModel.IContainer components = null;

        #region Construtor

        protected FrmConsultaImpl()
        {
            this.InitializeComponent();
            this.IsApenasConsulta = false;
        }
        #endregion

        void SetIsApenasConsulta(bool value)
        {
            this.isApenasConsulta = value;
            this.BtnConfirmar.Enabled = !value;
            this.BtnConfirmar.Visible = !value;
        }

        protected void TxtPesquisa_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
                else if (e.KeyCode == Keys.Down)
                {
                    e.Handled = true;
                    this.dataGridPaginator.SelectNextRow();
                }
                else if (e.KeyCode == Keys.Up)
                {
                    e.Handled = true;
                    this.dataGridPaginator.SelectPreviousRow();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowError(this, ex.Message);
            }
        }

        private void TxtPesquisa_TextChanged(object sender, EventArgs e)
        {
            if (this.txtPesquisa.Text.Trim() != this.textoAntigo)
            {
                this.IsPodeConfirmar = false;
                this.textoAntigo = this.txtPesquisa.Text.Trim();
            }
        }

        /// <summary>Limpe os recursos que estão sendo usados.</summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlBottomContent = new System.Windows.Forms.TableLayoutPanel();
            this.pnlTop = new System.Windows.Forms.TableLayoutPanel();
            this.txtPesquisa = new PTriggerBox();
            this.lblPesquisa = new System.Windows.Forms.Label();
            this.pnlRightContent = new System.Windows.Forms.Panel();
            this.chkIsConsultaPorTextoLivre = new System.Windows.Forms.CheckBox();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridPaginator = new PDataGridViewPagination();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(489, 500);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(489, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(489, 412);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 444);
            this.bottomBar.Size = new System.Drawing.Size(489, 56);
            // 
            // pnlBottomContent
            // 
            this.pnlBottomContent.ColumnCount = 1;
            this.pnlBottomContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBottomContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlBottomContent.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomContent.Location = new System.Drawing.Point(0, 333);
            this.pnlBottomContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBottomContent.Name = "pnlBottomContent";
            this.pnlBottomContent.RowCount = 1;
            this.pnlBottomContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBottomContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 59F));
            this.pnlBottomContent.Size = new System.Drawing.Size(469, 59);
            this.pnlBottomContent.TabIndex = 7;
            this.pnlBottomContent.Visible = false;
            // 
            // pnlTop
            // 
            this.pnlTop.AutoSize = true;
            this.pnlTop.ColumnCount = 3;
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTop.Controls.Add(this.txtPesquisa, 0, 1);
            this.pnlTop.Controls.Add(this.lblPesquisa, 0, 0);
            this.pnlTop.Controls.Add(this.pnlRightContent, 2, 0);
            this.pnlTop.Controls.Add(this.chkIsConsultaPorTextoLivre, 1, 1);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.RowCount = 2;
            this.pnlTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTop.Size = new System.Drawing.Size(469, 46);
            this.pnlTop.TabIndex = 0;
            // 
            // txtPesquisa
            // 
            this.txtPesquisa.BorderColor = Color.Silver;
            this.txtPesquisa.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPesquisa.BorderWidth = 1;
            this.txtPesquisa.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtPesquisa.ColorError = Color.FromArgb(255, 198, 186);
            this.txtPesquisa.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtPesquisa.DataType = DataType.String;
            this.txtPesquisa.Decimals = 2;
            this.txtPesquisa.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtPesquisa.IsEnterTab = false;
            this.txtPesquisa.IsRequired = false;
            this.txtPesquisa.IsSelctAllOnEnter = true;
            this.txtPesquisa.Location = new System.Drawing.Point(0, 23);
            this.txtPesquisa.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.txtPesquisa.Name = "txtPesquisa";
            this.txtPesquisa.ShowTriggerButton = true;
            this.txtPesquisa.Size = new System.Drawing.Size(352, 22);
            this.txtPesquisa.TabIndex = 1;
            this.txtPesquisa.TextMaxLength = 0;
            this.txtPesquisa.TriggerImage = null;
            this.txtPesquisa.TextChanged += new System.EventHandler(this.TxtPesquisa_TextChanged);
            this.txtPesquisa.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtPesquisa_KeyDown);
            // 
            // lblPesquisa
            // 
            this.lblPesquisa.AutoSize = true;
            this.lblPesquisa.Location = new System.Drawing.Point(1, 1);
            this.lblPesquisa.Margin = new System.Windows.Forms.Padding(1, 1, 1, 5);
            this.lblPesquisa.Name = "lblPesquisa";
            this.lblPesquisa.Size = new System.Drawing.Size(93, 17);
            this.lblPesquisa.TabIndex = 0;
            this.lblPesquisa.Text = "Pesquisar por:";
            // 
            // pnlRightContent
            // 
            this.pnlRightContent.AutoSize = true;
            this.pnlRightContent.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlRightContent.Location = new System.Drawing.Point(459, 0);
            this.pnlRightContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRightContent.MinimumSize = new System.Drawing.Size(10, 0);
            this.pnlRightContent.Name = "pnlRightContent";
            this.pnlTop.SetRowSpan(this.pnlRightContent, 2);
            this.pnlRightContent.Size = new System.Drawing.Size(10, 46);
            this.pnlRightContent.TabIndex = 3;
            this.pnlRightContent.Visible = false;
            // 
            // chkIsConsultaPorTextoLivre
            // 
            this.chkIsConsultaPorTextoLivre.AutoSize = true;
            this.chkIsConsultaPorTextoLivre.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.chkIsConsultaPorTextoLivre.Location = new System.Drawing.Point(363, 24);
            this.chkIsConsultaPorTextoLivre.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.chkIsConsultaPorTextoLivre.Name = "chkIsConsultaPorTextoLivre";
            this.chkIsConsultaPorTextoLivre.Size = new System.Drawing.Size(95, 21);
            this.chkIsConsultaPorTextoLivre.TabIndex = 2;
            this.chkIsConsultaPorTextoLivre.Text = "Texto Livre";
            this.chkIsConsultaPorTextoLivre.UseVisualStyleBackColor = true;
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlTop, 0, 0);
            this.pnlLayout.Controls.Add(this.dataGridPaginator, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlBottomContent, 0, 2);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(469, 392);
            this.pnlLayout.TabIndex = 1;
            // 
            // dataGridPaginator
            // 
            this.dataGridPaginator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridPaginator.Location = new System.Drawing.Point(0, 51);
            this.dataGridPaginator.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.dataGridPaginator.Name = "dataGridPaginator";
            this.dataGridPaginator.PageWidth = 50;
            this.dataGridPaginator.Size = new System.Drawing.Size(469, 282);
            this.dataGridPaginator.TabIndex = 1;
            this.dataGridPaginator.TotalCount = 0;
            // 
            // FrmConsultaImpl
            // 
            this.ClientSize = new System.Drawing.Size(491, 502);
            this.Name = "FrmConsultaImpl";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
