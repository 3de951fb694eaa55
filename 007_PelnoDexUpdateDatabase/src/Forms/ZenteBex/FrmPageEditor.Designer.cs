namespace PelnoDex.Update.Database.Forms.ZenteBex
{
    partial class FrmPageEditor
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
            this.pageTreeView = new System.Windows.Forms.TreeView();
            this.pageProperties = new System.Windows.Forms.PropertyGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.btnAddNewPage = new System.Windows.Forms.Button();
            this.txtNewPage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // pageTreeView
            // 
            this.pageTreeView.AllowDrop = true;
            this.pageTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageTreeView.Location = new System.Drawing.Point(12, 53);
            this.pageTreeView.Name = "pageTreeView";
            this.pageTreeView.PathSeparator = ".";
            this.pageTreeView.ShowLines = false;
            this.pageTreeView.Size = new System.Drawing.Size(576, 475);
            this.pageTreeView.TabIndex = 0;
            // 
            // pageProperties
            // 
            this.pageProperties.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageProperties.Location = new System.Drawing.Point(594, 25);
            this.pageProperties.Name = "pageProperties";
            this.pageProperties.Size = new System.Drawing.Size(298, 503);
            this.pageProperties.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Páginas";
            // 
            // btnAddNewPage
            // 
            this.btnAddNewPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddNewPage.Location = new System.Drawing.Point(525, 24);
            this.btnAddNewPage.Name = "btnAddNewPage";
            this.btnAddNewPage.Size = new System.Drawing.Size(63, 22);
            this.btnAddNewPage.TabIndex = 5;
            this.btnAddNewPage.Text = "Adicionar";
            this.btnAddNewPage.UseVisualStyleBackColor = true;
            this.btnAddNewPage.Click += new System.EventHandler(this.btnAddNewPage_Click);
            // 
            // txtNewPage
            // 
            this.txtNewPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNewPage.Location = new System.Drawing.Point(12, 25);
            this.txtNewPage.Name = "txtNewPage";
            this.txtNewPage.Size = new System.Drawing.Size(507, 20);
            this.txtNewPage.TabIndex = 6;
            // 
            // FrmPageEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(904, 540);
            this.Controls.Add(this.txtNewPage);
            this.Controls.Add(this.btnAddNewPage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pageProperties);
            this.Controls.Add(this.pageTreeView);
            this.Name = "FrmPageEditor";
            this.Text = "Menu Editor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TreeView pageTreeView;
        private System.Windows.Forms.PropertyGrid pageProperties;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnAddNewPage;
        private System.Windows.Forms.TextBox txtNewPage;
    }
}
