/*
 * A payment dialog that shows a PIX QR code, with a title, an info text and the amount, and
 * buttons to save, print or copy it. Code with access to the protected members sets Dados and
 * Valor and then calls ExibirQrCode to draw the image. Closing is refused until PodeFechar is
 * true. Keyboard shortcuts only trigger the matching buttons. Printing turns the picture into JPEG
 * bytes and also writes a copy to a temp file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using Veltatec.Win.UI.Properties;

namespace PelnoDex.PDV.Forms.PagamentoQrCode
{
    public class FrmPagamentoQrCode : FrmDialogConfirm
    {
        /// <summary>
        /// Backing field for Valor. It is read directly when printing, so it must stay in step with
        /// the label text.
        /// </summary>
        private decimal valor;

        public FrmPagamentoQrCode()
        {
            InitializeComponent();
            // InitComponent must run second because it uses pnlLayout, the labels and bottomBar,
            // which InitializeComponent creates.
            InitComponent();
        }

        private void InitComponent()
        {
            // Turned off before setup. Esc and F12 are mapped explicitly in
            // FrmPagamentoQrCode_KeyDown.
            createDefaultActionsKeys = false;

            Title = "QR Code - Aguardando pagamento";
            TopMost = true;

            FontSizeHelper.SetLargeFontSize(pnlLayout, FontStyle.Regular);
            ControlUtils.SetMinimumSizeFromCurrentSize(pnlLayout);
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            lblTitulo.Font = new Font(Font, FontStyle.Bold);
            lblInfo.Font = new Font(Font, FontStyle.Bold);
            lblInfo.ForeColor = Tema.FontFeaturedColor;

            FontSizeHelper.SetTotalFontSize(lblValor, FontStyle.Bold);
            lblValor.ForeColor = Tema.ContentFeaturedColor;

            BtnConfirmar.Text = $"Confirmar (F12)";
            BtnConfirmar.Width = 150;

            BtnCancelar.Text = $"Cancelar (Esc)";
            BtnCancelar.Width = 150;

            // Three icon-only buttons, 30 pixels wide, are added to the bottom bar in this order.
            // Their tooltips carry the text and the shortcut.
            btnSalvarQrCode = new PButton() { Text = "" };
            btnSalvarQrCode.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnArquivo;
            btnSalvarQrCode.Click += BtnSalvarQrCode_Click;
            bottomBar.AddButton(btnSalvarQrCode);
            btnSalvarQrCode.Width = 30;
            ToolTipHelper.SetToolTip(btnSalvarQrCode, $"Salvar QR Code PIX (Alt + S)");

            btnImprimirQrCode = new PButton() { Text = "" };
            btnImprimirQrCode.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnImprimir;
            btnImprimirQrCode.Click += BtnImprimirQrCode_Click;
            bottomBar.AddButton(btnImprimirQrCode);
            btnImprimirQrCode.Width = 30;
            ToolTipHelper.SetToolTip(btnImprimirQrCode, $"Imprimir QR Code PIX (Alt + P)");

            btnCopiarParaAreaTransferencia = new PButton() { Text = "" };
            btnCopiarParaAreaTransferencia.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnAreaTransferencia;
            btnCopiarParaAreaTransferencia.Click += BtnCopiarParaAreaTransferencia_Click;
            bottomBar.AddButton(btnCopiarParaAreaTransferencia);
            btnCopiarParaAreaTransferencia.Width = 30;
            ToolTipHelper.SetToolTip(btnCopiarParaAreaTransferencia, $"Copiar QR Code PIX para área de Transferência (Ctrl + C)");

            bottomBar.AddSeparator(20);
        }

        /// <summary>
        /// Does nothing when Dados is null or empty, so any earlier image stays. Otherwise the code
        /// is rendered at the picture box size, 300x300 from the designer.
        /// </summary>
        protected void ExibirQrCode(bool isBase64 = false)
        {
            if (string.IsNullOrEmpty(Dados))
                return;

            picQRCode.Image = PdvControlUtils.GerarQRCode(picQRCode.Width, picQRCode.Height, Dados, isBase64);
        }

        private void FrmPagamentoQrCode_FormClosing(object sender, FormClosingEventArgs e)
        {
            // PodeFechar starts as false, so every close attempt, including Cancel and the window
            // button, is cancelled until it is set.
            e.Cancel = !PodeFechar;
        }

        private void FrmPagamentoQrCode_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Shortcuts go through PerformClick so that each button handler's own try/catch
                // and toast apply. F12 fires only while Confirmar is visible and enabled, while
                // Esc always triggers Cancelar.
                if (e.KeyCode == Keys.S && e.Alt)
                {
                    e.Handled = true;
                    btnSalvarQrCode.PerformClick();
                    return;
                }
                else if (e.KeyCode == Keys.P && e.Alt)
                {
                    e.Handled = true;
                    btnImprimirQrCode.PerformClick();
                    return;
                }
                else if (e.KeyCode == Keys.C && e.Control)
                {
                    e.Handled = true;
                    btnCopiarParaAreaTransferencia.PerformClick();
                    return;
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    e.Handled = true;
                    BtnCancelar.PerformClick();
                    return;
                }
                else if (e.KeyCode == Keys.F12 && BtnConfirmar.Visible && BtnConfirmar.Enabled)
                {
                    e.Handled = true;
                    BtnConfirmar.PerformClick();
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnSalvarQrCode_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog sfd = new SaveFileDialog()
                {
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                    Filter = "Imagem JPeg|*.jpg",
                    Title = "Salvar QR Code PIX"
                };
                // The dialog result is not checked. On cancel this new dialog's FileName stays
                // empty, and the check below returns.
                sfd.ShowDialog(this);

                if (string.IsNullOrEmpty(sfd.FileName))
                    return;

                // OpenFile creates or overwrites the chosen file. If no QR code was ever shown,
                // Image is null and the exception ends up in ShowError.
                using (FileStream f = (FileStream)sfd.OpenFile())
                {
                    picQRCode.Image.Save(f, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                ToastHelper.ShowToastSucess(this, "QR Code PIX salvo com sucesso.");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnImprimirQrCode_Click(object sender, EventArgs e)
        {
            try
            {
                // Gets empty bytes when there is no image. Otherwise it gets JPEG bytes and also
                // refreshes the temp file as a side effect.
                byte[] img = SalvarQrCode();
                PrintEngineHelper.ImprimirQrCodePix(lblTitulo.Text, lblInfo.Text, valor, img);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnCopiarParaAreaTransferencia_Click(object sender, EventArgs e)
        {
            try
            {
                // Copies the raw Dados text, not the image. Clipboard.SetText rejects a null or
                // empty string, and that error reaches ShowError.
                Clipboard.SetText(Dados);
                ToastHelper.ShowToastSucess(this, "QR Code PIX copiado para a Área de Transferência.");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private string GetFileName()
        {
            // The file name is fixed, so each print replaces the previous Pix_PDV.jpg in the
            // user's temp folder.
            string directoryPath = Path.GetTempPath();
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            return Path.Combine(directoryPath, "Pix_PDV.jpg");
        }

        /// <summary>
        /// Encodes the current picture as JPEG in memory, then decodes those bytes and saves them
        /// to GetFileName. It returns the in-memory bytes either way.
        /// </summary>
        private byte[] SalvarQrCode()
        {
            if (picQRCode.Image == null)
                return new byte[0];

            byte[] img;
            using (MemoryStream ms = new MemoryStream())
            {
                picQRCode.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                img = ms.ToArray();
            }

            if (img == null || img.Length == 0)
                return new byte[0];


            // The stream must stay open while the decoded Image is in use, because
            // Image.FromStream reads from it lazily. That is why the usings are nested.
            using (MemoryStream ms = new MemoryStream(img))
            {
                using (Image image = Image.FromStream(ms))
                {
                    image.Save(GetFileName());
                }
            }

            return img;
        }

        #region Windows Form Designer generated code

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

        #endregion Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        private PButton btnSalvarQrCode;
        private PButton btnImprimirQrCode;
        private PButton btnCopiarParaAreaTransferencia;
        private Label lblValor;
        private PictureBox picQRCode;
        private Label lblTitulo;
        private Label lblInfo;
        protected TableLayoutPanel pnlLayout;

        /// <summary>
        /// Gate checked by FormClosing. Nothing in this class sets it, so the code that owns the
        /// dialog must do so before it can close.
        /// </summary>
        protected bool PodeFechar { get; set; }

        /// <summary>
        /// The QR payload text. It is used both to render the image and for the clipboard copy.
        /// </summary>
        protected string Dados { get; set; }

        /// <summary>
        /// Setting the value also updates lblValor with two decimal places, so 12.5 shows with two
        /// decimals. Writing the valor field directly would leave the label stale.
        /// </summary>
        protected decimal Valor
        {
            get
            {
                return valor;
            }
            set
            {
                valor = value;
                lblValor.Text = FormaterUtils.FormatCurrency(valor, 2);
            }
        }

        /// <summary>
        /// Builds a 3x5 table. The auto-sized middle column sits between two 50% columns, which
        /// centres the title, info, QR code and value in rows 0 to 3. Row 4 takes the leftover
        /// height.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblValor = new System.Windows.Forms.Label();
            this.picQRCode = new System.Windows.Forms.PictureBox();
            this.lblTitulo = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picQRCode)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(472, 530);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(472, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(472, 442);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 474);
            this.bottomBar.Size = new System.Drawing.Size(472, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 3;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Controls.Add(this.lblValor, 1, 3);
            this.pnlLayout.Controls.Add(this.picQRCode, 1, 2);
            this.pnlLayout.Controls.Add(this.lblTitulo, 1, 0);
            this.pnlLayout.Controls.Add(this.lblInfo, 1, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(452, 422);
            this.pnlLayout.TabIndex = 1;
            // 
            // lblValor
            // 
            this.lblValor.AutoSize = true;
            this.lblValor.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValor.Location = new System.Drawing.Point(79, 387);
            this.lblValor.Margin = new System.Windows.Forms.Padding(3);
            this.lblValor.Name = "lblValor";
            this.lblValor.Size = new System.Drawing.Size(294, 15);
            this.lblValor.TabIndex = 3;
            this.lblValor.Text = "0,00";
            this.lblValor.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // picQRCode
            // 
            this.picQRCode.Location = new System.Drawing.Point(76, 74);
            this.picQRCode.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.picQRCode.Name = "picQRCode";
            this.picQRCode.Size = new System.Drawing.Size(300, 300);
            this.picQRCode.TabIndex = 0;
            this.picQRCode.TabStop = false;
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Location = new System.Drawing.Point(79, 3);
            this.lblTitulo.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(151, 15);
            this.lblTitulo.TabIndex = 1;
            this.lblTitulo.Text = "QR Code para pagamento";
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(79, 31);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(3);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(255, 30);
            this.lblInfo.TabIndex = 2;
            this.lblInfo.Text = "Peça ao seu cliente para efetuar a leitura do\r\nQR Code pelo App no celular";
            // 
            // FrmPagamentoQrCode
            //          
            this.ClientSize = new System.Drawing.Size(474, 532);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmPagamentoQrCode_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmPagamentoQrCode_KeyDown);
            this.Name = "FrmPagamentoQrCode";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picQRCode)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
