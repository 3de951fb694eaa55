/*
 * A modal dialog for opening the operator's cash register: it collects a starting balance and,
 * when fueling is enabled, a manual initial reading of the nozzle totalizers, then returns both in
 * a business-args object. EfetuarAbertura runs the operator checks, shows the dialog over the main
 * form, and reads Args back only when confirmation has set DialogResult to OK. While the dialog is
 * shown, SendData.PordeEnviar is false, and closing the form sets it back to true. Pressing Enter
 * in the balance box runs the same confirmation path as the button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Forms.Abastecimento;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Forms.Financeiro.Registradora
{
    public partial class FrmRegistradoraAbertura : FrmDialogConfirm
    {
        private readonly OperadorVO operador;
        private readonly FinanceiroRegistradoraVO registradora;
        private TableLayoutPanel pnlLayout;
        private Label lblSaldoInicial;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtSaldoInicial;
        private Label lblRegistradoraDescricao;

        /// <summary>
        /// Returns false with args left null for any result other than OK. Args is created with the
        /// form, so an OK result always yields non-null args and true.
        /// </summary>
        public static bool EfetuarAbertura(OperadorVO operador, out EfetuaAberturaRegistradoraBusinessArgs args)
        {
            args = null;

            OperadorHelper.ChecarSeOperadorEstaNulo(operador);
            OperadorHelper.ChecarSeOperadorPossuiRegistradora(operador);

            using (var frm = new FrmRegistradoraAbertura(operador))
            {
                if (frm.ShowDialog(Global.FrmMain) == DialogResult.OK)
                {
                    args = frm.Args;
                }
                return args != null;
            }

        }

        /// <summary>
        /// Its fields are filled only in BtnConfirmar_Click, just before DialogResult is set to OK.
        /// </summary>
        private EfetuaAberturaRegistradoraBusinessArgs Args { get; set; } = new EfetuaAberturaRegistradoraBusinessArgs();

        public FrmRegistradoraAbertura()
        {
            InitializeComponent();

            InitComponent();
        }

        /// <summary>
        /// Use this constructor, because the Shown handler reads registradora's Id and DefaultText,
        /// and the parameterless one leaves both fields unset.
        /// </summary>
        public FrmRegistradoraAbertura(OperadorVO operador) : this()
        {
            this.operador = operador;
            this.registradora = operador.Registradora;
        }

        private void InitComponent()
        {
            Title = "Abertura de Registradora";

            this.ActiveControl = this.txtSaldoInicial;

            // Keeps the current width as the minimum width and sets 200 as the minimum height.
            MinimumSize = new Size(Width, 200);

            FontSizeHelper.SetLargeFontSize(pnlLayout, System.Drawing.FontStyle.Regular);
            ControlUtils.SetAutoSizeModelWhithAllParents(this.pnlLayout, AutoSizeMode.GrowAndShrink);

            FontSizeHelper.SetTitleFontSize(lblRegistradoraDescricao, System.Drawing.FontStyle.Bold);

            BtnConfirmar.Click += new EventHandler(BtnConfirmar_Click);

            FormClosing += FrmRegistradoraAbertura_FormClosing;
        }

        private void FrmRegistradoraAbertura_Shown(object sender, EventArgs e)
        {
            try
            {
                // Pauses SendData sending for as long as the dialog is open; FormClosing turns it
                // back on.
                SendData.PordeEnviar = false;

                this.Update();

                this.lblRegistradoraDescricao.Text = $"Registradora: {registradora.Id} ({registradora.DefaultText})";

                PdvControlUtils.CenterForm(this);
            }
            catch (Exception ex)
            {
                // Any failure while preparing the dialog is reported and the form closes, which
                // passes through FormClosing and re-enables sending.
                ShowError(ex);

                Close();
            }
        }

        void FrmRegistradoraAbertura_FormClosing(object sender, FormClosingEventArgs e)
        {
            SendData.PordeEnviar = true;
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                if (ControlUtils.ValidarNumericField(this.txtSaldoInicial, lblSaldoInicial, true) == false)
                    return;

                var result = Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(this, "Confirma o abertura da registradora?", "Abertura",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                // Any answer but Yes puts focus back on the balance box and keeps the dialog open.
                if (result != DialogResult.Yes)
                {
                    this.txtSaldoInicial.Focus();
                    return;
                }

                // Starts empty, so when fueling is disabled Args still receives a non-null, empty
                // dictionary.
                System.Collections.Generic.IDictionary<double, decimal> leituraEncerranteInicialDict = new System.Collections.Generic.Dictionary<double, decimal>();

                if (AppConfig.Abastecimento.IsHabilita == true)
                {
                    System.Collections.Generic.IList<AbastecimentoBicoVO> bicos
                        = AbastecimentoHelper.GetBicosTask(this);

                    // If the manual reading is not completed, the dialog stays open and Args is
                    // left untouched.
                    if (FrmAbastecimentoEncerranteLeituraManual.EfetuarLeituraInicial(this, bicos,
                        out leituraEncerranteInicialDict) == false)
                    {
                        return;
                    }
                }

                Args.Operador = operador;
                Args.SaldoInicial = txtSaldoInicial.DecimalValue;
                Args.LeituraEncerranteInicialDict = leituraEncerranteInicialDict;

                // Setting DialogResult closes the modal dialog, and EfetuarAbertura then copies
                // Args.
                DialogResult = DialogResult.OK;
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException is shown as a warning and anything else as an error;
                // in both cases the dialog stays open.
                this.ShowWarning(ex);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Enter is marked handled and suppressed so the text box never receives the keystroke.
        /// Focus moves to the confirm button before its handler is called directly, giving the same
        /// validation as a click.
        /// </summary>
        private void TxtSaldoInicial_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;

                BtnConfirmar.Focus();
                BtnConfirmar_Click(BtnConfirmar, e);
            }
        }
    }
}
