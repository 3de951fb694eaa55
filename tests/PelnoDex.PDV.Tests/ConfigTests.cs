/*
 * Opens the settings dialogs through Dialogo.Operar, which runs the opening call, hands the dialog
 * to a callback that fills fields and confirms, and returns the messages shown meanwhile. Each
 * test logs in with Terminal.Entrar first and afterwards reads the settings back from AppConfig.
 * The global-settings tests check a save that changes only the touched values and a refused save
 * that changes nothing; the terminal settings test drives FrmSingleConfig's private load and
 * confirm directly.
 */
using System;
using System.Windows.Forms;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Forms.Config;
using PelnoDex.PDV.Helpers;
using Veltatec.Util.Lib.Windows.Controls;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The settings screens, opened as the program opens them once the vendor's super-user login
    /// (which stays in force) has let the user in: the terminal's global settings (FrmGlobalConfig,
    /// from the loading screen's Configurar) and the -i mode's own settings (FrmSingleConfig).
    /// </summary>
    [Collection("pdv")]
    public class ConfigTests
    {
        [Fact]
        public void GlobalSettingsSavedOnTheScreenAreReadBackByTheProgram()
        {
            Terminal.Entrar();
            var webService = AppConfig.Sistema.WebServiceUrl;
            // The flag is set to the opposite of its current value, so the check shows a change
            // whatever the stored setting was.
            var mostrarCodigo = !AppConfig.Venda.IsMostrarProdutoCodigoF9;
            var confirmado = false;

            Dialogo.Operar(() => confirmado = FrmGlobalConfig.Configurar(Tela.Principal()), form =>
            {
                Dialogo.Campo<CheckBox>(form, "chkVendaMostrarCodigoProdutoF9").Checked = mostrarCodigo;
                Dialogo.Campo<PTextBox>(form, "txtVendaQtdeViasControleEntrega").Text = "3";
                ((FrmGlobalConfig)form).BtnConfirmar.PerformClick();
            });

            Assert.True(confirmado);
            Assert.Equal(mostrarCodigo, AppConfig.Venda.IsMostrarProdutoCodigoF9);
            Assert.Equal(3, AppConfig.Venda.VendaQtdeViasControleEntrega);
            // What the screen did not touch is kept.
            Assert.Equal(webService, AppConfig.Sistema.WebServiceUrl);
        }

        [Fact]
        public void GlobalSettingsWithoutTheCompanyAreNotSaved()
        {
            Terminal.Entrar();
            var vias = AppConfig.Venda.VendaQtdeViasControleEntrega;
            // Starting confirmado at true lets the assertion show that Configurar itself returned
            // false.
            var confirmado = true;

            var mensagens = Dialogo.Operar(() => confirmado = FrmGlobalConfig.Configurar(Tela.Principal()), form =>
            {
                Dialogo.Campo<PTextBox>(form, "txtSistemaEmpresa").Text = string.Empty;
                Dialogo.Campo<PTextBox>(form, "txtVendaQtdeViasControleEntrega").Text = Convert.ToString(vias + 1);
                ((FrmGlobalConfig)form).BtnConfirmar.PerformClick();
                // The form is closed explicitly after the refused confirm so that Configurar can
                // return.
                form.Close();
            });

            Assert.False(confirmado);
            Assert.Contains("Campo 'Empresa' é obrigatório o preenchimento.", mensagens);
            Assert.Equal(vias, AppConfig.Venda.VendaQtdeViasControleEntrega);
        }

        [Fact]
        public void TheTerminalsOwnSettingsSavedOnTheScreenAreReadBackByTheProgram()
        {
            Terminal.Entrar();
            // One more than the stored value, so a successful save is visible.
            var linhas = AppConfig.NaoFiscal.LinhasEntreCupons + 1;

            var mensagens = Dialogo.Operar(() =>
            {
                // The form is built directly, and its private CarregarConfig loads the current
                // settings before the field is changed. The private click handler is then called
                // with the confirm button as sender. The dialog callback is empty because all the
                // work happens here.
                using (var form = new FrmSingleConfig())
                {
                    Dialogo.Chamar(form, "CarregarConfig");
                    Dialogo.Campo<NumericUpDown>(form, "txtEcfLinhasEntreCupons").Value = linhas;
                    Dialogo.Chamar(form, "BtnConfirmar_Click", form.BtnConfirmar, EventArgs.Empty);
                }
            }, form => { });

            Assert.Contains("Configurações gravadas com sucesso.", mensagens);
            Assert.Equal(linhas, AppConfig.NaoFiscal.LinhasEntreCupons);
        }
    }
}
