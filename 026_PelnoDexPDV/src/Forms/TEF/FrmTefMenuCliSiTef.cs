/*
 * A modal list from which the user picks one CliSiTef menu option. SelecionaMenu shows the dialog,
 * then returns its result and the selected index into args.Opcoes, which is -1 when nothing is
 * selected. Confirming, by button or Enter, refuses to close without a selection, and Escape
 * closes the dialog with Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Utils;
using OpenAC.Net.TEF.Events;
using PelnoDex.PDV.Gui.Forms;

namespace PelnoDex.PDV.Forms.TEF
{
	public class FrmTefMenuCliSiTef : FrmDialogConfirmWithReturnOrAbort
	{
		private TableLayoutPanel pnlLayout;
		private Label lblMsg;
		private ListBox listBoxOptions;

		public static DialogResult SelecionaMenu(IWin32Window owner, ExibeMenuEventArgs args, out int selectedItem)
		{
			using (var frmOptions = new FrmTefMenuCliSiTef(args))
			{
				var dialogResult = frmOptions.ShowDialog(owner);
				selectedItem = frmOptions.SelectedItem;
				return dialogResult;
			}
		}
		/// <summary>
		/// The index matches the item's position in the Opcoes data source bound to the list.
		/// </summary>
		internal int SelectedItem => listBoxOptions.SelectedIndex;

		private System.ComponentModel.IContainer components = null;
		public FrmTefMenuCliSiTef()
		{
			InitializeComponent();
			InitComponent();
		}
		public FrmTefMenuCliSiTef(ExibeMenuEventArgs args) : this()
		{
			lblMsg.Text = args.Titulo;
			listBoxOptions.DataSource = args.Opcoes;
		}
		private void InitComponent()
		{
			Title = "Menu CliSiTef";
			this.ActiveControl = listBoxOptions;
			this.pnlLayout.Font = new Font(this.Font.Name, FONT_SIZE_LARGE);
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
				// An empty options list leaves no selection, so every confirm attempt only shows
				// this warning.
				if (listBoxOptions.SelectedIndex < 0)
				{
					ShowWarning("Selecione uma opção");
					listBoxOptions.Focus();
					return;
				}
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void ListBoxOptions_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Enter)
			{
				e.Handled = true;
				// Calls the confirm handler directly, so Enter gets the same selection check as
				// the button.
				BtnConfirmar_Click(sender, e);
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
			this.listBoxOptions = new ListBox();
			this.pnlMain.SuspendLayout();
			this.pnlContent.SuspendLayout();
			this.pnlLayout.SuspendLayout();
			this.SuspendLayout();
			//
			// pnlMain
			//
			this.pnlMain.Size = new Size(437, 421);
			//
			// titleBar
			//
			this.titleBar.Size = new Size(437, 32);
			//
			// bottomBar
			//
			this.bottomBar.Location = new Point(0, 365);
			this.bottomBar.Size = new Size(437, 56);
			//
			// pnlContent
			//
			this.pnlContent.Controls.Add(this.pnlLayout);
			this.pnlContent.Padding = new Padding(10);
			this.pnlContent.Size = new Size(437, 333);
			//
			// pnlLayout
			//
			this.pnlLayout.ColumnCount = 1;
			this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.pnlLayout.Controls.Add(this.lblMsg, 0, 0);
			this.pnlLayout.Controls.Add(this.listBoxOptions, 0, 1);
			this.pnlLayout.Dock = DockStyle.Fill;
			this.pnlLayout.Location = new Point(10, 10);
			this.pnlLayout.Name = "pnlLayout";
			this.pnlLayout.RowCount = 2;
			this.pnlLayout.RowStyles.Add(new RowStyle());
			this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.pnlLayout.Size = new Size(417, 313);
			this.pnlLayout.TabIndex = 0;
			//
			// lblMsg
			//
			this.lblMsg.AutoSize = true;
			this.lblMsg.Location = new Point(3, 3);
			this.lblMsg.Margin = new Padding(3);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new Size(116, 26);
			this.lblMsg.TabIndex = 0;
			this.lblMsg.Text = "Mensagem";
			//
			// listBoxOptions
			//
			this.listBoxOptions.Dock = DockStyle.Fill;
			this.listBoxOptions.FormattingEnabled = true;
			this.listBoxOptions.ItemHeight = 26;
			this.listBoxOptions.Location = new Point(3, 35);
			this.listBoxOptions.Name = "listBoxOptions";
			this.listBoxOptions.Size = new Size(411, 275);
			this.listBoxOptions.TabIndex = 1;
			this.listBoxOptions.KeyPress += new KeyPressEventHandler(this.ListBoxOptions_KeyPress);
			//
			// FrmTefMenuCliSiTef
			//
			this.ClientSize = new Size(439, 423);
			this.Name = "FrmTefMenuCliSiTef";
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
