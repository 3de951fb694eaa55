/*
 * Shows the terminal's preference values in a confirm dialog and saves them back. Only a superuser
 * may use it. The constructor wires the confirm button and applies the theme. When the form is
 * shown, it hides itself, loads the stored values into the controls and asks for superuser
 * authentication, then closes if that fails or throws. Confirming writes the preferences and then
 * the serial number before closing. The supervisor-password checkbox is enabled only while the
 * Diversos field has text, both at load and on each edit.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Theme;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using System;

namespace PelnoDex.PDV.Forms.Config
{
    public partial class FrmSingleConfig : FrmDialogConfirm
    {
        #region Contrutores
        public FrmSingleConfig()
        {
            InitializeComponent();
            InitComponent();
        }


        #endregion

        #region Methods         

        private void InitComponent()
        {
            ShowInTaskbar = true;
            CenterForm = false;

            Text = "Configurações";
            Title = Text;
            BtnConfirmar.Click += BtnConfirmar_Click;
            VeltatecColorThemeEnviroment.SetTema(AppConfig.Sistema.Tema);
        }

        private void CarregarConfig()
        {
            var prefSingle = PreferencesHelper.GetSinglePreferences();
            txtEcfLinhasEntreCupons.Value = prefSingle.EcfLinhasEntreCupons;
            // A null product code shows as empty text, which GravarConfig turns back into null.
            txtProdutoDiversos.Text = prefSingle.VendaProdutosDiversos.HasValue ? FormaterUtils.FormatInteger(prefSingle.VendaProdutosDiversos) : string.Empty;
            chkVendaRequerSenhaSupervisorProdutosDiversos.Checked = prefSingle.VendaRequerSenhaSupervisorLancarProdutosDiversos;
            chkVendaImprimirAposPagamentos.Checked = prefSingle.VendaImprimirAposPagamentos;
            chkVendaGerarNfceAposPagamentosCartao.Checked = prefSingle.VendaGerarNfceAposPagamentosCartao;
            chkVendaGerarNfceAposPagamentosPix.Checked = prefSingle.VendaGerarNfceAposPagamentosPix;
            // Applies the same rule as TxtProdutoDiversos_TextChanged, so the checkbox state
            // matches the loaded value.
            chkVendaRequerSenhaSupervisorProdutosDiversos.Enabled = prefSingle.VendaProdutosDiversos.HasValue;

            this.txtEcfNumeroSerie.Text = AppConfig.FormPreferences.GetNumeroSerie();
        }

        public void GravarConfig()
        {
            // Re-reads the stored preferences, so any field this form does not set keeps its
            // stored value.
            var prefSingle = PreferencesHelper.GetSinglePreferences();
            prefSingle.EcfLinhasEntreCupons = txtEcfLinhasEntreCupons.Value.ToInteger();
            // Empty text stores null, and "12" stores 12.
            prefSingle.VendaProdutosDiversos = txtProdutoDiversos.Text.Length > 0 ? this.txtProdutoDiversos.Text.ToInteger() : (int?)null;
            prefSingle.VendaImprimirAposPagamentos = chkVendaImprimirAposPagamentos.Checked;
            prefSingle.VendaGerarNfceAposPagamentosCartao = chkVendaGerarNfceAposPagamentosCartao.Checked;
            prefSingle.VendaGerarNfceAposPagamentosPix = chkVendaGerarNfceAposPagamentosPix.Checked;
            prefSingle.VendaRequerSenhaSupervisorLancarProdutosDiversos = chkVendaRequerSenhaSupervisorProdutosDiversos.Checked;
            
            PreferencesHelper.Save(prefSingle);

            // The serial number is stored apart from the other preferences and only after Save
            // returns, so if Save throws it is not written.
            AppConfig.FormPreferences.SetNumeroSerie(this.txtEcfNumeroSerie.Text);
        }

        #endregion

        #region Eventos

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // If saving throws, the error is shown and the form stays open.
                GravarConfig();
                ShowInformation("Configurações gravadas com sucesso.");
                this.Close();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion

        private void FrmSingleConfig_Shown(object sender, System.EventArgs e)
        {
            try
            {
                // Keeps the settings out of view until the superuser check passes.
                Hide();
                CarregarConfig();

                if (!FrmAutenticaPessoa.AutenticarSuperUsuario(this, "Configurações"))
                {
                    Close();
                    return;
                }

                Show();
            }
            catch (Exception ex)
            {
                ShowError(ex);
                Close();
            }
        }



        private void TxtProdutoDiversos_TextChanged(object sender, EventArgs e)
        {
            // The cast relies on this handler being attached only to a PTextBox.
            chkVendaRequerSenhaSupervisorProdutosDiversos.Enabled = ((Veltatec.Util.Lib.Windows.Controls.PTextBox)sender).Text.Length > 0;
        }
    }
}
