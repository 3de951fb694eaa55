/*
 * Shows a dialog where the user picks how sales are chosen for resending, either manually or by a
 * date range, and hands the choice back through the static SelecionaOpcoesReenvioVenda. The radio
 * buttons show or hide the date panel and recenter the form. The confirm button checks both date
 * fields only in period mode before closing with OK. The getters read the controls, so the dates
 * are null unless period mode is checked.
 */
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Windows.Forms;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Forms.Venda
{
	public partial class FrmVendaOpcaoReenvio : FrmDialogConfirm
	{
		private TableLayoutPanel pnlLayout;
		private GroupBox groupBox1;
		private FlowLayoutPanel pnlOpcoes;
		private RadioButton radioSelecaoManual;
		private RadioButton radioSelecaoPorPeriodo;
		private TableLayoutPanel pnlPeriodo;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataFinal;
		private Label lblDataInicial;
		private Label lblDataFinal;
		private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataInicial;
		public static bool SelecionaOpcoesReenvioVenda(out VendaOpcaoReenvioSelecao? opcaoEmissaoSelecao, out DateTime? dataInicial, out DateTime? dataFinal)
		{
			// The outputs are reset first, so a cancelled dialog returns false with all three left
			// null.
			opcaoEmissaoSelecao = null;
			dataInicial = null;
			dataFinal = null;

			using (FrmVendaOpcaoReenvio form = new FrmVendaOpcaoReenvio())
			{
				if (form.ShowDialog(Global.FrmMain) != DialogResult.OK)
					return false;

				// These are read inside the using block because the form's controls are disposed
				// once it ends.
				opcaoEmissaoSelecao = form.OpcaoEmissaoSelecao;
				dataInicial = form.DataInicial;
				dataFinal = form.DataFinal;

				return true;
			}
		}

		VendaOpcaoReenvioSelecao OpcaoEmissaoSelecao => this.GetOpcaoEmissaoSelecao();

		DateTime? DataInicial => this.GetDataInicial();

		DateTime? DataFinal => this.GetDataFinal();

		public FrmVendaOpcaoReenvio()
		{
			InitializeComponent();

			this.Title = "Opçoes de Reenvio de Venda";

			this.radioSelecaoManual.Text = VendaOpcaoReenvioSelecao.SelecaoManual.Description();
			this.radioSelecaoPorPeriodo.Text = VendaOpcaoReenvioSelecao.SelecaoPorPeriodo.Description();

			// The minimum height leaves out the date panel, so the auto-sized form can shrink
			// while that panel is hidden.
			this.MinimumSize = new System.Drawing.Size(Width, Height - pnlPeriodo.ClientSize.Height);

			FontSizeHelper.SetLargeFontSize(this.pnlLayout, System.Drawing.FontStyle.Regular);

			this.pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

			// The designer checks radioSelecaoManual before the handler is attached, so the
			// handler never set the starting visibility.
			this.pnlPeriodo.Visible = false;

			this.BtnConfirmar.Click += BtnConfirmar_Click;
		}

		private void BtnConfirmar_Click(object sender, EventArgs e)
		{
			try
			{
				if (this.radioSelecaoPorPeriodo.Checked)
				{
					// If FieldIsNull returns true, the method returns early and the dialog stays
					// open.
					if (this.txtDataInicial.FieldIsNull(this.lblDataInicial))
						return;

					if (this.txtDataFinal.FieldIsNull(this.lblDataFinal))
						return;
				}

				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				this.ShowException(ex);
			}
		}

		private void RadioSelecao_CheckedChanged(object sender, EventArgs e)
		{
			// Both radio buttons share this handler, so it runs on each toggle.
			this.pnlPeriodo.Visible = this.radioSelecaoPorPeriodo.Checked;

			this.CenterForm();
		}

		private VendaOpcaoReenvioSelecao GetOpcaoEmissaoSelecao()
		{
			return this.radioSelecaoManual.Checked ? VendaOpcaoReenvioSelecao.SelecaoManual : VendaOpcaoReenvioSelecao.SelecaoPorPeriodo;
		}

		private DateTime? GetDataInicial()
		{
			return this.radioSelecaoPorPeriodo.Checked ? this.txtDataInicial.GetValue<DateTime?>() : null;
		}

		private DateTime? GetDataFinal()
		{
			return this.radioSelecaoPorPeriodo.Checked ? this.txtDataFinal.GetValue<DateTime?>() : null;
		}
	}
}
