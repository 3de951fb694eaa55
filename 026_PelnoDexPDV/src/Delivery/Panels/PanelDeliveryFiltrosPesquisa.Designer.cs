namespace PelnoDex.PDV.Delivery.Panels
{
    partial class PanelDeliveryFiltrosPesquisa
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

        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.chkConsultaAutomatica = new System.Windows.Forms.CheckBox();
            this.chkSomenteDataAtual = new System.Windows.Forms.CheckBox();
            this.groupStatus = new System.Windows.Forms.GroupBox();
            this.chkListStatus = new System.Windows.Forms.CheckedListBox();
            this.pnlBottom = new System.Windows.Forms.FlowLayoutPanel();
            this.btnFechar = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.groupTipo = new System.Windows.Forms.GroupBox();
            this.chkListTipo = new System.Windows.Forms.CheckedListBox();
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.groupStatus.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.groupTipo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlLayout);
            this.pnlMain.Location = new System.Drawing.Point(1, 1);
            this.pnlMain.Size = new System.Drawing.Size(392, 322);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.chkConsultaAutomatica, 0, 0);
            this.pnlLayout.Controls.Add(this.chkSomenteDataAtual, 0, 1);
            this.pnlLayout.Controls.Add(this.groupStatus, 0, 2);
            this.pnlLayout.Controls.Add(this.pnlBottom, 0, 4);
            this.pnlLayout.Controls.Add(this.groupTipo, 0, 3);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(10);
            this.pnlLayout.RowCount = 6;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(392, 322);
            this.pnlLayout.TabIndex = 0;
            // 
            // chkConsultaAutomatica
            // 
            this.chkConsultaAutomatica.AutoSize = true;
            this.chkConsultaAutomatica.Location = new System.Drawing.Point(11, 11);
            this.chkConsultaAutomatica.Margin = new System.Windows.Forms.Padding(1, 1, 1, 5);
            this.chkConsultaAutomatica.Name = "chkConsultaAutomatica";
            this.chkConsultaAutomatica.Size = new System.Drawing.Size(144, 19);
            this.chkConsultaAutomatica.TabIndex = 0;
            this.chkConsultaAutomatica.Text = "Consulta Automática";
            this.chkConsultaAutomatica.UseVisualStyleBackColor = true;
            // 
            // chkSomenteDataAtual
            // 
            this.chkSomenteDataAtual.AutoSize = true;
            this.chkSomenteDataAtual.Checked = true;
            this.chkSomenteDataAtual.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSomenteDataAtual.Location = new System.Drawing.Point(11, 36);
            this.chkSomenteDataAtual.Margin = new System.Windows.Forms.Padding(1, 1, 1, 5);
            this.chkSomenteDataAtual.Name = "chkSomenteDataAtual";
            this.chkSomenteDataAtual.Size = new System.Drawing.Size(139, 19);
            this.chkSomenteDataAtual.TabIndex = 1;
            this.chkSomenteDataAtual.Text = "Somente Data Atual";
            this.chkSomenteDataAtual.UseVisualStyleBackColor = true;
            // 
            // groupStatus
            // 
            this.groupStatus.Controls.Add(this.chkListStatus);
            this.groupStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupStatus.Location = new System.Drawing.Point(11, 61);
            this.groupStatus.Margin = new System.Windows.Forms.Padding(1, 1, 1, 5);
            this.groupStatus.Name = "groupStatus";
            this.groupStatus.Padding = new System.Windows.Forms.Padding(10);
            this.groupStatus.Size = new System.Drawing.Size(370, 131);
            this.groupStatus.TabIndex = 2;
            this.groupStatus.TabStop = false;
            this.groupStatus.Text = "Status";
            // 
            // chkListStatus
            // 
            this.chkListStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.chkListStatus.CheckOnClick = true;
            this.chkListStatus.ColumnWidth = 130;
            this.chkListStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkListStatus.FormattingEnabled = true;
            this.chkListStatus.Items.AddRange(new object[] {
            "1",
            "2",
            "3"});
            this.chkListStatus.Location = new System.Drawing.Point(10, 26);
            this.chkListStatus.Margin = new System.Windows.Forms.Padding(0);
            this.chkListStatus.MultiColumn = true;
            this.chkListStatus.Name = "chkListStatus";
            this.chkListStatus.Size = new System.Drawing.Size(350, 95);
            this.chkListStatus.TabIndex = 1;
            // 
            // pnlBottom
            // 
            this.pnlBottom.AutoSize = true;
            this.pnlBottom.Controls.Add(this.btnFechar);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlBottom.Location = new System.Drawing.Point(305, 285);
            this.pnlBottom.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(77, 28);
            this.pnlBottom.TabIndex = 11;
            // 
            // btnFechar
            // 
            this.btnFechar.BackColor = System.Drawing.Color.White;
            this.btnFechar.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnFechar.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnFechar.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnFechar.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnFechar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFechar.ForeColor = System.Drawing.Color.Black;
            this.btnFechar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnFechar.Location = new System.Drawing.Point(1, 1);
            this.btnFechar.Margin = new System.Windows.Forms.Padding(1);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(75, 26);
            this.btnFechar.TabIndex = 4;
            this.btnFechar.Text = "&OK";
            this.btnFechar.UseVisualStyleBackColor = false;
            this.btnFechar.Click += new System.EventHandler(this.BtnFechar_Click);
            // 
            // groupTipo
            // 
            this.groupTipo.Controls.Add(this.chkListTipo);
            this.groupTipo.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupTipo.Location = new System.Drawing.Point(11, 198);
            this.groupTipo.Margin = new System.Windows.Forms.Padding(1, 1, 1, 5);
            this.groupTipo.Name = "groupTipo";
            this.groupTipo.Padding = new System.Windows.Forms.Padding(10);
            this.groupTipo.Size = new System.Drawing.Size(370, 81);
            this.groupTipo.TabIndex = 3;
            this.groupTipo.TabStop = false;
            this.groupTipo.Text = "Tipo";
            // 
            // chkListTipo
            // 
            this.chkListTipo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.chkListTipo.CheckOnClick = true;
            this.chkListTipo.ColumnWidth = 130;
            this.chkListTipo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkListTipo.FormattingEnabled = true;
            this.chkListTipo.Items.AddRange(new object[] {
            "1",
            "2"});
            this.chkListTipo.Location = new System.Drawing.Point(10, 26);
            this.chkListTipo.Margin = new System.Windows.Forms.Padding(0);
            this.chkListTipo.MultiColumn = true;
            this.chkListTipo.Name = "chkListTipo";
            this.chkListTipo.Size = new System.Drawing.Size(350, 45);
            this.chkListTipo.TabIndex = 2;
            // 
            // PanelDeliveryFiltrosPesquisa
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PanelZeDeliveryFiltrosPesquisa";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(394, 324);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PanelZeDeliveryFiltrosPesquisa_Paint);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.groupStatus.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.groupTipo.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.CheckBox chkConsultaAutomatica;
        private System.Windows.Forms.CheckBox chkSomenteDataAtual;
        private System.Windows.Forms.GroupBox groupStatus;
        private System.Windows.Forms.CheckedListBox chkListStatus;
        private System.Windows.Forms.FlowLayoutPanel pnlBottom;
        private Veltatec.Util.Lib.Windows.Controls.PButton btnFechar;
        private System.Windows.Forms.GroupBox groupTipo;
        private System.Windows.Forms.CheckedListBox chkListTipo;
    }
}
