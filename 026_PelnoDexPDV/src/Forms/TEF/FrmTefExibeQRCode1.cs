/*
 * Shows a QR code in a single reusable window while a TEF operation runs. ExibirQRCode opens it
 * non-modally over the TEF form when data is given. When the data is empty, it closes and disposes
 * the window, so the next call builds a fresh instance. The Shown event renders the code. Cancel
 * and Escape both pass an Escape key to the owning TEF form, which handles the cancellation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelnoDex.PDV.Forms.PagamentoQrCode;

namespace PelnoDex.PDV.Forms.TEF
{
	public class FrmTefExibeQRCode1 : FrmPagamentoQrCode
	{
		private static FrmTefExibeQRCode1 instance;
		private static FrmTefExibeQRCode1 GetInstance()
		{
			// A null or disposed instance is replaced, for example after the empty-data branch has
			// disposed it.
			if (instance?.IsDisposed ?? true)
			{
				instance = new FrmTefExibeQRCode1();
			}
			return instance;
		}
		internal static void ExibirQRCode(FrmTef frmTef, string dados, decimal valor)
		{
			var frmQrCode = GetInstance();
			if(!string.IsNullOrEmpty(dados))
			{
				frmQrCode.FrmTef = frmTef;
				frmQrCode.Dados = dados;
				frmQrCode.Valor = valor;
				frmQrCode.PodeFechar = false;
				frmQrCode.Show(frmTef);
				frmQrCode.CenterToParent();
				frmQrCode.DialogResult = DialogResult.None;
			}
			else
			{
				frmQrCode.Dados = string.Empty;
				frmQrCode.Valor = 0m;
				// PodeFechar is set to true before Close here and in the Shown error path, while
				// showing a code sets it to false.
				frmQrCode.PodeFechar = true;
				frmQrCode.DialogResult = DialogResult.OK;
				frmQrCode.Close();
				frmQrCode.Dispose();
			}
		}

		private FrmTef FrmTef { get; set; }
		private System.ComponentModel.IContainer components = null;
		public FrmTefExibeQRCode1()
		{
			InitializeComponent();
			BtnConfirmar.Visible = false;
			this.BtnCancelar.Click += BtnCancelar_Click;
		}
		#region Events
		private void BtnCancelar_Click(object sender, EventArgs e)
		{
			try
			{
				Abortar(sender);
			}
			catch (Exception ex)
			{
				AnalisarExcecao(ex);
			}
		}
		private void FrmTefExibeQRCode1_Shown(object sender, EventArgs e)
		{
			try
			{
				this.Update();
				PodeFechar = false;
				ExibirQrCode(false);
				this.CenterToParent();
			}
			catch (Exception ex)
			{
				AnalisarExcecao(ex);
				PodeFechar = true;
				this.Close();
			}
		}
		private void FrmTefExibeQRCode1_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Abortar disables the button first, so any later Escape is ignored while the
				// cancellation runs.
				if (!BtnCancelar.Enabled) return;
				if (e.KeyCode != Keys.Escape) return;
				Abortar(sender, e);
			}
			catch (Exception ex)
			{
				AnalisarExcecao(ex);
			}
		}
		#endregion
		#region Methods
		private void Abortar(object sender)
		{
			// Goes through the key handler with a synthetic Escape, so button clicks and key
			// presses share the same enabled check.
			FrmTefExibeQRCode1_KeyDown(sender, new KeyEventArgs(Keys.Escape));
		}
		private void Abortar(object sender, KeyEventArgs e)
		{
			BtnCancelar.Enabled = false;
			BtnCancelar.Text = "Cancelando...";
			FrmTef.FrmTef_KeyDown(sender, e);
		}
		#endregion
		#region .Net generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			pnlMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// FrmTefExibeQRCode1
			// 
			this.ClientSize = new Size(374, 563);
			this.Name = "FrmTefExibeQRCode1";
			this.Shown += this.FrmTefExibeQRCode1_Shown;
			this.KeyDown += this.FrmTefExibeQRCode1_KeyDown;
			pnlMain.ResumeLayout(false);
			pnlMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#endregion
	}
}
