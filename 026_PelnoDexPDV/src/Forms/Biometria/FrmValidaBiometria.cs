/*
 * Runs a fingerprint check in a modal dialog and returns the matched person id. Validar creates
 * and shows the form. Its Shown handler starts BiometriaHelper.VerifyFingers with a cancellation
 * token and a progress callback that writes status text into the loader. A continuation on the UI
 * thread then sets PessoaId and DialogResult. While the token source is non-null a capture is
 * running, so closing the form first asks whether to abort.
 */
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Gui.UserControls.Loaders;
using PelnoDex.PDV.Gui;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Biometria
{
    public class FrmValidaBiometria : FrmDialog
    {
        private CenterSingleLoader loader;
        private CancellationTokenSource cTokenSource;
        private readonly IDictionary<string, Double> fingers;
		/// <summary>
		/// Called with the matched id on the UI thread before the dialog result becomes OK.
		/// </summary>
		private readonly Action<Double> onSucess;
        private TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Panel pnlLoader;
        private System.Windows.Forms.Label lblInfo;

		/// <summary>
		/// Returns true only when the dialog ended with OK, which the Shown continuation sets only
		/// after a non-null id; otherwise pessoaId stays null.
		/// </summary>
		public static Boolean Validar(IWin32Window owner, IDictionary<string, Double> fingers, Action<Double> onSucess, out Double? pessoaId)
		{
			pessoaId = null;

			using var frm = new FrmValidaBiometria(fingers, onSucess);

			if (frm.ShowDialog(owner) == DialogResult.OK)
			{
				pessoaId = frm.PessoaId;
			}

			return pessoaId.HasValue;
		}

		private Double? PessoaId { get; set; }

        private IContainer components = null;

		#region [ Constructor | Dispose ]

		public FrmValidaBiometria()
        {
            this.InitializeComponent();
            this.InitComponent();
        }

        public FrmValidaBiometria(IDictionary<string, Double> fingers, Action<Double> onSucess) : this()
        {
            this.fingers = fingers;
            this.onSucess = onSucess;
        }

        #endregion

        #region [ Private Methods ]

        /// <summary>
        /// The inherited OK button is relabelled as Cancel, so the form offers no confirm action;
        /// success closes it through DialogResult.
        /// </summary>
        private void InitComponent()
        {
            this.Title = "Biometria";
            lblInfo.SetTitleFontSize(FontStyle.Bold);
            this.BtnOk.Text = "Cancelar";
            this.BtnOk.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnCancelar);

            this.loader = new CenterSingleLoader
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            this.pnlLoader.Controls.Add(this.loader);

            this.ShowMessage("Processando leitor biométrico");
        }

        private void ShowMessage(String msg)
        {
            this.loader.ShowMessage(msg);
        }

        /// <summary>
        /// Close runs FrmValidaBiometria_FormClosing, which may keep the form open while a capture
        /// is in progress.
        /// </summary>
        protected override void BtnOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private async void FrmValidaBiometria_Shown(object sender, EventArgs e)
        {
            try
            {
                // Paints the form before the await so the title and loader are visible while the
                // reader is polled.
                Update();

                // An empty dictionary leaves nothing to match, so the catch below shows a warning
                // and closes the form.
                if (this.fingers.Count == 0)
                {
                    throw new InvalidOperationException("Operação inválida.");
                }

                // 1. Criando o token de cancelamento.
                this.cTokenSource = new CancellationTokenSource();

                // 2. Criando o objeto que encapsula o método que atualiza os status da operação.
                IProgress<String> onPprogress = new Progress<String>(this.ShowMessage);

                // 3. Chamando o método que realiza a verificação dos dedos.

                await BiometriaHelper.VerifyFingers(fingers, cTokenSource.Token, onPprogress, 80).ContinueWith(task =>
                {
                    try
                    {
                        // A cancellation from FormClosing lands here after the user confirmed the
                        // abort.
                        if (task.IsCanceled)
                        {
                            this.DialogResult = DialogResult.Cancel;
                            return;
                        }

                        // The helper's exception arrives wrapped in an AggregateException, so the
                        // inner exception is shown.
                        if (task.IsFaulted)
                        {
                            this.ShowWarning(task.Exception.InnerException);
                            this.DialogResult = DialogResult.Cancel;
                            return;
                        }

                        // A null result means no finger matched, and the dialog ends with Cancel.
                        this.PessoaId = task.Result;
                        if (this.PessoaId.HasValue)
                        {
                            this.onSucess?.Invoke(this.PessoaId.Value);
                            this.DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            this.DialogResult = DialogResult.Cancel;
                        }
                    }
					finally
					{
                        // Clearing the field tells FormClosing that no capture is running, so the
                        // close triggered by DialogResult skips the abort prompt.
                        this.cTokenSource?.Dispose();
                        this.cTokenSource = null;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                // Covers errors raised before the continuation runs, such as the empty-fingers
                // check.
                this.ShowWarning(ex);
                this.Close();
            }
        }

        private void FrmValidaBiometria_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (this.cTokenSource != null)
                {
                    var result = PMessageBox.Show(this, "Deseja abortar a captura?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    // Any answer other than Yes keeps the form open and lets the verification go
                    // on.
                    e.Cancel = result != DialogResult.Yes;
                    if (!e.Cancel)
                    {
                        this.cTokenSource.Cancel();
                    }
                }
            }
            catch
            {
                // If the prompt or Cancel throws, the close goes ahead anyway.
                e.Cancel = false;
            }
        }

		#endregion

		#region [ Windows Form Designer generated code ]

		/// <summary>
		///  Limpar os recursos que estão sendo usados.
		/// </summary>
		/// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
		protected override void Dispose(Boolean disposing)
        {
            if (disposing && (this.components is not null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            pnlLoader = new System.Windows.Forms.Panel();
            lblInfo = new System.Windows.Forms.Label();
            pnlMain.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.Size = new Size(511, 278);
            // 
            // titleBar
            // 
            titleBar.Size = new Size(511, 32);
            // 
            // bottomBar
            // 
            bottomBar.Size = new Size(511, 56);
            // 
            // pnlContent
            // 
            pnlContent.Controls.Add(this.pnlLayout);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Size = new Size(511, 190);
            // 
            // pnlLayout
            // 
            pnlLayout.ColumnCount = 1;
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayout.Controls.Add(this.pnlLoader, 0, 2);
            pnlLayout.Controls.Add(this.lblInfo, 0, 0);
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Location = new Point(10, 10);
            pnlLayout.Margin = new Padding(0);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 4;
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            pnlLayout.Size = new Size(491, 180);
            pnlLayout.TabIndex = 0;
            // 
            // pnlLoader
            // 
            pnlLoader.AutoSize = true;
            pnlLoader.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnlLoader.Dock = DockStyle.Top;
            pnlLoader.Location = new Point(0, 84);
            pnlLoader.Margin = new Padding(0);
            pnlLoader.MinimumSize = new Size(0, 50);
            pnlLoader.Name = "pnlLoader";
            pnlLoader.Padding = new Padding(5);
            pnlLoader.Size = new Size(491, 50);
            pnlLoader.TabIndex = 0;
            // 
            // lblInfo
            // 
            lblInfo.AutoSize = true;
            lblInfo.Dock = DockStyle.Top;
            lblInfo.Location = new Point(1, 1);
            lblInfo.Margin = new Padding(1, 1, 1, 20);
            lblInfo.Name = "lblInfo";
            lblInfo.Size = new Size(489, 17);
            lblInfo.TabIndex = 1;
            lblInfo.Text = "Pressione o dedo cadastrado no ato captura.";
            // 
            // FrmValidaBiometria
            // 
            this.ClientSize = new Size(513, 280);
            this.Name = "FrmValidaBiometria";
            this.Shown += new EventHandler(FrmValidaBiometria_Shown);
            this.FormClosing += new FormClosingEventHandler(FrmValidaBiometria_FormClosing);
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
