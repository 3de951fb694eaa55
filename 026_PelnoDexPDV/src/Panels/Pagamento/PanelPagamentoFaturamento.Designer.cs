namespace PelnoDex.PDV.Panels.Pagamento;

partial class PanelPagamentoFaturamento
{
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelPagamentoFaturamento));
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
        this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
        this.pnlGridDetail = new System.Windows.Forms.TableLayoutPanel();
        this.dataGridDetail = new Veltatec.Util.Lib.Windows.Controls.PDataGridView();
        this.pnlFiltros = new System.Windows.Forms.TableLayoutPanel();
        this.btnConfirmar = new Veltatec.Util.Lib.Windows.Controls.PButton();
        this.btnExcluir = new Veltatec.Util.Lib.Windows.Controls.PButton();
        this.pnlTotal = new System.Windows.Forms.TableLayoutPanel();
        this.label1 = new System.Windows.Forms.Label();
        this.lblTotalFaturamento = new System.Windows.Forms.Label();
        this.pnlGridMaster = new System.Windows.Forms.TableLayoutPanel();
        this.dataGridMaster = new Veltatec.Util.Lib.Windows.Controls.PDataGridView();
        this.pnlMain.SuspendLayout();
        this.pnlLayout.SuspendLayout();
        this.pnlGridDetail.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridDetail)).BeginInit();
        this.pnlFiltros.SuspendLayout();
        this.pnlTotal.SuspendLayout();
        this.pnlGridMaster.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridMaster)).BeginInit();
        this.SuspendLayout();
        // 
        // pnlMain
        // 
        this.pnlMain.Controls.Add(this.pnlLayout);
        this.pnlMain.Size = new System.Drawing.Size(609, 522);
        // 
        // pnlLayout
        // 
        this.pnlLayout.ColumnCount = 1;
        this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlLayout.Controls.Add(this.pnlGridDetail, 0, 2);
        this.pnlLayout.Controls.Add(this.pnlFiltros, 0, 0);
        this.pnlLayout.Controls.Add(this.pnlGridMaster, 0, 1);
        this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlLayout.Location = new System.Drawing.Point(0, 0);
        this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
        this.pnlLayout.Name = "pnlLayout";
        this.pnlLayout.RowCount = 3;
        this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.pnlLayout.Size = new System.Drawing.Size(609, 522);
        this.pnlLayout.TabIndex = 2;
        // 
        // pnlGridDetail
        // 
        this.pnlGridDetail.ColumnCount = 1;
        this.pnlGridDetail.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlGridDetail.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.pnlGridDetail.Controls.Add(this.dataGridDetail, 0, 0);
        this.pnlGridDetail.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlGridDetail.Location = new System.Drawing.Point(0, 262);
        this.pnlGridDetail.Margin = new System.Windows.Forms.Padding(0);
        this.pnlGridDetail.Name = "pnlGridDetail";
        this.pnlGridDetail.Padding = new System.Windows.Forms.Padding(1);
        this.pnlGridDetail.RowCount = 1;
        this.pnlGridDetail.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlGridDetail.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 288F));
        this.pnlGridDetail.Size = new System.Drawing.Size(609, 260);
        this.pnlGridDetail.TabIndex = 5;
        // 
        // dataGridDetail
        // 
        this.dataGridDetail.AllowUserToAddRows = false;
        this.dataGridDetail.AllowUserToDeleteRows = false;
        this.dataGridDetail.AllowUserToOrderColumns = true;
        this.dataGridDetail.AllowUserToResizeRows = false;
        this.dataGridDetail.AlternatingRowsDefaultCellBackColor = System.Drawing.Color.Empty;
        this.dataGridDetail.BackgroundColor = System.Drawing.Color.White;
        this.dataGridDetail.ColumnHeadersHeight = 30;
        this.dataGridDetail.DataSourceType = null;
        this.dataGridDetail.DefaultCellSelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
        dataGridViewCellStyle1.Font = new System.Drawing.Font("Ubuntu", 9.75F);
        dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
        dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
        dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        this.dataGridDetail.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dataGridDetail.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
        this.dataGridDetail.EnableHeadersVisualStyles = false;
        this.dataGridDetail.GridColor = System.Drawing.Color.Silver;
        this.dataGridDetail.ImageCheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGridDetail.ImageCheckAll")));
        this.dataGridDetail.ImageUncheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGridDetail.ImageUncheckAll")));
        this.dataGridDetail.Location = new System.Drawing.Point(1, 1);
        this.dataGridDetail.Margin = new System.Windows.Forms.Padding(0);
        this.dataGridDetail.MousingOverRowsDefaultCellSelectionBackColor = System.Drawing.Color.Empty;
        this.dataGridDetail.MultiSelect = false;
        this.dataGridDetail.Name = "dataGridDetail";
        this.dataGridDetail.RowHeadersVisible = false;
        this.dataGridDetail.RowTemplate.Height = 30;
        this.dataGridDetail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.dataGridDetail.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.dataGridDetail.Size = new System.Drawing.Size(607, 258);
        this.dataGridDetail.TabIndex = 2;
        this.dataGridDetail.TabStop = false;
        // 
        // pnlFiltros
        // 
        this.pnlFiltros.AutoSize = true;
        this.pnlFiltros.ColumnCount = 3;
        this.pnlFiltros.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlFiltros.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.pnlFiltros.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.pnlFiltros.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.pnlFiltros.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.pnlFiltros.Controls.Add(this.btnConfirmar, 1, 0);
        this.pnlFiltros.Controls.Add(this.btnExcluir, 2, 0);
        this.pnlFiltros.Controls.Add(this.pnlTotal, 0, 0);
        this.pnlFiltros.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlFiltros.Location = new System.Drawing.Point(0, 10);
        this.pnlFiltros.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
        this.pnlFiltros.Name = "pnlFiltros";
        this.pnlFiltros.RowCount = 1;
        this.pnlFiltros.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlFiltros.Size = new System.Drawing.Size(609, 39);
        this.pnlFiltros.TabIndex = 0;
        this.pnlFiltros.TabStop = true;
        // 
        // btnConfirmar
        // 
        this.btnConfirmar.BackColor = System.Drawing.Color.White;
        this.btnConfirmar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnConfirmar.ForeColor = System.Drawing.Color.Black;
        this.btnConfirmar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnConfirmar.Location = new System.Drawing.Point(316, 0);
        this.btnConfirmar.Margin = new System.Windows.Forms.Padding(0);
        this.btnConfirmar.Name = "btnConfirmar";
        this.btnConfirmar.Size = new System.Drawing.Size(150, 36);
        this.btnConfirmar.TabIndex = 1;
        this.btnConfirmar.Text = "Confirmar (F12)";
        this.btnConfirmar.UseVisualStyleBackColor = true;
        this.btnConfirmar.Click += new System.EventHandler(this.BtnConfirmar_Click);
        // 
        // btnExcluir
        // 
        this.btnExcluir.BackColor = System.Drawing.Color.White;
        this.btnExcluir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnExcluir.ForeColor = System.Drawing.Color.Black;
        this.btnExcluir.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnExcluir.Location = new System.Drawing.Point(471, 0);
        this.btnExcluir.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
        this.btnExcluir.Name = "btnExcluir";
        this.btnExcluir.Size = new System.Drawing.Size(138, 36);
        this.btnExcluir.TabIndex = 2;
        this.btnExcluir.Text = "Excluir (F6)";
        this.btnExcluir.UseVisualStyleBackColor = true;
        this.btnExcluir.Click += new System.EventHandler(this.BtnExcluir_Click);
        // 
        // pnlTotal
        // 
        this.pnlTotal.ColumnCount = 2;
        this.pnlTotal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.pnlTotal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlTotal.Controls.Add(this.label1, 0, 0);
        this.pnlTotal.Controls.Add(this.lblTotalFaturamento, 1, 0);
        this.pnlTotal.Dock = System.Windows.Forms.DockStyle.Left;
        this.pnlTotal.Location = new System.Drawing.Point(0, 0);
        this.pnlTotal.Margin = new System.Windows.Forms.Padding(0);
        this.pnlTotal.Name = "pnlTotal";
        this.pnlTotal.RowCount = 1;
        this.pnlTotal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlTotal.Size = new System.Drawing.Size(307, 39);
        this.pnlTotal.TabIndex = 0;
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Dock = System.Windows.Forms.DockStyle.Right;
        this.label1.Location = new System.Drawing.Point(1, 1);
        this.label1.Margin = new System.Windows.Forms.Padding(1);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(123, 37);
        this.label1.TabIndex = 0;
        this.label1.Text = "Total Faturamento:";
        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.label1.Visible = false;
        // 
        // lblTotalFaturamento
        // 
        this.lblTotalFaturamento.AutoSize = true;
        this.lblTotalFaturamento.Dock = System.Windows.Forms.DockStyle.Left;
        this.lblTotalFaturamento.Location = new System.Drawing.Point(126, 1);
        this.lblTotalFaturamento.Margin = new System.Windows.Forms.Padding(1);
        this.lblTotalFaturamento.Name = "lblTotalFaturamento";
        this.lblTotalFaturamento.Size = new System.Drawing.Size(32, 37);
        this.lblTotalFaturamento.TabIndex = 3;
        this.lblTotalFaturamento.Text = "0,00";
        this.lblTotalFaturamento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // pnlGridMaster
        // 
        this.pnlGridMaster.ColumnCount = 1;
        this.pnlGridMaster.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlGridMaster.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.pnlGridMaster.Controls.Add(this.dataGridMaster, 0, 0);
        this.pnlGridMaster.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlGridMaster.Location = new System.Drawing.Point(0, 59);
        this.pnlGridMaster.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
        this.pnlGridMaster.Name = "pnlGridMaster";
        this.pnlGridMaster.Padding = new System.Windows.Forms.Padding(1);
        this.pnlGridMaster.RowCount = 1;
        this.pnlGridMaster.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.pnlGridMaster.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 288F));
        this.pnlGridMaster.Size = new System.Drawing.Size(609, 193);
        this.pnlGridMaster.TabIndex = 4;
        // 
        // dataGridMaster
        // 
        this.dataGridMaster.AllowUserToAddRows = false;
        this.dataGridMaster.AllowUserToDeleteRows = false;
        this.dataGridMaster.AllowUserToOrderColumns = true;
        this.dataGridMaster.AllowUserToResizeRows = false;
        this.dataGridMaster.AlternatingRowsDefaultCellBackColor = System.Drawing.Color.Empty;
        this.dataGridMaster.BackgroundColor = System.Drawing.Color.White;
        this.dataGridMaster.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.dataGridMaster.DataSourceType = null;
        this.dataGridMaster.DefaultCellSelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
        dataGridViewCellStyle2.Font = new System.Drawing.Font("Ubuntu", 9.75F);
        dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
        dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
        dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        this.dataGridMaster.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dataGridMaster.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
        this.dataGridMaster.EnableHeadersVisualStyles = false;
        this.dataGridMaster.GridColor = System.Drawing.Color.Silver;
        this.dataGridMaster.ImageCheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGridMaster.ImageCheckAll")));
        this.dataGridMaster.ImageUncheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGridMaster.ImageUncheckAll")));
        this.dataGridMaster.Location = new System.Drawing.Point(1, 1);
        this.dataGridMaster.Margin = new System.Windows.Forms.Padding(0);
        this.dataGridMaster.MousingOverRowsDefaultCellSelectionBackColor = System.Drawing.Color.Empty;
        this.dataGridMaster.MultiSelect = false;
        this.dataGridMaster.Name = "dataGridMaster";
        this.dataGridMaster.RowHeadersVisible = false;
        this.dataGridMaster.RowTemplate.Height = 30;
        this.dataGridMaster.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.dataGridMaster.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.dataGridMaster.Size = new System.Drawing.Size(607, 191);
        this.dataGridMaster.TabIndex = 2;
        this.dataGridMaster.SelectionChanged += new System.EventHandler(this.DataGridMaster_SelectionChanged);
        // 
        // PanelPagamentoFaturamento
        // 
        this.Name = "PanelPagamentoFaturamento";
        this.Size = new System.Drawing.Size(609, 522);
        this.pnlMain.ResumeLayout(false);
        this.pnlLayout.ResumeLayout(false);
        this.pnlLayout.PerformLayout();
        this.pnlGridDetail.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dataGridDetail)).EndInit();
        this.pnlFiltros.ResumeLayout(false);
        this.pnlTotal.ResumeLayout(false);
        this.pnlTotal.PerformLayout();
        this.pnlGridMaster.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dataGridMaster)).EndInit();
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel pnlLayout;
    private System.Windows.Forms.TableLayoutPanel pnlFiltros;
    private Veltatec.Util.Lib.Windows.Controls.PButton btnConfirmar;
    private Veltatec.Util.Lib.Windows.Controls.PButton btnExcluir;
    private System.Windows.Forms.TableLayoutPanel pnlGridMaster;
    private Veltatec.Util.Lib.Windows.Controls.PDataGridView dataGridMaster;
    private System.Windows.Forms.TableLayoutPanel pnlGridDetail;
    private Veltatec.Util.Lib.Windows.Controls.PDataGridView dataGridDetail;
    private System.Windows.Forms.Label lblTotalFaturamento;
    private System.Windows.Forms.TableLayoutPanel pnlTotal;
    private System.Windows.Forms.Label label1;
}
