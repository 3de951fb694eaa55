/*
 * Collects one typed value for a CliSiTef field request. ObtemCampo builds the dialog from the
 * request arguments, shows it modally and reads the text back before disposing it. The constructor
 * fills in the title and maximum length, and masks the input for password fields. Confirming, by
 * button or Enter, runs length and format checks, plus a supervisor check for password fields, and
 * only sets OK and closes when all of them pass. The text is returned whatever the result, so
 * callers must check the DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using OpenAC.Net.TEF.Events;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.TEF
{
	public class FrmTefEntradaDadosCliSiTef : FrmDialogConfirmWithReturnOrAbort
	{
		/// <summary>
		/// The request's limits and field type, used by the confirm handler. It stays null when the
		/// parameterless constructor is used.
		/// </summary>
		private readonly ObtemCampoEventArgs args;

		private TableLayoutPanel pnlLayout;
		private Label lblMsg;
		private PTextBox txtInput;

		public static DialogResult ObtemCampo(IWin32Window owner, ObtemCampoEventArgs args, out string inputText)
		{
			using (var frmOptions = new FrmTefEntradaDadosCliSiTef(args))
			{
				var dialogResult = frmOptions.ShowDialog(owner);
				inputText = frmOptions.InputText;
				return dialogResult;
			}
		}
		internal string InputText => txtInput.Text;

		private System.ComponentModel.IContainer components = null;
		public FrmTefEntradaDadosCliSiTef()
		{
			InitializeComponent();
			InitComponent();
		}
		/// <summary>
		/// Chains to the parameterless constructor first, so lblMsg and txtInput exist before they
		/// are filled.
		/// </summary>
		public FrmTefEntradaDadosCliSiTef(ObtemCampoEventArgs args) : this()
		{
			this.args = args;
			lblMsg.Text = args.Titulo;
			txtInput.TextMaxLength = args.TamanhoMaximo;
			if (args.TipoCampo == TipoCampoSiTef.Senha)
			{
				txtInput.PasswordChar = '*';
			}
		}
		private void InitComponent()
		{
			Title = "Opções CliSiTef";
			this.pnlLayout.Font = new Font(this.Font.Name, FONT_SIZE_LARGE);
			// A maximum height of 0 leaves the height unbounded, so a long title wraps and the
			// panel grows downward instead of past the form's width.
			pnlLayout.MaximumSize = new Size(Width, 0);
			this.ActiveControl = txtInput;
			this.SetMinimumSizeFromCurrentSize();
			pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);			
			BtnConfirmar.Click += BtnConfirmar_Click;
		}

		public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
		{
			this.CloseFormWhenEscapeKeyPress(e, DialogResult.Cancel);
		}

		private void BtnConfirmar_Click(object sender, EventArgs e)
		{
			try
			{
				// Both bounds are rechecked here. For example, with a minimum of 4 and a maximum
				// of 8, "123" is rejected and focus returns to the box.
				if (txtInput.Text.Length < args.TamanhoMinimo || txtInput.Text.Length > args.TamanhoMaximo)
				{
					ShowWarning(MethodBase.GetCurrentMethod(), "Valor incorreto.");
					txtInput.Focus();
					return;
				}
				
				if (args.TipoCampo == TipoCampoSiTef.Numerico_Com_Finalizacao)
				{
					if (!txtInput.Text.HasOnlyNumericChars())
					{
						ShowWarning(MethodBase.GetCurrentMethod(), "Valor incorreto.");
						txtInput.Focus();
						return;
					}

					// Accepts only digit strings that are exactly "1" or "0", or that have 3 to 5
					// digits: "12" and "123456" fail, while "123" and "12345" pass.
					if (!txtInput.Text.Equals("1") && !txtInput.Text.Equals("0"))
					{
						if (txtInput.Text.Length < 3 || txtInput.Text.Length > 5)
						{
							ShowWarning(MethodBase.GetCurrentMethod(), "Valor incorreto.");
							txtInput.Focus();
							return;
						}
					}
				}

				if (args.TipoCampo == TipoCampoSiTef.Senha)
				{
					// The typed value is used to look up a supervisor, who must exist and hold the
					// TEF credential.
					var oSupervisorVO = SupervisorBusiness.GetSupervisor(txtInput.Text);
					if (oSupervisorVO == null)
					{
						ShowWarning(MethodBase.GetCurrentMethod(), "Autenticação inválida.");
						txtInput.Focus();
						return;
					}
					else
					{
						if (!oSupervisorVO.ChecarCredencialSupervisor(SupervisorCredencialEnum.REALIZAR_TEF))
						{
							ShowWarning(MethodBase.GetCurrentMethod(), SegurancaHelper.GetMsgSupervisorSemCredencial(SupervisorCredencialEnum.REALIZAR_TEF) + ".");
							txtInput.Focus();
							return;
						}
					}
				}

				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void TxtInput_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// Suppressing the key stops the Enter from reaching the text box, and then the
				// same validation as the button runs.
				e.Handled = e.SuppressKeyPress = true;
				BtnConfirmar.PerformClick();
			}
		}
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
			this.pnlLayout = new TableLayoutPanel();
			this.lblMsg = new Label();
			this.txtInput = new PTextBox();
			this.pnlMain.SuspendLayout();
			this.pnlContent.SuspendLayout();
			this.pnlLayout.SuspendLayout();
			this.SuspendLayout();
			//
			// pnlMain
			//
			this.pnlMain.Size = new Size(407, 165);
			//
			// titleBar
			//
			this.titleBar.Size = new Size(407, 32);
			//
			// bottomBar
			//
			this.bottomBar.Location = new Point(0, 109);
			this.bottomBar.Size = new Size(407, 56);
			//
			// pnlContent
			//
			this.pnlContent.Controls.Add(this.pnlLayout);
			this.pnlContent.Size = new Size(407, 77);
			//
			// pnlLayout
			//
			this.pnlLayout.ColumnCount = 1;
			this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.pnlLayout.Controls.Add(this.lblMsg, 0, 0);
			this.pnlLayout.Controls.Add(this.txtInput, 0, 2);
			this.pnlLayout.Dock = DockStyle.Fill;
			this.pnlLayout.Location = new Point(10, 10);
			this.pnlLayout.Name = "pnlLayout";
			this.pnlLayout.RowCount = 3;
			this.pnlLayout.RowStyles.Add(new RowStyle());
			this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.pnlLayout.RowStyles.Add(new RowStyle());
			this.pnlLayout.Size = new Size(387, 57);
			this.pnlLayout.TabIndex = 1;
			//
			// lblMsg
			//
			this.lblMsg.AutoSize = true;
			this.lblMsg.Dock = DockStyle.Fill;
			this.lblMsg.Location = new Point(3, 1);
			this.lblMsg.Margin = new Padding(3, 1, 3, 10);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new Size(381, 15);
			this.lblMsg.TabIndex = 0;
			this.lblMsg.Text = "Mensagem";
			//
			// txtInput
			//
			this.txtInput.BorderColor = Color.Silver;
			this.txtInput.BorderColorFocused = Color.Silver;
			this.txtInput.BorderStyle = BorderStyle.FixedSingle;
			this.txtInput.BorderWidth = 1;
			this.txtInput.ColorEnabled = SystemColors.Window;
			this.txtInput.ColorError = Color.FromArgb(255, 198, 186);
			this.txtInput.ColorFocused = Color.FromArgb(255, 250, 210);
			this.txtInput.DataType = DataType.String;
			this.txtInput.Decimals = 2;
			this.txtInput.Dock = DockStyle.Fill;
			this.txtInput.IsEnterTab = true;
			this.txtInput.IsRequired = false;
			this.txtInput.IsSelctAllOnEnter = true;
			this.txtInput.Location = new Point(3, 29);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new Size(381, 25);
			this.txtInput.TabIndex = 1;
			this.txtInput.TextMaxLength = 0;
			this.txtInput.KeyDown += new KeyEventHandler(this.TxtInput_KeyDown);
			//
			// FrmTefEntradaDadosCliSiTef
			//
			this.ClientSize = new Size(409, 167);
			this.Name = "FrmTefEntradaDadosCliSiTef";
			this.pnlMain.ResumeLayout(false);
			this.pnlMain.PerformLayout();
			this.pnlContent.ResumeLayout(false);
			this.pnlLayout.ResumeLayout(false);
			this.pnlLayout.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
