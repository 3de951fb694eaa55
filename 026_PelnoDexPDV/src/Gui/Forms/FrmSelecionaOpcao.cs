/*
 * Shows a dialog that lists enum values as "number - description" rows and lets the user confirm
 * one. A subclass fills the list with one of the PopulateListBox overloads, shows the dialog, and
 * on DialogResult.OK reads the choice back with GetSelectedItem using the same T. Enter in the
 * list and the Confirm button share one validation path, which keeps the dialog open until a row
 * is selected.
 */
using Veltatec.Base.Utils;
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
	/// </summary>
	public class FrmSelecionaOpcao : FrmDialogConfirm
	{
		private TableLayoutPanel pnlLayout;
		private Label lblMsg;
		private ListBox listBoxOptions;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Texto do botão Cancelar.
		/// </summary>
		protected string BtnCancelarText { get; set; }

		/// <summary>
		/// ListBox das opções.
		/// </summary>
		protected ListBox ListBoxOptions { get { return listBoxOptions; } }

		/// <summary>
		/// Wraps each list row; the list shows Descricao through DisplayMember, and GetSelectedItem
		/// unwraps Opcao.
		/// </summary>
		protected sealed class ListBoxDataSource<T>
		{
			/// <summary>
			/// Valor da opção.
			/// </summary>
			public T Opcao { get; set; }
			/// <summary>
			/// Descrição da opção.
			/// </summary>
			public string Descricao { get; set; }
		}

		#region Construtor

		/// <summary>
		/// InitializeComponent must run first, because InitComponent uses listBoxOptions and
		/// pnlLayout, which only exist after it.
		/// </summary>
		public FrmSelecionaOpcao()
		{
			InitializeComponent();
			InitComponent();
		}

		#endregion Construtor

		#region Initialize Component

		/// <summary>
		/// Inicializa a Janela.
		/// </summary>
		private void InitComponent()
		{
			// Puts keyboard focus on the list at once, so arrow keys and Enter work without
			// clicking.
			ActiveControl = listBoxOptions;

			pnlLayout.Font = new Font(Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);

			this.BtnConfirmar.Click += new EventHandler(BtnConfirmar_Click);
		}

		/// <summary>
		/// Replaces the base key handling so that Escape closes the form through ControlUtils.
		/// </summary>
		public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
		{
			ControlUtils.CloseFormWhenEscapeKeyPress(this, e);
		}

		#endregion Initialize Component

		#region Botões

		#region Eventos

		/// <summary>
		/// Evento para pressionar uma tecla no ListBoxOptions.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListBoxOptions_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter goes through PerformClick, so the same empty-selection check as a mouse click
			// applies; Handled stops further processing of the key.
			if (e.KeyChar == Convert.ToChar(Keys.Enter))
			{
				e.Handled = true;

				BtnConfirmar.PerformClick();
			}
		}

		#endregion Eventos

		#region Ações dos Botões

		/// <summary>
		/// Botão Confirmar.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtnConfirmar_Click(object sender, EventArgs e)
		{
			try
			{
				// With no row selected, the dialog stays open and focus returns to the list.
				if (this.listBoxOptions.SelectedIndex < 0)
				{
					this.ShowWarning("Selecione uma opção.");

					this.listBoxOptions.Focus();

					return;
				}
				
				base.DialogResult = DialogResult.OK;

				base.Close();
			}
			catch (Exception ex)
			{
				this.ShowError(ex);
			}
		}

		#endregion Ações dos Botões

		#endregion Botões

		#region Métodos

		/// <summary>
		/// Retorna o item selecionado.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		protected T GetSelectedItem<T>()
		{
			if (this.listBoxOptions.SelectedItem == null)
				return default(T);

			// The cast needs the same T used to populate the list; a different T throws
			// InvalidCastException.
			return ((ListBoxDataSource<T>)this.listBoxOptions.SelectedItem).Opcao;
		}

		/// <summary>
		/// Popula as opções de um enum no ListBox.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		protected void PopulateListBox<T>()
		{
			this.listBoxOptions.Items.Clear();

			this.listBoxOptions.DisplayMember = "Descricao";
			this.listBoxOptions.ValueMember = "Opcao";

			// Enum.GetValues requires T to be an enum type; for example, a member with value 2 and
			// description "Card" is listed as "2 - Card".
			foreach (var item in Enum.GetValues(typeof(T)))
			{
				string descricao = string.Format("{0} - {1}",
					System.Convert.ToInt32(item),
					EnumUtils.Description(item));

				ListBoxDataSource<T> listItem = new ListBoxDataSource<T>() { Opcao = (T)Convert.ChangeType(item, typeof(T)), Descricao = descricao };

				this.listBoxOptions.Items.Add(listItem);
			}

			// Preselects the first row; an enum or collection with no members makes this
			// assignment throw, since index 0 is out of range.
			this.listBoxOptions.SelectedIndex = 0;
		}

		/// <summary>
		/// Popula as opções de um enum no ListBox.
		/// </summary>
		/// <typeparam name="T">Defina um enum</typeparam>
		/// <param name="collection"></param>
		protected void PopulateListBox<T>(IEnumerable<T> collection)
			where T : System.Enum
		{
			// Casting to Enum sends this call to the IEnumerable<Enum> overload, so a chosen
			// subset reuses the same loop in the collection's own order.
			IEnumerable<Enum> list = collection.Cast<Enum>();
			PopulateListBox<T>(list);
		}

		/// <summary>
		/// Popula as opções de um enum no ListBox.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		protected void PopulateListBox<T>(IEnumerable<Enum> collection)
		{
			this.listBoxOptions.Items.Clear();

			this.listBoxOptions.DisplayMember = "Descricao";
			this.listBoxOptions.ValueMember = "Opcao";

			foreach (var item in collection)
			{
				string descricao = string.Format("{0} - {1}",
					System.Convert.ToInt32(item),
					EnumUtils.Description(item));

				ListBoxDataSource<T> listItem = new ListBoxDataSource<T>
				{
					Opcao = (T)Convert.ChangeType(item, typeof(T)),
					Descricao = descricao
				};

				this.listBoxOptions.Items.Add(listItem);
			}

			this.listBoxOptions.SelectedIndex = 0;
		}

		#endregion Métodos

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
			this.pnlMain.Size = new Size(396, 336);
			// 
			// titleBar
			// 
			this.titleBar.Size = new Size(396, 32);
			// 
			// pnlContent
			// 
			this.pnlContent.Controls.Add(this.pnlLayout);
			this.pnlContent.Size = new Size(396, 248);
			// 
			// bottomBar
			// 
			this.bottomBar.Location = new Point(0, 280);
			this.bottomBar.Size = new Size(396, 56);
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
			this.pnlLayout.Size = new Size(376, 228);
			this.pnlLayout.TabIndex = 2;
			// 
			// lblMsg
			// 
			this.lblMsg.AutoSize = true;
			this.lblMsg.Location = new Point(3, 3);
			this.lblMsg.Margin = new Padding(3);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new Size(129, 15);
			this.lblMsg.TabIndex = 0;
			this.lblMsg.Text = "Selecione uma opção";
			// 
			// listBoxOptions
			// 
			this.listBoxOptions.Dock = DockStyle.Fill;
			this.listBoxOptions.FormattingEnabled = true;
			this.listBoxOptions.ItemHeight = 15;
			this.listBoxOptions.Location = new Point(3, 24);
			this.listBoxOptions.Name = "listBoxOptions";
			this.listBoxOptions.Size = new Size(370, 201);
			this.listBoxOptions.TabIndex = 1;
			this.listBoxOptions.KeyPress += new KeyPressEventHandler(this.ListBoxOptions_KeyPress);
			// 
			// FrmSelecionaOpcao
			// 
			this.ClientSize = new Size(398, 338);
			this.Name = "FrmSelecionaOpcao";
			this.pnlMain.ResumeLayout(false);
			this.pnlMain.PerformLayout();
			this.pnlContent.ResumeLayout(false);
			this.pnlLayout.ResumeLayout(false);
			this.pnlLayout.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion Designer
	}
}
