/*
 * Modal dialog that lists digital certificates and returns the one the user picks. The list is
 * filled only after the form is shown, from SignUtils.CertificateCollection using the two flags
 * given to the constructor. Confirm closes with DialogResult.OK only when an item is selected, and
 * Certificate then exposes that item's certificate. Certificate is null when nothing is selected.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Gui.CustomMessageBox;

namespace Veltatec.Win.UI.Gui.Forms
{
    public class FrmSelecionaCertificado : FrmDialogConfirm
    {
        /// <summary>
        /// Both flags are passed to SignUtils.CertificateCollection. The parameterless constructor
        /// leaves them false.
        /// </summary>
        private readonly bool _service;

        private readonly bool _validOnly;

        private TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.Label lblTitulo;
        private ContentListCertificate pnlItens;

        public X509Certificate2 Certificate => this.pnlItens.SelectedItem?.Certificate;

        private System.ComponentModel.IContainer components = null;
        public FrmSelecionaCertificado()
        {

            InitializeComponent();
            this.InitComponent();
        }

        /// <summary>
        /// this() builds the controls first, and these fields are set afterwards. That order still
        /// works because the list is read only in the Shown handler, which runs later.
        /// </summary>
        public FrmSelecionaCertificado(bool service, bool validOnly)
          : this()
        {
            this._service = service;
            this._validOnly = validOnly;
        }


        private void InitComponent()
        {
            this.Title = "Segurança do Windows";
            this.ActiveControl = this.pnlItens;
            createDefaultActionsKeys = true;

            lblTitulo.Font = new Font(this.Font.Name, 13.8F, FontStyle.Bold);
            lblTitulo.Text = "Certificados Digitais disponíveis";
            lblMsg.Text = "Selecione o Certificado Digital para uso do aplicativo";
            lblMsg.Font = new Font(this.Font.Name, FrmDialogConfirm.CONTENT_FONT_SIZE, FontStyle.Bold);

            this.BtnConfirmar.Click += new EventHandler(this.BtnConfirmar_Click);
        }

        /// <summary>
        /// Update paints the dialog before the certificate store is read. Any failure is reported
        /// and the dialog is closed without a result.
        /// </summary>
        private void FrmSelecionaCertificado_Shown(object sender, EventArgs e)
        {
            try
            {
                this.Update();
                this.PopulateItems();
            }
            catch (Exception ex)
            {
                PMessageBox.ShowError(this, ex.Message);
                this.Close();
            }
        }

        /// <summary>
        /// With no selection, a warning is shown and focus goes back to the list. The dialog stays
        /// open, and DialogResult is not set.
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                CertificateListItem selectedItem = this.pnlItens.SelectedItem;
                if (selectedItem == null)
                {
                    PMessageBox.ShowWarning("É necessário selecionar um certificado.");
                    this.pnlItens.Focus();
                    return;
                }
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                PMessageBox.ShowError(this, ex.Message);
            }
        }

        /// <summary>
        /// Each certificate becomes one list item, 10 pixels narrower than the panel's content
        /// width. Nothing here clears the list, so the items are added to whatever it already
        /// holds.
        /// </summary>
        private void PopulateItems()
        {
            X509Certificate2Collection certificateCollection = SignUtils.CertificateCollection(this._service, this._validOnly);
            foreach (X509Certificate2 current in certificateCollection)
            {
                CertificateListItem certificateListItem = CertificateListItem.New(current);
                certificateListItem.Width = this.pnlItens.ContentWidth - 10;
                this.pnlItens.AddItem(certificateListItem);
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
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblTitulo = new System.Windows.Forms.Label();
            this.lblMsg = new System.Windows.Forms.Label();
            this.pnlItens = new Veltatec.Win.UI.Gui.Forms.ContentListCertificate();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(508, 525);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(508, 437);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 469);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblTitulo, 0, 0);
            this.pnlLayout.Controls.Add(this.lblMsg, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlItens, 0, 2);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(488, 417);
            this.pnlLayout.TabIndex = 1;
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Location = new System.Drawing.Point(3, 3);
            this.lblTitulo.Margin = new System.Windows.Forms.Padding(3);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(43, 17);
            this.lblTitulo.TabIndex = 2;
            this.lblTitulo.Text = "Título";
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.lblMsg.Location = new System.Drawing.Point(3, 33);
            this.lblMsg.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(74, 17);
            this.lblMsg.TabIndex = 0;
            this.lblMsg.Text = "Mensagem";
            // 
            // pnlItens
            // 
            this.pnlItens.AutoScroll = true;
            this.pnlItens.AutoSize = true;
            this.pnlItens.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlItens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlItens.Location = new System.Drawing.Point(0, 60);
            this.pnlItens.Margin = new System.Windows.Forms.Padding(0);
            this.pnlItens.Name = "pnlItens";
            this.pnlItens.Size = new System.Drawing.Size(488, 357);
            this.pnlItens.TabIndex = 3;
            this.pnlItens.TabStop = true;
            // 
            // FrmSelecionaCertificado
            // 
            this.ClientSize = new System.Drawing.Size(510, 527);
            this.Name = "FrmSelecionaCertificado";
            this.Shown += new System.EventHandler(this.FrmSelecionaCertificado_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
