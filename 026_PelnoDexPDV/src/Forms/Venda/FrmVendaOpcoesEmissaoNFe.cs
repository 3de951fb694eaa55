/*
 * Shows a modal dialog where the user picks the date an NF-e is issued with (sale date or current
 * date) and how sales are chosen (manually or by a date period), and hands those choices back to
 * the caller. The static SelecionaOpcoesEmissaoNFe builds the form, shows it over Global.FrmMain
 * and, only on OK, copies the choices out through private computed properties that read the radio
 * buttons and date boxes. The period panel starts hidden and is shown or hidden as the selection
 * radios change. Confirming in period mode requires both dates to be filled.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public partial class FrmVendaOpcoesEmissaoNFe : FrmDialogConfirm
    {
        private TableLayoutPanel pnlLayout;
        private GroupBox groupBox1;
        private FlowLayoutPanel pnlOpcoes;
        private RadioButton radioSelecaoManual;
        private RadioButton radioSelecaoPorPeriodo;
        private Label lblDataInicial;
        private Label lblDataFinal;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataFinal;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataInicial;
        private GroupBox groupBox2;
        private FlowLayoutPanel flowLayoutPanel1;
        private RadioButton radioDataVenda;
        private RadioButton radioDataAtual;
        private TableLayoutPanel pnlPeriodo;

        /// <summary>
        /// Returns false with every out value null when the dialog ends with anything but OK. On
        /// true, both dates are null unless period selection was chosen.
        /// </summary>
        public static bool SelecionaOpcoesEmissaoNFe(out NFeOpcaoEmissaoData? opcaoEmissaData, out NFeOpcaoEmissaoSelecao? opcaoEmissaoSelecao, out DateTime? dataInicial, out DateTime? dataFinal)
        {
            opcaoEmissaData = null;
            opcaoEmissaoSelecao = null;
            dataInicial = null;
            dataFinal = null;

            using (FrmVendaOpcoesEmissaoNFe frm = new FrmVendaOpcoesEmissaoNFe())
            {
                if (frm.ShowDialog(Global.FrmMain) != DialogResult.OK)
                    return false;

                // These reads happen inside the using block because the properties query live
                // control state, which is gone once the form is disposed.
                opcaoEmissaData = frm.OpcaoEmissaData;
                opcaoEmissaoSelecao = frm.OpcaoEmissaoSelecao;
                dataInicial = frm.DataInicial;
                dataFinal = frm.DataFinal;

                return true;
            }
        }

        public FrmVendaOpcoesEmissaoNFe()
        {
            InitializeComponent();
            this.Title = "Opçoes de Emissão de NF-e";
            this.radioDataVenda.Text = EnumUtils.Description(NFeOpcaoEmissaoData.DataVenda);
            this.radioDataAtual.Text = EnumUtils.Description(NFeOpcaoEmissaoData.DataAtual);
            this.radioSelecaoManual.Text = EnumUtils.Description(NFeOpcaoEmissaoSelecao.SelecaoManual);
            this.radioSelecaoPorPeriodo.Text = EnumUtils.Description(NFeOpcaoEmissaoSelecao.SelecaoPorPeriodo);
            // The minimum height leaves out the period panel's height, so the form can shrink back
            // when that panel is hidden.
            this.MinimumSize = new System.Drawing.Size(this.Width, this.Height - this.pnlPeriodo.ClientSize.Height);

            FontSizeHelper.SetLargeFontSize(this.pnlLayout, System.Drawing.FontStyle.Regular);
            this.pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);
            // Starts hidden to match the designer default, where manual selection is checked.
            this.pnlPeriodo.Visible = false;
            // This handler is the only place that sets DialogResult to OK, so every confirmation
            // passes its date checks.
            this.BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // Dates are only validated in period mode. If FieldIsNull reports a field as
                // empty, the handler returns without setting DialogResult and the dialog stays
                // open.
                if (this.radioSelecaoPorPeriodo.Checked)
                {
                    if (this.txtDataInicial.FieldIsNull(this.lblDataInicial))
                        return;

                    if (this.txtDataFinal.FieldIsNull(this.lblDataFinal))
                        return;
                }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                this.ShowException(ex);
            }
        }

        /// <summary>
        /// Both selection radios share this handler, so it runs for the one being unchecked and the
        /// one being checked. The form is recentered because auto-sizing grows or shrinks it with
        /// the panel.
        /// </summary>
        private void RadioSelecao_CheckedChanged(object sender, EventArgs e)
        {
            pnlPeriodo.Visible = this.radioSelecaoPorPeriodo.Checked;
            PdvControlUtils.CenterForm(this);
        }

        private NFeOpcaoEmissaoData OpcaoEmissaData => GetOpcaoEmissaoData();

        private NFeOpcaoEmissaoSelecao OpcaoEmissaoSelecao => GetOpcaoEmissaoSelecao();

        private DateTime? DataInicial => GetDataInicial();

        private DateTime? DataFinal => GetDataFinal();

        private NFeOpcaoEmissaoData GetOpcaoEmissaoData()
        {
            // Any state other than the sale-date radio being checked maps to DataAtual.
            return this.radioDataVenda.Checked ? NFeOpcaoEmissaoData.DataVenda : NFeOpcaoEmissaoData.DataAtual;
        }

        private NFeOpcaoEmissaoSelecao GetOpcaoEmissaoSelecao()
        {
            return this.radioSelecaoManual.Checked ? NFeOpcaoEmissaoSelecao.SelecaoManual : NFeOpcaoEmissaoSelecao.SelecaoPorPeriodo;
        }

        private DateTime? GetDataInicial()
        {
            // Returns null in manual mode even when a date was typed before switching back.
            return this.radioSelecaoPorPeriodo.Checked ? this.txtDataInicial.GetValue<DateTime?>() : null;
        }

        private DateTime? GetDataFinal()
        {
            return this.radioSelecaoPorPeriodo.Checked ? this.txtDataFinal.GetValue<DateTime?>() : null;
        }
    }
}
