/*
 * Lets the operator pick a different tab (comanda) in a modal dialog and hands it back to the
 * caller. SelecionarComanda opens the form. The search box is limited to free, unblocked tabs.
 * When the search box fills an entity, TxtComanda_FillEntity checks it against comandaAtual and
 * whether it can be used, then clicks Confirm for the operator. Confirm closes the dialog with OK
 * only when a tab is filled in, and ComandaResult then reads that entity back.
 */
using System;
using System.Windows.Forms;

using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;

using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Forms.Venda
{
	public class FrmAtendimentoMesaTrocaMesa : FrmDialogConfirm
	{
		/// <summary>
		/// Tab being switched away from. It is null when the parameterless constructor is used, and
		/// only TxtComanda_FillEntity reads it.
		/// </summary>
		private readonly ComandaVO comandaAtual;

		private TableLayoutPanel pnlLayout;
		private Label lblComanda;
		private Veltatec.Win.UI.Gui.Controls.SearchBox txtComanda;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtComandaDescricao;
        private TableLayoutPanel pnlComanda;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Returns true only when the dialog closed with OK and the search box held an entity; in
		/// every other case comandaResult stays null.
		/// </summary>
		public static bool SelecionarComanda(ComandaVO comandaAtual, out ComandaVO comandaResult)
		{
			comandaResult = null;
			
			using (FrmAtendimentoMesaTrocaMesa frm = new FrmAtendimentoMesaTrocaMesa(comandaAtual))
			{
                if (frm.ShowDialog(Global.FrmMain) == DialogResult.OK)
				{
					comandaResult = frm.ComandaResult;
				}

				return comandaResult != null;
			}
		}

		/// <summary>
		/// Reads whatever entity the search box currently holds, typed as ComandaVW, so it is null
		/// when nothing was picked.
		/// </summary>
		private ComandaVO ComandaResult
		{
			get => txtComanda.GetEntity<ComandaVW>();
		}

        public FrmAtendimentoMesaTrocaMesa()
		{
			InitializeComponent();
			InitComponent();
		}

		/// <summary>
		/// InitComponent runs through this() before comandaAtual is set, which works because the
		/// field is only read later, when an entity is filled.
		/// </summary>
		public FrmAtendimentoMesaTrocaMesa(ComandaVO comandaAtual) : this()
		{
			this.comandaAtual = comandaAtual;
		}

		private void InitComponent()
		{
			Title = "Alteração de Comanda";
			ActiveControl = txtComanda;

			pnlLayout.Font = new System.Drawing.Font(Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);
			ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

			// The prefilter lambdas read this instance's IsBloqueada and Estado properties, so it
			// must be the same object given to AddPreFilter.
			var comanda = new ComandaVW();

			txtComanda.EntityType = comanda.GetType();
			txtComanda.FormSearchType = typeof(FrmMesa);
			txtComanda.DefaultTextControl = txtComandaDescricao;
			// The search lists only unblocked tabs that are free.
			txtComanda.AddPreFilter(() => comanda.IsBloqueada, false);
			txtComanda.AddPreFilter(() => comanda.Estado, ComandaEstado.Livre);
			txtComanda.FillEntity += TxtComanda_FillEntity;

			BtnConfirmar.Click += BtnConfirmar_Click;
		}

		/// <summary>
		/// Either helper check can throw to reject the picked tab; a rejection skips the automatic
		/// Confirm click below.
		/// </summary>
		private void TxtComanda_FillEntity(object sender, Veltatec.Win.UI.Args.SearchBoxFillEntityEventArgs e)
		{
			try
			{
				ComandaVW comanda = e.GetEntity<ComandaVW>();

				AtendimentoMesaHelper.ChecarSeComandaDeveSerDiferente(comanda, comandaAtual);
				AtendimentoMesaHelper.ChecarSePodeUtilizarComanda(comanda, true);

				BtnConfirmar.Focus();
				BtnConfirmar.PerformClick();
			}
			catch (Exception ex)
			{
				AnalisarExcecao(ex);
				// Clears the rejected entity so ComandaResult cannot return it.
				Veltatec.Win.UI.Gui.Controls.SearchBox.TryClearEntityWhitFocus(sender);
			}
		}

		private void BtnConfirmar_Click(object sender, EventArgs e)
		{
			try
			{
				if (PdvControlUtils.IsEmpty(txtComanda, lblComanda))
				{
					return;
				}

				// Define que a tela retorna sucesso.
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAtendimentoMesaTrocaMesa));
			this.pnlLayout = new TableLayoutPanel();
			this.pnlComanda = new TableLayoutPanel();
			this.txtComandaDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.lblComanda = new Label();
			this.txtComanda = new Veltatec.Win.UI.Gui.Controls.SearchBox();
			this.pnlMain.SuspendLayout();
			this.pnlContent.SuspendLayout();
			this.pnlLayout.SuspendLayout();
			this.pnlComanda.SuspendLayout();
			this.SuspendLayout();

			this.pnlMain.Size = new System.Drawing.Size(610, 175);

			this.titleBar.Size = new System.Drawing.Size(610, 32);

			this.pnlContent.Controls.Add(this.pnlLayout);
			this.pnlContent.Size = new System.Drawing.Size(610, 87);

			this.bottomBar.Location = new System.Drawing.Point(0, 119);
			this.bottomBar.Size = new System.Drawing.Size(610, 56);

			this.pnlLayout.ColumnCount = 1;
			this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.pnlLayout.Controls.Add(this.pnlComanda, 0, 0);
			this.pnlLayout.Dock = DockStyle.Fill;
			this.pnlLayout.Location = new System.Drawing.Point(10, 10);
			this.pnlLayout.Margin = new Padding(0);
			this.pnlLayout.Name = "pnlLayout";
			this.pnlLayout.Padding = new Padding(0, 10, 0, 10);
			this.pnlLayout.RowCount = 2;
			this.pnlLayout.RowStyles.Add(new RowStyle());
			this.pnlLayout.RowStyles.Add(new RowStyle());
			this.pnlLayout.Size = new System.Drawing.Size(590, 67);
			this.pnlLayout.TabIndex = 0;

			this.pnlComanda.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.pnlComanda.AutoSize = true;
			this.pnlComanda.ColumnCount = 3;
			this.pnlComanda.ColumnStyles.Add(new ColumnStyle());
			this.pnlComanda.ColumnStyles.Add(new ColumnStyle());
			this.pnlComanda.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.pnlComanda.Controls.Add(this.txtComandaDescricao, 2, 0);
			this.pnlComanda.Controls.Add(this.lblComanda, 0, 0);
			this.pnlComanda.Controls.Add(this.txtComanda, 1, 0);
			this.pnlComanda.Location = new System.Drawing.Point(0, 10);
			this.pnlComanda.Margin = new Padding(0);
			this.pnlComanda.Name = "pnlComanda";
			this.pnlComanda.RowCount = 1;
			this.pnlComanda.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.pnlComanda.Size = new System.Drawing.Size(590, 28);
			this.pnlComanda.TabIndex = 18;

			this.txtComandaDescricao.BorderColor = System.Drawing.Color.Silver;
			this.txtComandaDescricao.BorderStyle = BorderStyle.FixedSingle;
			this.txtComandaDescricao.BorderWidth = 1;
			this.txtComandaDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtComandaDescricao.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			this.txtComandaDescricao.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			this.txtComandaDescricao.DataType = Veltatec.Base.Enums.DataType.String;
			this.txtComandaDescricao.Decimals = 2;
			this.txtComandaDescricao.Dock = DockStyle.Fill;
			this.txtComandaDescricao.Enabled = false;
			this.txtComandaDescricao.IsEnterTab = true;
			this.txtComandaDescricao.IsRequired = false;
			this.txtComandaDescricao.IsSelctAllOnEnter = true;
			this.txtComandaDescricao.Location = new System.Drawing.Point(226, 3);
			this.txtComandaDescricao.Name = "txtComandaDescricao";
			this.txtComandaDescricao.Size = new System.Drawing.Size(361, 22);
			this.txtComandaDescricao.TabIndex = 1;
			this.txtComandaDescricao.TextMaxLength = 0;

			this.lblComanda.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lblComanda.AutoSize = true;
			this.lblComanda.Location = new System.Drawing.Point(3, 1);
			this.lblComanda.Margin = new Padding(3, 1, 3, 1);
			this.lblComanda.Name = "lblComanda";
			this.lblComanda.Size = new System.Drawing.Size(68, 26);
			this.lblComanda.TabIndex = 0;
			this.lblComanda.Text = "Comanda:";
			this.lblComanda.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

			this.txtComanda.BorderColor = System.Drawing.Color.Silver;
			this.txtComanda.BorderStyle = BorderStyle.FixedSingle;
			this.txtComanda.BorderWidth = 1;
			this.txtComanda.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtComanda.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			this.txtComanda.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			this.txtComanda.DataType = Veltatec.Base.Enums.DataType.Integer;
			this.txtComanda.Decimals = 2;
			this.txtComanda.DefaultTextControl = null;
			this.txtComanda.EntityType = null;
			this.txtComanda.Expressions = null;
			this.txtComanda.FormSearchType = null;
			this.txtComanda.IsEnterTab = false;
			this.txtComanda.IsRequired = false;
			this.txtComanda.IsSelctAllOnEnter = true;
			this.txtComanda.Location = new System.Drawing.Point(77, 3);
			this.txtComanda.Name = "txtComanda";
			this.txtComanda.ShowTriggerButton = true;
			this.txtComanda.Size = new System.Drawing.Size(143, 22);
			this.txtComanda.TabIndex = 0;
			this.txtComanda.TextMaxLength = 0;
			this.txtComanda.TriggerImage = (System.Drawing.Image)resources.GetObject("txtComanda.TriggerImage");

			this.ClientSize = new System.Drawing.Size(612, 177);
			this.Name = "FrmAtendimentoMesaTrocaMesa";
			this.pnlMain.ResumeLayout(false);
			this.pnlMain.PerformLayout();
			this.pnlContent.ResumeLayout(false);
			this.pnlLayout.ResumeLayout(false);
			this.pnlLayout.PerformLayout();
			this.pnlComanda.ResumeLayout(false);
			this.pnlComanda.PerformLayout();
			this.ResumeLayout(false);
		}
    }
}
