/*
 * Builds a dialog with one tall button for each enum value the subclass adds, and closes it with
 * that value as Result. The subclass calls MontarTela with a callback that calls AddButton for
 * each option and its shortcut key. Clicking an option first runs the optional ButtonClick
 * callback, then stores Result and returns OK; the repurposed bottom button returns Cancel.
 */
using Veltatec.Win.UI.Gui.UserControls.Bars;
using Veltatec.Win.UI.Properties;
using Veltatec.Win.UI.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.Forms
{
	/// <summary>
	/// Formulário para selecionar uma opção de uma lista de Enum. 
	/// Monta a tela com botões nomeados com base no item da lista.
	/// </summary>
	/// <typeparam name="T">Defina um enum</typeparam>
	public class FrmSelecionaOpcaoPorBotoes<T> : FrmDialog
	{
		protected T Result { get; set; }

		protected Action<T> ButtonClick;

		private Panel pnlBotoes;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Keeps every option button in the order added, for GetButton and for the focus lookup in
		/// Button_Enter.
		/// </summary>
		readonly IList<Veltatec.Util.Lib.Windows.Controls.PButton> buttons = new List<Veltatec.Util.Lib.Windows.Controls.PButton>();

		internal Button SelectedItem { get; set; }

		public FrmSelecionaOpcaoPorBotoes()
		{
			InitializeComponent();
			InitComponent();
		}

		private void InitComponent()
		{
			ControlUtils.SetMinimumSizeFromCurrentSize(this);
			ControlUtils.SetAutoSizeModelWhithAllParents(pnlContent, AutoSizeMode.GrowAndShrink);

			BtnOk.Text = "Voltar";
			BtnOk.Image = (Image)ControlUtils.ApplyColorSubstitution(Veltatec.Win.UI.Properties.Resources.ImgBtnVoltar);
			BtnOk.Click += new EventHandler(BtnVoltar_Click);
		}

		private void BtnVoltar_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void Button_Click(object sender, EventArgs e)
		{
			try
			{
				var btn = (Button)sender;
				// Tag holds the enum value set in AddButton, so it unboxes back to T.
				var result = (T)btn.Tag;

				// Runs before Result and the close; if the callback throws, the catch shows the
				// error and the dialog stays open with Result unchanged.
				ButtonClick?.Invoke(result);

				Result = result;

				DialogResult = DialogResult.OK;

				Close();
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void Button_Enter(object sender, EventArgs e)
		{
			try
			{
				// The comparison is by reference on the boxed Tag, which matches the sender's own
				// entry in buttons; any failure leaves SelectedItem null.
				SelectedItem = buttons.FirstOrDefault(b => b.Tag == ((Button)sender).Tag);
			}
			catch 
			{
				SelectedItem = null;
			}
		}

		#region Métodos Protected

		protected void AddButton(T tipo, Keys key)
		{
			var btn = new Veltatec.Util.Lib.Windows.Controls.PButton
			{
				Text = Veltatec.Base.Utils.EnumUtils.Description(tipo),
				Height = 50,
				Dock = DockStyle.Bottom,
				Tag = tipo
			};
			btn.Click += Button_Click;
			btn.Enter += Button_Enter;

			buttons.Add(btn);

			bottomBar.ConfigureButton(btn);

			pnlBotoes.Controls.Add(btn);

			// An empty 5-pixel label separates each button from the next one docked at the bottom.
			pnlBotoes.Controls.Add(new Label { Text = string.Empty, Height = 5, Dock = DockStyle.Bottom });

			base.AddNewActionKey(btn, key, true);
		}

		protected Veltatec.Util.Lib.Windows.Controls.PButton GetButton(int index)
		{
			return buttons[index];
		}

		protected void MontarTela(Action onMontarTela)
		{
			try
			{
				// Hiding the panel while the callback adds buttons avoids repainting after each
				// one; finally shows it again even if the callback throws.
				Update();
				pnlBotoes.Visible = false;

				if(onMontarTela != null)
					onMontarTela();
			}
			finally
			{
				pnlBotoes.Visible = true;
				Update();
			}

			Utils.PdvControlUtils.CenterForm(this);

			pnlBotoes.Focus();

			ControlUtils.SendTab(this);
		}

		#endregion Métodos Protected

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			pnlBotoes = new Panel();
			pnlMain.SuspendLayout();
			pnlContent.SuspendLayout();
			SuspendLayout();
			// 
			// pnlMain
			// 
			pnlMain.Size = new Size(349, 156);
			// 
			// titleBar
			// 
			titleBar.Size = new Size(349, 32);
			// 
			// bottomBar
			// 
			bottomBar.Location = new Point(0, 100);
			bottomBar.Size = new Size(349, 56);
			// 
			// pnlContent
			// 
			pnlContent.AutoSize = true;
			pnlContent.Controls.Add(pnlBotoes);
			pnlContent.Dock = DockStyle.Fill;
			pnlContent.Padding = new Padding(10);
			pnlContent.Size = new Size(349, 68);
			// 
			// pnlBotoes
			// 
			pnlBotoes.AutoSize = true;
			pnlBotoes.Dock = DockStyle.Fill;
			pnlBotoes.Location = new Point(10, 10);
			pnlBotoes.Margin = new Padding(0);
			pnlBotoes.Name = "pnlBotoes";
			pnlBotoes.Size = new Size(329, 48);
			pnlBotoes.TabIndex = 0;
			// 
			// FrmSelecionaOpcaoPorBotoes
			// 
			ClientSize = new Size(351, 158);
			Name = "FrmSelecionaOpcaoPorBotoes";
			pnlMain.ResumeLayout(false);
			pnlMain.PerformLayout();
			pnlContent.ResumeLayout(false);
			pnlContent.PerformLayout();
			ResumeLayout(false);
		}

		#endregion Designer
	}
}
