/*
 * Loads a terminal's global point-of-sale settings onto the configuration dialog and writes them
 * back on confirmation. InitComponent fills the option lists. The Shown handler passes the stored
 * settings, or a default set, through Vincular with carregar true. The confirm button runs
 * Vincular with carregar false over the stored copy and then saves it. Vincular pairs each control
 * with a getter and a setter, so one table serves both directions. The other handlers enable
 * dependent options only under their parent, refuse sync times that are too close together, and
 * run tests and back-office receives against the addresses currently typed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ACBrFramework.BAL;
using ACBrFramework.LCB;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Win.UI.Enums;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Utils;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Forms.Config
{
    public partial class FrmGlobalConfig : FrmDialogConfirm
    {
        /// <summary>
        /// Baud rates are kept as strings so that a stored speed shown as text, such as "9600",
        /// matches an existing item instead of being appended by the string Vincular.
        /// </summary>
        private static readonly object[] VelocidadesPorta = { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" };

        /// <summary>
        /// Fills the lists the designer leaves empty (themes, fonts, ports, printers, enum options,
        /// sync times) and hooks the confirmation.
        /// </summary>
        private void InitComponent()
        {
            Title = "Configurações";

            // Themes are listed by enum name. The theme setting is a name string (the default set
            // stores ColorThemeEnum.Default.ToString()), so the combo text round-trips through
            // Vincular.
            cmbSistemaTema.Items.AddRange(Enum.GetNames(typeof(ColorThemeEnum)));
            // Every font family installed on this machine is listed by name. A stored font not
            // installed here is still shown, because the string Vincular appends values it does
            // not find.
            cmbSistemaFonte.Items.AddRange(FontFamily.Families.Select(f => (object)f.Name).ToArray());
            // These four combos are data-bound to DefaultDataSource wrappers instead of holding
            // names. They are read and set by index through GetSelectedItem and SetSelectedItem,
            // outside the Vincular table.
            SetDataSource<SistemaPosicaoCupomNaTelaEnum>(cmbSistemaPosicaoCupomNaTela);
            SetDataSource<CampoPrioridadePesquisaProdutoEnum>(cmbVendaCampoPrioridadePesquisaProduto);
            SetDataSource<GavetaDinheiroTipoImpressoraEnum>(cmbGavetaTipoImpressora);
            SetDataSource<GavetaDinheiroTipoComunicacaoEnum>(cmbGavetaTipoComunicacao);
            // TEF types and scale models are plain enum names. CmbTefTipo_SelectedValueChanged
            // compares the text with TEFTipo.CliSiTef's name, and the scale test turns the text
            // back into ModeloBal by name.
            cmbTefTipo.Items.AddRange(Enum.GetNames(typeof(TEFTipo)));
            cmbBalancaModelo.Items.AddRange(Enum.GetNames(typeof(ModeloBal)));

            // Port names are read once, when the form is built, so a device plugged in later is
            // not listed until the dialog opens again. The same array fills all four port combos.
            var portas = SerialPort.GetPortNames().Select(p => (object)p).ToArray();
            foreach (var cmb in new[] { cmbBalancaPorta, cmbLeitorSerialPorta, cmbGavetaPorta, cmbCliSiTefPinPadPorta })
                cmb.Items.AddRange(portas);
            cmbBalancaVelocidadePorta.Items.AddRange(VelocidadesPorta);
            cmbLeitorSerialVelocidadePorta.Items.AddRange(VelocidadesPorta);

            // Installed printer names are taken once and shared by the three printer combos.
            var impressoras = PrinterSettings.InstalledPrinters.Cast<string>().Select(p => (object)p).ToArray();
            foreach (var cmb in new[] { cmbNfceImpressora, cmbNfeImpressora, cmbZeDeliveryImpressora })
                cmb.Items.AddRange(impressoras);

            // Adds 48 half-hour entries from "00:00" to "23:30" in time order.
            // ChkListSincroniaHorarios_ItemCheck parses them back with TimeSpan.Parse, so the
            // "HH:mm" text format must stay.
            for (var hora = 0; hora < 24; hora++)
            {
                chkListSincroniaHorarios.Items.Add($"{hora:00}:00");
                chkListSincroniaHorarios.Items.Add($"{hora:00}:30");
            }

            // Each call adds another handler, so InitComponent must run only once per form, or one
            // click would save several times.
            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private static void SetDataSource<T>(ComboBox cmb) where T : struct, Enum
        {
            // Binds a combo to every value of enum T wrapped in DefaultDataSource, showing
            // Description and using Index as the value. SetSelectedItem can then select by
            // SelectedValue, and GetSelectedItem can read Index back.
            cmb.DisplayMember = nameof(DefaultDataSource.Description);
            cmb.ValueMember = nameof(DefaultDataSource.Index);
            cmb.DataSource = Enum.GetValues(typeof(T)).Cast<Enum>().Select(e => new DefaultDataSource(e)).ToList();
        }

        private static T GetSelectedItem<T>(ComboBox cmb) where T : struct, Enum
        {
            var item = (DefaultDataSource)cmb.SelectedItem;
            // With nothing selected, the cast gives null and Index falls back to 0, so the result
            // is the enum value 0 whether or not T defines it.
            return (T)Enum.ToObject(typeof(T), item?.Index ?? 0);
        }

        private static void SetSelectedItem(ComboBox cmb, Enum value)
        {
            // The value is matched against the Index values that SetDataSource bound as
            // ValueMember.
            cmb.SelectedValue = value.GetValue();
        }

        private void FrmGlobalConfig_Shown(object sender, EventArgs e)
        {
            try
            {
                // Stored settings go to the screen, or the default set when this terminal has
                // none. Any failure is shown, and the dialog stays open with whatever had been
                // loaded up to that point.
                var preferencias = PreferencesHelper.GetGlobalPreferences();
                if (preferencias == null)
                    CarregarConfigDefault();
                else
                    CarregarConfig(preferencias);

                // The pending-quantity baseline is taken after loading.
                // ChkVendaProdutoQuantidadePendente_CheckedChanged then flags a database update
                // only when the box differs from the stored value.
                isProdutoComQuantidadePendenteOld = chkVendaProdutoQuantidadePendente.Checked;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void FrmGlobalConfig_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, whether confirmed or cancelled.
            ClosingConfigurationScreen();
        }

        /// <summary>
        /// Saves the settings on this terminal and closes with OK.
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // A true result from FieldIsNull on the company field stops here, before anything
                // is read or saved.
                if (ControlUtils.FieldIsNull(txtSistemaEmpresa, "Empresa"))
                    return;

                // Reads the screen over the stored settings. A decimal field whose text
                // decimal.Parse rejects throws here, the error goes to AnalisarExcecao, and
                // nothing is saved.
                var preferencias = GravarConfig();
                if (preferencias == null)
                    return;

                // Saving comes before the font and database steps. If either of those fails, the
                // settings are already stored, but the dialog stays open without OK.
                preferencias.SavePreferences();
                GravarPreferenciaFontName();

                // The update runs only when the pending-quantity option differs from its loaded
                // value and BtnAtualizarBanco_Click has not cleared the flag since the change.
                if (isAtualizarBancoDados)
                    RunTask("Atualizando banco de dados", () => DatabaseHelper.UpdateDatabase(ShowMessage));

                // OK is set only after every earlier step has succeeded, so a caller sees OK only
                // on full success.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Any failure in the steps above, including a parse error from a decimal field,
                // keeps the dialog open without a result.
                AnalisarExcecao(ex);
            }
        }

        #region Carregar / Gravar

        /// <summary>
        /// A new terminal: every option off or empty, the web service on this machine.
        /// </summary>
        private void CarregarConfigDefault()
        {
            // The company keeps the number already typed, or 0 when TryToDouble gives null. Every
            // property not named here keeps whatever a new SistemaGlobalOperPreferencesVO holds.
            CarregarConfig(new SistemaGlobalOperPreferencesVO
            {
                SistemaEmpresa = TryToDouble(txtSistemaEmpresa.Text) ?? 0,
                SistemaWebServiceUrl = "http://localhost:8989/PDVWeb/Services/PDVService.asmx",
                TefTipo = TEFTipo.TEFNenhum.ToString(),
                SistemaTema = ColorThemeEnum.Default.ToString()
            });
            // Leaves the back-office configuration inputs empty for a new terminal.
            CleanConfigGestorInputs();
        }

        private void CarregarConfig(SistemaGlobalOperPreferencesVO preferencias)
        {
            // Loading goes through the same table as saving, so a control added to Vincular is
            // both loaded and saved.
            Vincular(true, preferencias);
        }

        /// <summary>
        /// The settings on screen, over the ones stored on this terminal.
        /// </summary>
        private SistemaGlobalOperPreferencesVO GravarConfig()
        {
            // Starting from the stored copy keeps any property the table does not bind at its
            // stored value; only bound properties take the screen's value. With nothing stored, a
            // new object starts from its defaults.
            var preferencias = PreferencesHelper.GetGlobalPreferences() ?? new SistemaGlobalOperPreferencesVO();
            Vincular(false, preferencias);
            return preferencias;
        }

        /// <summary>
        /// Each control and the setting it shows: carregar copies the settings to the screen, else
        /// the screen to the settings.
        /// </summary>
        private void Vincular(bool carregar, SistemaGlobalOperPreferencesVO p)
        {
            // The getter picks the overload: a CheckBox with a Func<bool> goes to the bool
            // overload, and every other control, combos included, goes to the string one. A
            // control listed twice is written twice, and the later line wins.
            Vincular(carregar, chkSistemaTelaCheia, () => p.SistemaTelaCheia, v => p.SistemaTelaCheia = v);
            Vincular(carregar, cmbSistemaTema, () => p.SistemaTema, v => p.SistemaTema = v);
            Vincular(carregar, chkSistemaPesquisaTextoLivre, () => p.SistemaConsultaTextoLivre, v => p.SistemaConsultaTextoLivre = v);
            Vincular(carregar, chkVendaDescontoPorProduto, () => p.VendaDescontoPorProduto, v => p.VendaDescontoPorProduto = v);
            Vincular(carregar, chkVendaDescontoGeral, () => p.VendaDescontoGeral, v => p.VendaDescontoGeral = v);
            Vincular(carregar, chkVendaAcrescimoGeral, () => p.VendaAcrescimoGeral, v => p.VendaAcrescimoGeral = v);
            Vincular(carregar, chkVendaComCartaoSimplificada, () => p.VendaComCartaoSimplificada, v => p.VendaComCartaoSimplificada = v);
            Vincular(carregar, chkVendaPermiteItemComEstoqueInsuficiente, () => p.VendaPermiteItemComEstoqueInsuficiente, v => p.VendaPermiteItemComEstoqueInsuficiente = v);
            Vincular(carregar, chkVendaMostrarProdutoComEstoqueInsuficienteF9, () => p.VendaMostrarProdutoComEstoqueInsuficienteF9, v => p.VendaMostrarProdutoComEstoqueInsuficienteF9 = v);
            // Nullable numbers go through TryToString on load and TryToInt or TryToDouble on save,
            // so the field's text is the only form the value takes on screen.
            Vincular(carregar, txtVendaQtdeViasControleEntrega, () => TryToString(p.VendaQtdeViasControleEntrega), v => p.VendaQtdeViasControleEntrega = TryToInt(v));
            Vincular(carregar, txtVendaQtdeSegundosFecharResumo, () => TryToString(p.VendaQtdeSegundosFecharTelaTroco), v => p.VendaQtdeSegundosFecharTelaTroco = TryToInt(v));
            Vincular(carregar, txtVendaTabelaPreco, () => TryToString(p.VendaTabelaPrecoPadrao), v => p.VendaTabelaPrecoPadrao = TryToDouble(v));
            Vincular(carregar, txtVendaPontoVenda, () => TryToString(p.VendaPontoVendaPadrao), v => p.VendaPontoVendaPadrao = TryToInt(v));
            Vincular(carregar, chkVendaPermitirCancelamentoPagamento, () => p.VendaPermitirCancelamentoPagamento, v => p.VendaPermitirCancelamentoPagamento = v);
            Vincular(carregar, chkVendaMostrarEstoqueAtualProdutoF9, () => p.VendaMostrarProdutoEstoqueAtualF9, v => p.VendaMostrarProdutoEstoqueAtualF9 = v);
            Vincular(carregar, chkVendaProdutoQuantidadePendente, () => p.VendaProdutoComQuantidadePendente, v => p.VendaProdutoComQuantidadePendente = v);
            Vincular(carregar, chkVendaMostrarCodigoProdutoF9, () => p.VendaMostrarProdutoCodigoF9, v => p.VendaMostrarProdutoCodigoF9 = v);
            Vincular(carregar, chkVendaConsultarProdutoPorReferenciaF9, () => p.VendaConsultarProdutoPorReferenciaF9, v => p.VendaConsultarProdutoPorReferenciaF9 = v);
            Vincular(carregar, chkVendaPermitirCancelamentoSomenteUltimaVenda, () => p.VendaPermitirCancelamentoSomenteUltimaVenda, v => p.VendaPermitirCancelamentoSomenteUltimaVenda = v);
            Vincular(carregar, chkVendaHabilitaChamadaPorSenha, () => p.VendaHabilitaChamadaSenha, v => p.VendaHabilitaChamadaSenha = v);
            Vincular(carregar, chkVendaIdentificarConsumidor, () => p.VendaIdentificarConsumidor, v => p.VendaIdentificarConsumidor = v);
            Vincular(carregar, chkVendaCpfNaNota, () => p.VendaCpfNaNota, v => p.VendaCpfNaNota = v);
            Vincular(carregar, chkVendaIdentificarComprador, () => p.VendaIdentificarComprador, v => p.VendaIdentificarComprador = v);
            Vincular(carregar, chkVendaIdentificarVendedor, () => p.VendaIdentificarVendedor, v => p.VendaIdentificarVendedor = v);
            Vincular(carregar, chkVendaImprimirTitulosAbertoDplVenda, () => p.VendaImprimirTitulosAbertosDplVenda, v => p.VendaImprimirTitulosAbertosDplVenda = v);
            Vincular(carregar, chkVendaImprimirTitulosAbertoTotalDplVenda, () => p.VendaImprimirTitulosAbertosTotalDplVenda, v => p.VendaImprimirTitulosAbertosTotalDplVenda = v);
            Vincular(carregar, chkVendaImprimirItensDplVenda, () => p.VendaImprimirProdutosDplVenda, v => p.VendaImprimirProdutosDplVenda = v);
            Vincular(carregar, chkVendaImprimirDplVenda, () => p.VendaImprimirDplVenda, v => p.VendaImprimirDplVenda = v);
            Vincular(carregar, chkVendaRequerSenhaSupervisorReimpressoesVenda, () => p.VendaRequerSenhaSupervisorReimpressoesVenda, v => p.VendaRequerSenhaSupervisorReimpressoesVenda = v);
            Vincular(carregar, chkVendaMostrarPainelImpressoes, () => p.VendaMostrarPainelImpressoes, v => p.VendaMostrarPainelImpressoes = v);
            Vincular(carregar, chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado, () => p.VendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado, v => p.VendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado = v);
            Vincular(carregar, chkVendaConsultarProdutoPorLocalizacaoF9, () => p.VendaConsultarProdutoPorLocalizacaoF9, v => p.VendaConsultarProdutoPorLocalizacaoF9 = v);
            Vincular(carregar, chkAbastecimentoHabilita, () => p.AbastecimentoHabilita, v => p.AbastecimentoHabilita = v);
            Vincular(carregar, chkAbastecimentoAutomatizado, () => p.AbastecimentoAutomatizado, v => p.AbastecimentoAutomatizado = v);
            Vincular(carregar, chkAbastecimentoLeituraLocal, () => p.AbastecimentoLocal, v => p.AbastecimentoLocal = v);
            Vincular(carregar, chkAbastecimentoRequerSenhaVendedorNaConclusao, () => p.AbastecimentoRequerSenhaVendedorNaConclusao, v => p.AbastecimentoRequerSenhaVendedorNaConclusao = v);
            Vincular(carregar, chkAbastecimentoCalculaPrecoTotal, () => p.AbastecimentoArredonda, v => p.AbastecimentoArredonda = v);
            Vincular(carregar, chkRestauranteHabilita, () => p.RestauranteHabilita, v => p.RestauranteHabilita = v);
            Vincular(carregar, chkRestauranteMostrarConsultaTouchScreenF9, () => p.RestauranteMostrarConsultaTouchScreenF9, v => p.RestauranteMostrarConsultaTouchScreenF9 = v);
            Vincular(carregar, chkRestauranteRequerSenhaVendedorPedido, () => p.RestauranteRequerSenhaVendedorEfetuarPedido, v => p.RestauranteRequerSenhaVendedorEfetuarPedido = v);
            Vincular(carregar, chkRestauranteImpressaoComandaPeloGestor, () => p.RestauranteImpressaoComandaPeloGestor, v => p.RestauranteImpressaoComandaPeloGestor = v);
            Vincular(carregar, chkRestauranteSolicitarImpressaoComanda, () => p.RestauranteSolicitarSeDesejaImprimirComanda, v => p.RestauranteSolicitarSeDesejaImprimirComanda = v);
            Vincular(carregar, chkRestauranteImprimirComandaAtendimento, () => p.RestauranteImprimirComandaAtendimento, v => p.RestauranteImprimirComandaAtendimento = v);
            // Decimals are written and parsed with the same culture, so the text shown on load
            // parses back unchanged. For example, 10.5 shown as "10,5" under a comma-decimal
            // culture reads back as 10.5. An empty box saves 0.
            Vincular(carregar, txtRestauranteCouvertArtistico, () => p.RestauranteCouvertArtistico.ToString(culture), v => p.RestauranteCouvertArtistico = TryToDecimal(v));
            Vincular(carregar, txtRestauranteTaxaGarcom, () => p.RestauranteTaxaGarcom.ToString(culture), v => p.RestauranteTaxaGarcom = TryToDecimal(v));
            Vincular(carregar, txtRestauranteGrupoObrigatorio, () => TryToString(p.RestauranteGrupoObrigatorio), v => p.RestauranteGrupoObrigatorio = TryToInt(v));
            Vincular(carregar, chkRestauranteLocalizarComandaEntrarTelaVenda, () => p.RestauranteLocalizarComandaEntrarTelaVenda, v => p.RestauranteLocalizarComandaEntrarTelaVenda = v);
            Vincular(carregar, chkRestauranteImprimirComandaVendaFastFood, () => p.RestauranteImprimirComandaVendaFastFood, v => p.RestauranteImprimirComandaVendaFastFood = v);
            Vincular(carregar, chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid, () => p.RestauranteNaoMostrarFotoGrupoEProdutoNoGrid, v => p.RestauranteNaoMostrarFotoGrupoEProdutoNoGrid = v);
            Vincular(carregar, chkRestauranteNaoInformarQuantidadePedido, () => p.RestauranteNaoInformarQuantidadeAoEfetuarPedido, v => p.RestauranteNaoInformarQuantidadeAoEfetuarPedido = v);
            Vincular(carregar, chkRestauranteEnviarPedidoAutomaticamenteAtendimento, () => p.RestauranteEnviarPedidoAutomaticamenteAtendimento, v => p.RestauranteEnviarPedidoAutomaticamenteAtendimento = v);
            // Text settings are stored trimmed. txtNfceCertificado may hold either a serial number
            // or a .pfx/.p12 path, both of which the certificate buttons below can set.
            Vincular(carregar, txtNfceSerie, () => p.NfceSerie, v => p.NfceSerie = v);
            Vincular(carregar, txtNfceCertificado, () => p.NfceCertificadoDigital, v => p.NfceCertificadoDigital = v);
            Vincular(carregar, txtNfceUltimoNumero, () => p.NfceUltimoNumero, v => p.NfceUltimoNumero = v);
            Vincular(carregar, txtNfceCertificadoPin, () => p.NfceCertificadoDigitalPin, v => p.NfceCertificadoDigitalPin = v);
            Vincular(carregar, chkNfceSolicitarImpressaoDanfe, () => p.NfceSolicitarSeDesejaImprimirDanfe, v => p.NfceSolicitarSeDesejaImprimirDanfe = v);
            Vincular(carregar, chkNfceImprimirDetalheUmaLinhaDanfe, () => p.NfceImprimirDetalheUmaLinhaDanfe, v => p.NfceImprimirDetalheUmaLinhaDanfe = v);
            Vincular(carregar, chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe, () => p.NfceImprimirDetalheUmaLinhaConcatenadaDanfe, v => p.NfceImprimirDetalheUmaLinhaConcatenadaDanfe = v);
            Vincular(carregar, chkNfcePermiteEmitirForaUf, () => p.NfcePermiteEmissaoForaUf, v => p.NfcePermiteEmissaoForaUf = v);
            Vincular(carregar, chkNfcePermiteEmitirCnpj, () => p.NfcePermiteEmissaoCnpj, v => p.NfcePermiteEmissaoCnpj = v);
            Vincular(carregar, chkNfceGravarLogRequisicaoReposta, () => p.NfceGravarLog, v => p.NfceGravarLog = v);
            Vincular(carregar, chkNfeHabilita, () => p.NfeHabilita, v => p.NfeHabilita = v);
            // A printer stored here but not installed on this machine is still shown, because the
            // string Vincular appends it to the combo.
            Vincular(carregar, cmbNfeImpressora, () => p.NfeImpressora, v => p.NfeImpressora = v);
            Vincular(carregar, txtNfceLimiteMaxSemIdentificacao, () => p.NfceLimiteMaxSemIdentificacao.ToString(culture), v => p.NfceLimiteMaxSemIdentificacao = TryToDecimal(v));
            Vincular(carregar, chkNfceRequerResponsavelTecnico, () => p.NfceRequerResponsavelTecnico, v => p.NfceRequerResponsavelTecnico = v);
            Vincular(carregar, txtFinanceiroLimiteMinimoEfetuarSangria, () => p.FinanceiroLimiteMinimoEfetuarSangria.ToString(culture), v => p.FinanceiroLimiteMinimoEfetuarSangria = TryToDecimal(v));
            Vincular(carregar, chkFinanceiroNaoAplicarRegrasEmCheque, () => p.FinanceiroNaoAplicarRegrasEmCheque, v => p.FinanceiroNaoAplicarRegrasEmCheque = v);
            Vincular(carregar, chkFinanceiroRecebimentoImprimirDplRefatura, () => p.FinanceiroRecebimentoImprimirDplRefatura, v => p.FinanceiroRecebimentoImprimirDplRefatura = v);
            Vincular(carregar, chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa, () => p.FinanceiroRecebimentoImprimirTitulosAbertosAposBaixa, v => p.FinanceiroRecebimentoImprimirTitulosAbertosAposBaixa = v);
            Vincular(carregar, chkFinanceiroRecebimentoHabilita, () => p.FinanceiroRecebimentoHabilita, v => p.FinanceiroRecebimentoHabilita = v);
            Vincular(carregar, txtFinanceiroQtdeViasSangriaSuprimento, () => TryToString(p.FinanceiroQtdeViasSangriaSuprimento), v => p.FinanceiroQtdeViasSangriaSuprimento = TryToInt(v));
            Vincular(carregar, chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega, () => p.FinanceiroNaoImprimirMovRegistradoraConferenciaCega, v => p.FinanceiroNaoImprimirMovRegistradoraConferenciaCega = v);
            Vincular(carregar, chkFinanceiroImprimirTotaisVendaMovRegistradora, () => p.FinanceiroImprimirTotaisVendaMovRegistradora, v => p.FinanceiroImprimirTotaisVendaMovRegistradora = v);
            Vincular(carregar, chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl, () => p.FinanceiroRecebimentoRequerSenhaSupervisorNaBaixaDpl, v => p.FinanceiroRecebimentoRequerSenhaSupervisorNaBaixaDpl = v);
            Vincular(carregar, chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora, () => p.FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora, v => p.FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora = v);
            // Speeds are not nullable, so empty or unparsed text saves 0.
            Vincular(carregar, cmbLeitorSerialVelocidadePorta, () => TryToString(p.LeitorSerialVelocidadePorta), v => p.LeitorSerialVelocidadePorta = TryToInt(v) ?? 0);
            Vincular(carregar, cmbLeitorSerialPorta, () => p.LeitorSerialPorta, v => p.LeitorSerialPorta = v);
            Vincular(carregar, chkLeitorSerialHabilitar, () => p.LeitorSerialHabilita, v => p.LeitorSerialHabilita = v);
            Vincular(carregar, chkLeitorSerialValidaEan, () => p.LeitorSerialValidarEan, v => p.LeitorSerialValidarEan = v);
            Vincular(carregar, cmbBalancaVelocidadePorta, () => TryToString(p.BalancaVelocidadePorta), v => p.BalancaVelocidadePorta = TryToInt(v) ?? 0);
            Vincular(carregar, cmbBalancaPorta, () => p.BalancaPorta, v => p.BalancaPorta = v);
            Vincular(carregar, cmbBalancaModelo, () => p.BalancaModelo, v => p.BalancaModelo = v);
            Vincular(carregar, cmbGavetaPorta, () => p.GavetaDinheiroPorta, v => p.GavetaDinheiroPorta = v);
            Vincular(carregar, chkGavetaComandaAbertura, () => p.GavetaDinheiroComandarAbertura, v => p.GavetaDinheiroComandarAbertura = v);
            // The TEF type is kept as the enum name. The default set stores TEFNenhum's name,
            // which CmbTefTipo_SelectedValueChanged treats as not CliSiTef.
            Vincular(carregar, cmbTefTipo, () => p.TefTipo, v => p.TefTipo = v);
            Vincular(carregar, txtCliSiTefIpServidor, () => p.TefCliSiTefIpServidor, v => p.TefCliSiTefIpServidor = v);
            Vincular(carregar, txtCliSiTefCodigoLoja, () => p.TefCliSiTefCodigoLoja, v => p.TefCliSiTefCodigoLoja = v);
            Vincular(carregar, txtCliSiTefNumeroTerminal, () => p.TefCliSiTefNumeroTerminal, v => p.TefCliSiTefNumeroTerminal = v);
            Vincular(carregar, cmbCliSiTefPinPadPorta, () => p.TefCliSiTefPortaPinPad, v => p.TefCliSiTefPortaPinPad = v);
            Vincular(carregar, chkEpharmaHabilitar, () => p.EpharmaHabilita, v => p.EpharmaHabilita = v);
            Vincular(carregar, txtEpharmaUrlProducao, () => p.EpharmaUrlProducao, v => p.EpharmaUrlProducao = v);
            Vincular(carregar, txtEpharmaFtpImagens, () => p.EpharmaFtpImagens, v => p.EpharmaFtpImagens = v);
            Vincular(carregar, txtEpharmaFtpLogin, () => p.EpharmaFtpLogin, v => p.EpharmaFtpLogin = v);
            Vincular(carregar, txtEpharmaUrlHomologacao, () => p.EpharmaUrlHomologacao, v => p.EpharmaUrlHomologacao = v);
            Vincular(carregar, txtEpharmaFtpSenha, () => p.EpharmaFtpSenha, v => p.EpharmaFtpSenha = v);
            Vincular(carregar, chkVendaConsultarProdutoPorMarcaF9, () => p.VendaConsultarProdutoPorMarcaF9, v => p.VendaConsultarProdutoPorMarcaF9 = v);
            Vincular(carregar, chkAbastecimentoRequerSenhaVendedorAoLancarItem, () => p.AbastecimentoRequerSenhaVendedorAoLancarItem, v => p.AbastecimentoRequerSenhaVendedorAoLancarItem = v);
            Vincular(carregar, chkScanntechHabilitar, () => p.ScanntechHabilita, v => p.ScanntechHabilita = v);
            Vincular(carregar, txtScanntechCaixaId, () => TryToString(p.ScanntechCaixaId), v => p.ScanntechCaixaId = TryToInt(v));
            Vincular(carregar, chkVendaMostrarPrecoCustoProdutoF9, () => p.VendaMostrarProdutoPrecoCustoF9, v => p.VendaMostrarProdutoPrecoCustoF9 = v);
            Vincular(carregar, chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax, () => p.NfceSolicitarIdentificacaoConsumidorNoLimiteMax, v => p.NfceSolicitarIdentificacaoConsumidorNoLimiteMax = v);
            // The company is never null after saving. Empty or unparsed text becomes 0, the same
            // fallback the default set uses.
            Vincular(carregar, txtSistemaEmpresa, () => TryToString(p.SistemaEmpresa), v => p.SistemaEmpresa = TryToDouble(v) ?? 0);
            Vincular(carregar, chkVendaPermiteAlterarVendedor, () => p.VendaPermiteAlterarVendedor, v => p.VendaPermiteAlterarVendedor = v);
            Vincular(carregar, cmbNfceImpressora, () => p.NfceImpressora, v => p.NfceImpressora = v);
            Vincular(carregar, chkVendaImprimirDemostrativoDescontos, () => p.VendaImprimirDemonstrativoDescontos, v => p.VendaImprimirDemonstrativoDescontos = v);
            Vincular(carregar, txtGavetaComando, () => p.GavetaDinheiroComando, v => p.GavetaDinheiroComando = v);
            Vincular(carregar, chkVendaPermiteTrocoValeNoPagamentoDinheiro, () => p.VendaPermiteTrocoValePagamentoDinheiro, v => p.VendaPermiteTrocoValePagamentoDinheiro = v);
            Vincular(carregar, chkAbastecimentoPermiteAterarEncerrante, () => p.AbastecimentoPermiteAterarEncerrante, v => p.AbastecimentoPermiteAterarEncerrante = v);
            Vincular(carregar, chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante, () => p.AbastecimentoRequerSenhaSuperAlterarEncerrante, v => p.AbastecimentoRequerSenhaSuperAlterarEncerrante = v);
            Vincular(carregar, chkVendaMostrarTrocoUltimaVenda, () => p.VendaMostrarTrocoUltimaVenda, v => p.VendaMostrarTrocoUltimaVenda = v);
            Vincular(carregar, txtTefNumeroVias, () => TryToString(p.TefNumeroVias), v => p.TefNumeroVias = TryToInt(v));
            Vincular(carregar, chkVendaIdentificarVendedorNaAberturaVenda, () => p.VendaIdentificarVendedorNaAberturaVenda, v => p.VendaIdentificarVendedorNaAberturaVenda = v);
            Vincular(carregar, chkNfePermiteEmitirForaUf, () => p.NfePermiteEmissaoForaUf, v => p.NfePermiteEmissaoForaUf = v);
            Vincular(carregar, chkVendaPermitePagamentoComCreditoClienteConsumidor, () => p.VendaPermitePagamentoComCreditoClienteConsumidor, v => p.VendaPermitePagamentoComCreditoClienteConsumidor = v);
            Vincular(carregar, txtFinanceiroQtdeViasReciboBaixaDpl, () => TryToString(p.FinanceiroQtdeViasReciboBaixaDpl), v => p.FinanceiroQtdeViasReciboBaixaDpl = TryToInt(v));
            Vincular(carregar, chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda, () => p.VendaRequerSenhaSupervisorAoInformarQtdeItem, v => p.VendaRequerSenhaSupervisorAoInformarQtdeItem = v);
            Vincular(carregar, txtRestauranteTaxaEntregaPercentual, () => p.RestauranteTaxaEntrega.ToString(culture), v => p.RestauranteTaxaEntrega = TryToDecimal(v));
            Vincular(carregar, chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora, () => p.FinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora, v => p.FinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora = v);
            Vincular(carregar, chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro, () => p.VendaMostrarPainelImpressoesDocsFiscaisPrimeiro, v => p.VendaMostrarPainelImpressoesDocsFiscaisPrimeiro = v);
            Vincular(carregar, chkCliSiTefQrCodeNaTela, () => p.TefCliSiTefQrCodeNaTela, v => p.TefCliSiTefQrCodeNaTela = v);
            Vincular(carregar, txtRestauranteTempoAtualizarComandas, () => TryToString(p.RestauranteTempoAtualizarComandas), v => p.RestauranteTempoAtualizarComandas = TryToInt(v));
            Vincular(carregar, chkFinanceiroRecebimentoConfirmarImpressaoRecibo, () => p.FinanceiroRecebimentoConfirmarImpressaoRecibo, v => p.FinanceiroRecebimentoConfirmarImpressaoRecibo = v);
            Vincular(carregar, chkRestauranteImprimirSenhaComanda, () => p.RestauranteImprimirSenhaComanda, v => p.RestauranteImprimirSenhaComanda = v);
            Vincular(carregar, chkPreVendaHabilita, () => p.PreVendaHabilita, v => p.PreVendaHabilita = v);
            Vincular(carregar, chkPreVendaUsarFaturamento, () => p.PreVendaUsarFaturamento, v => p.PreVendaUsarFaturamento = v);
            Vincular(carregar, chkPreVendaPermiteAlterarFaturamento, () => p.PreVendaPermiteAlterarFaturamento, v => p.PreVendaPermiteAlterarFaturamento = v);
            Vincular(carregar, chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento, () => p.PreVendaRequerSenhaSupervisorAoAlterarFaturamento, v => p.PreVendaRequerSenhaSupervisorAoAlterarFaturamento = v);
            Vincular(carregar, chkPreVendaPermiteMesclar, () => p.PreVendaPermiteMesclar, v => p.PreVendaPermiteMesclar = v);
            Vincular(carregar, chkPreVendaRequerSenhaSupervisorAoMesclar, () => p.PreVendaRequerSenhaSupervisorAoMesclar, v => p.PreVendaRequerSenhaSupervisorAoMesclar = v);
            Vincular(carregar, chkPreVendaPermiteAlterarVendedor, () => p.PreVendaPermiteAlterarVendedor, v => p.PreVendaPermiteAlterarVendedor = v);
            Vincular(carregar, chkPreVendaRequerSenhaSupervisorAoAlterarVendedor, () => p.PreVendaRequerSenhaSupervisorAoAlterarVendedor, v => p.PreVendaRequerSenhaSupervisorAoAlterarVendedor = v);
            Vincular(carregar, chkPreVendaPermiteRetornarBalcao, () => p.PreVendaPermiteRetornarBalcao, v => p.PreVendaPermiteRetornarBalcao = v);
            Vincular(carregar, chkPreVendaRequerSenhaSupervisorAoRetornarBalcao, () => p.PreVendaRequerSenhaSupervisorAoRetornarBalcao, v => p.PreVendaRequerSenhaSupervisorAoRetornarBalcao = v);
            Vincular(carregar, txtRestauranteProdutoRefeicao, () => TryToString(p.RestauranteProdutoRefeicao), v => p.RestauranteProdutoRefeicao = TryToDouble(v));
            Vincular(carregar, chkVendaHabilitarConsultaF9, () => p.VendaHabilitarConsultaF9, v => p.VendaHabilitarConsultaF9 = v);
            Vincular(carregar, chkBiometriaHabilitar, () => p.BiometriaHabilita, v => p.BiometriaHabilita = v);
            // Only the font name is bound here. GravarPreferenciaFontName runs separately, after
            // the settings are saved.
            Vincular(carregar, cmbSistemaFonte, () => p.SistemaFonte, v => p.SistemaFonte = v);
            Vincular(carregar, txtVendaQtdeSegundosFecharPainelImpressoes, () => TryToString(p.VendaQtdeSegundosFecharTelaPainelImpressoes), v => p.VendaQtdeSegundosFecharTelaPainelImpressoes = TryToInt(v));
            Vincular(carregar, chkVendaRequerSenhaAoCancelar, () => p.VendaRequerSenhaSupervisorAoCancelar, v => p.VendaRequerSenhaSupervisorAoCancelar = v);
            Vincular(carregar, chkVendaRequerSenhaAoCancelarItem, () => p.VendaRequerSenhaSupervisorAoCancelarItem, v => p.VendaRequerSenhaSupervisorAoCancelarItem = v);
            Vincular(carregar, chkVendaRequerSenhaSupervisorAoConsultarF9, () => p.VendaRequerSenhaSupervisorAoConsultarF9, v => p.VendaRequerSenhaSupervisorAoConsultarF9 = v);
            Vincular(carregar, chkNfceCadastrarAtualizarClienteIdentificacao, () => p.NfceCadastrarAtualizarClienteIdentificacao, v => p.NfceCadastrarAtualizarClienteIdentificacao = v);
            Vincular(carregar, chkFinanceiroPermitirVisualizacaoMovRegistradora, () => p.FinanceiroPermitirVisualizacaoMovRegistradora, v => p.FinanceiroPermitirVisualizacaoMovRegistradora = v);
            Vincular(carregar, txtRestauranteQuantidadeComandasGrid, () => TryToString(p.RestauranteQuantidadeComandasGrid), v => p.RestauranteQuantidadeComandasGrid = TryToInt(v));
            Vincular(carregar, txtRestauranteQuantidadeProdutosGrid, () => TryToString(p.RestauranteQuantidadeProdutosGrid), v => p.RestauranteQuantidadeProdutosGrid = TryToInt(v));
            Vincular(carregar, chkPreVendaPermiteEmitir, () => p.PreVendaPermiteEmitir, v => p.PreVendaPermiteEmitir = v);
            Vincular(carregar, chkPreVendaPermiteAlterarItem, () => p.PreVendaPermiteAlterarItem, v => p.PreVendaPermiteAlterarItem = v);
            Vincular(carregar, chkPreVendaRequerSenhaSupervisorAoAlterarItem, () => p.PreVendaRequerSenhaSupervisorAoAlterarItem, v => p.PreVendaRequerSenhaSupervisorAoAlterarItem = v);
            Vincular(carregar, chkVendaPermiteTrocoPagamentoCartaoPos, () => p.VendaPermiteTrocoPagamentoCartaoPos, v => p.VendaPermiteTrocoPagamentoCartaoPos = v);
            Vincular(carregar, chkCliSiTefColetarCpfPinpad, () => p.TefCliSiTefColetarCpfPinPad, v => p.TefCliSiTefColetarCpfPinPad = v);
            Vincular(carregar, chkVendaIdentificarCanalVenda, () => p.VendaIdentificarCanalVenda, v => p.VendaIdentificarCanalVenda = v);
            Vincular(carregar, chkVendaIdentificarCanalVendaNaAberturaVenda, () => p.VendaIdentificarCanalVendaNaAberturaVenda, v => p.VendaIdentificarCanalVendaNaAberturaVenda = v);
            Vincular(carregar, chkPreVendaMostrarFormaPagamentoNoGrid, () => p.PreVendaMostrarFormaPagamentoNoGrid, v => p.PreVendaMostrarFormaPagamentoNoGrid = v);
            Vincular(carregar, chkBalancaObterPesoAutomaticamente, () => p.BalancaObterPesoAutomaticamente, v => p.BalancaObterPesoAutomaticamente = v);
            Vincular(carregar, txtRestauranteTaxaEntregaValor, () => p.RestauranteTaxaEntregaValor.ToString(culture), v => p.RestauranteTaxaEntregaValor = TryToDecimal(v));
            Vincular(carregar, chkPreVendaIdentificarComprador, () => p.PreVendaIdentificarComprador, v => p.PreVendaIdentificarComprador = v);
            Vincular(carregar, chkNfceValidarXml, () => p.NfceValidarXml, v => p.NfceValidarXml = v);
            Vincular(carregar, chkFinanceiroRecebimentoPermitirVisualizacaoRecibo, () => p.FinanceiroRecebimentoPermitirVisualizacaoRecibo, v => p.FinanceiroRecebimentoPermitirVisualizacaoRecibo = v);
            Vincular(carregar, chkRestauranteNaoMostrarValorTotalNoGridComandas, () => p.RestauranteNaoMostrarValorTotalNoGridComandas, v => p.RestauranteNaoMostrarValorTotalNoGridComandas = v);
            Vincular(carregar, chkNfceChecarPendencias, () => p.NfceChecarPendencias, v => p.NfceChecarPendencias = v);
            Vincular(carregar, txtNfceQtdeDiasBloqueioAntesEncerrarMes, () => TryToString(p.NfceQtdeDiasBloqueioAntesEncerrarMes), v => p.NfceQtdeDiasBloqueioAntesEncerrarMes = TryToInt(v) ?? 0);
            Vincular(carregar, chkZeDeliveryHabilitar, () => p.ZeDeliveryHabilita, v => p.ZeDeliveryHabilita = v);
            Vincular(carregar, txtZeDeliveryTempoAtualizarPedidos, () => TryToString(p.ZeDeliveryTempoAtualizarPedidos), v => p.ZeDeliveryTempoAtualizarPedidos = TryToInt(v));
            Vincular(carregar, txtRestauranteProdutoSobremesa, () => TryToString(p.RestauranteProdutoSobremesa), v => p.RestauranteProdutoSobremesa = TryToDouble(v));
            Vincular(carregar, chkRestauranteAutoFinaliarAtendimentoExpress, () => p.RestauranteAutoFinaliarAtendimentoExpress, v => p.RestauranteAutoFinaliarAtendimentoExpress = v);
            Vincular(carregar, chkNfceMostrarMotivoRejeicaoSefaz, () => p.NfceMostrarMotivoRejeicaoSefaz, v => p.NfceMostrarMotivoRejeicaoSefaz = v);
            Vincular(carregar, chkCliSiTefVerificarPinpad, () => p.TefCliSiTefVerificarPinPad, v => p.TefCliSiTefVerificarPinPad = v);
            Vincular(carregar, chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais, () => p.FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais, v => p.FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais = v);
            Vincular(carregar, cmbZeDeliveryImpressora, () => p.ZeDeliveryImpressora, v => p.ZeDeliveryImpressora = v);
            Vincular(carregar, cmbNfceImpressoraFormularioContinuo, () => p.NfceImpressoraFormularioContinuo, v => p.NfceImpressoraFormularioContinuo = v);
            Vincular(carregar, txtZeDeliveryQtdeViasPedido, () => TryToString(p.ZeDeliveryQtdeViasPedido), v => p.ZeDeliveryQtdeViasPedido = TryToInt(v));
            Vincular(carregar, chkNfceGerarOperacaoEntregaDomicilio, () => p.NfceGerarOperacaoEntregaDomicilio, v => p.NfceGerarOperacaoEntregaDomicilio = v);
            Vincular(carregar, chkVendaRequerNrAutorizacaoPagamentoCartaoPos, () => p.VendaRequerNrAutorizacaoPagamentoCartaoPos, v => p.VendaRequerNrAutorizacaoPagamentoCartaoPos = v);
            Vincular(carregar, chkVendaValidarCnpjRedeCartao, () => p.VendaValidarCnpjRedeCartao, v => p.VendaValidarCnpjRedeCartao = v);
            Vincular(carregar, chkVipCommerceHabilitar, () => p.VipCommerceHabilita, v => p.VipCommerceHabilita = v);
            Vincular(carregar, txtVipCommerceTempoAtualizarPedidos, () => TryToString(p.VipCommerceTempoAtualizarPedidos), v => p.VipCommerceTempoAtualizarPedidos = TryToInt(v));

            // DefaultDataSource combos, radio buttons, the numeric tolerance, the checked lists
            // and the composed web-service address do not fit either Vincular overload, so each
            // direction handles them here.
            if (carregar)
            {
                // The coupon position is stored as an int and cast to its enum for selection;
                // saving casts it back.
                SetSelectedItem(cmbSistemaPosicaoCupomNaTela, (SistemaPosicaoCupomNaTelaEnum)p.SistemaPosicaoCupomNaTela);
                SetSelectedItem(cmbVendaCampoPrioridadePesquisaProduto, p.VendaCampoPrioridadePesquisaProduto);
                SetSelectedItem(cmbGavetaTipoImpressora, p.GavetaDinheiroTipoImpressora);
                SetSelectedItem(cmbGavetaTipoComunicacao, p.GavetaDinheiroTipoComunicacao);
                // Any environment other than Producao checks Homologacao, so exactly one radio is
                // on after loading.
                radioEpharmaProducao.Checked = p.EpharmaAmbiente == SistemaEpharmaAmbiente.Producao;
                radioEpharmaHomologacao.Checked = p.EpharmaAmbiente != SistemaEpharmaAmbiente.Producao;
                // The value is clamped to the control's range because NumericUpDown rejects values
                // outside it. With a range of 1 to 60, a stored 90 shows as 60 and a stored 0 as
                // 1. ChkListSincroniaHorarios_ItemCheck reads this tolerance, so it is set before
                // the stored times are checked.
                txtToleranciaMinimaEntreHorarios.Value = Math.Max(txtToleranciaMinimaEntreHorarios.Minimum, Math.Min(txtToleranciaMinimaEntreHorarios.Maximum, p.SistemaRecebimentoDadosTempoTolerancia));
                MarcarItens(chkListSincroniaHorarios, p.SistemaRecebimentoDadosHoras);
                MarcarItens(chkListSincroniaCategoriasTabelas, p.SistemaRecebimentoDadosCategoriasTabelas);
                MarcarItens(chkListRegistradoras, p.FinanceiroRegistradorasAutorizadas);
                // A null gestor id clears the three gestor controls instead of showing a
                // description and IP left over from before.
                AtualizarControlesConfigGestor(p.SistemaConfigGestorId, p.SistemaConfigGestorDescricao, p.SistemaConfigGestorIp);
                // Splits the address into host, port and directory fields. An address that is not
                // an absolute URI leaves those fields as they are.
                CarregarWebService(p.SistemaWebServiceUrl);
            }
            else
            {
                // No selection reads as enum value 0 through GetSelectedItem.
                p.SistemaPosicaoCupomNaTela = (int)GetSelectedItem<SistemaPosicaoCupomNaTelaEnum>(cmbSistemaPosicaoCupomNaTela);
                p.VendaCampoPrioridadePesquisaProduto = GetSelectedItem<CampoPrioridadePesquisaProdutoEnum>(cmbVendaCampoPrioridadePesquisaProduto);
                p.GavetaDinheiroTipoImpressora = GetSelectedItem<GavetaDinheiroTipoImpressoraEnum>(cmbGavetaTipoImpressora);
                p.GavetaDinheiroTipoComunicacao = GetSelectedItem<GavetaDinheiroTipoComunicacaoEnum>(cmbGavetaTipoComunicacao);
                // Homologacao is saved unless the production radio is checked.
                p.EpharmaAmbiente = radioEpharmaProducao.Checked ? SistemaEpharmaAmbiente.Producao : SistemaEpharmaAmbiente.Homologacao;
                // The cast to int drops any fraction the control allows.
                p.SistemaRecebimentoDadosTempoTolerancia = (int)txtToleranciaMinimaEntreHorarios.Value;
                // Checked times, categories and registers are saved as ';'-joined text in list
                // order, the form that MarcarItens reads back.
                p.SistemaRecebimentoDadosHoras = ItensMarcados(chkListSincroniaHorarios);
                p.SistemaRecebimentoDadosCategoriasTabelas = ItensMarcados(chkListSincroniaCategoriasTabelas);
                p.FinanceiroRegistradorasAutorizadas = ItensMarcados(chkListRegistradoras);
                // The gestor id comes from a text box, while the description and IP come from
                // labels. The user cannot type in the labels, so they hold what code last put
                // there.
                p.SistemaConfigGestorId = TryToInt(txtConfigGestorId.Text);
                p.SistemaConfigGestorDescricao = lblConfigGestorDescricao.Text;
                p.SistemaConfigGestorIp = lblConfigGestorIp.Text;
                // Rebuilt from the three fields, keeping the scheme of the stored address.
                p.SistemaWebServiceUrl = GetWebServiceUrl(p.SistemaWebServiceUrl);
            }
        }

        private static void Vincular(bool carregar, CheckBox chk, Func<bool> get, Action<bool> set)
        {
            if (carregar)
                chk.Checked = get();
            else
                set(chk.Checked);
        }

        /// <summary>
        /// A list keeps a value that is not among its items by adding it.
        /// </summary>
        private static void Vincular(bool carregar, Control control, Func<string> get, Action<string> set)
        {
            // Saving trims the text, so " COM3 " is stored as "COM3" and a blank box as an empty
            // string. The setter then parses that text when the setting is numeric.
            if (!carregar)
            {
                set(control.Text.Trim());
                return;
            }

            // A null setting shows as an empty box.
            var valor = get() ?? string.Empty;
            // An empty value is never added, so a combo with no stored setting gains no blank
            // item.
            if (control is ComboBox cmb && valor.Length > 0 && !cmb.Items.Contains(valor))
                cmb.Items.Add(valor);
            control.Text = valor;
        }

        private decimal TryToDecimal(string value)
        {
            // Null or empty text gives 0. Any other text must be a number in the culture's format,
            // or decimal.Parse throws FormatException, which ends the whole save.
            return value?.Length > 0 ? decimal.Parse(value, culture) : 0m;
        }

        /// <summary>
        /// Checks the items named in the list (separated by ';'), adding those not yet shown.
        /// </summary>
        private static void MarcarItens(CheckedListBox lista, string valores)
        {
            // All items are unchecked first, so loading replaces the previous marks instead of
            // adding to them.
            for (var i = 0; i < lista.Items.Count; i++)
                lista.SetItemChecked(i, false);

            // Empty pieces are dropped, so a null or empty string checks nothing, and
            // "08:00;;12:30" checks two items.
            foreach (var valor in (valores ?? string.Empty).Split(';').Where(v => v.Length > 0))
            {
                // A value not in the list is appended and checked. Examples are "07:15" among the
                // half-hour times, or a register not yet received.
                var indice = lista.Items.IndexOf(valor);
                if (indice < 0)
                    indice = lista.Items.Add(valor);
                lista.SetItemChecked(indice, true);
            }
        }

        private static string ItensMarcados(CheckedListBox lista)
        {
            // Returns the checked items as text in list order, for example "08:00;12:30". With
            // nothing checked, the result is an empty string.
            return string.Join(";", lista.CheckedItems.Cast<object>().Select(Convert.ToString));
        }

        private void CarregarWebService(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return;

            txtWsIp.Text = uri.Host;
            txtWsPorta.Text = Convert.ToString(uri.Port);
            txtWsDiretorioVirtual.Text = uri.Segments.Length > 1 ? uri.Segments[1].Replace("/", "") : string.Empty;
        }

        /// <summary>
        /// The service address from the fields, keeping the scheme of the one before.
        /// </summary>
        private string GetWebServiceUrl(string urlAnterior)
        {
            // http is used when the stored address is null or not absolute; an https address stays
            // https.
            var scheme = Uri.TryCreate(urlAnterior, UriKind.Absolute, out var uri) ? uri.Scheme : Uri.UriSchemeHttp;
            return $"{scheme}://{txtWsIp.Text.Trim()}:{txtWsPorta.Text.Trim()}/{txtWsDiretorioVirtual.Text.Trim()}/Services/PDVService.asmx";
        }

        private void AtualizarControlesConfigGestor(int? configGestorId)
        {
            // Sets only the id, leaving the description and IP labels as they are.
            txtConfigGestorId.Text = TryToString(configGestorId);
        }

        private void AtualizarControlesConfigGestor(int? configGestorId, string descricao, string ip)
        {
            // A null id means no gestor configuration, so the inputs are cleared and the given
            // description and IP are ignored.
            if (configGestorId == null)
            {
                CleanConfigGestorInputs();
                return;
            }

            txtConfigGestorId.Text = TryToString(configGestorId);
            lblConfigGestorDescricao.Text = descricao;
            lblConfigGestorIp.Text = ip;
        }

        #endregion

        #region Opções dependentes

        // An option's dependents are usable only while it is enabled and checked.
        private static void HabilitarDependentes(object sender, params Control[] dependentes)
        {
            // The cast throws InvalidCastException for any sender that is not a CheckBox, so these
            // handlers serve only checkbox events.
            var chk = (CheckBox)sender;
            foreach (var dependente in dependentes)
                dependente.Enabled = chk.Enabled && chk.Checked;
        }

        /// <summary>
        /// Both events go to the same routine, because a parent is switched off either by
        /// unchecking it or by its own parent disabling it.
        /// </summary>
        private void ChkPreVendaHabilita_CheckedChanged(object sender, EventArgs e) => HabilitarPreVenda(sender);
        private void ChkPreVendaHabilita_EnabledChanged(object sender, EventArgs e) => HabilitarPreVenda(sender);
        private void HabilitarPreVenda(object sender) => HabilitarDependentes(sender, chkPreVendaUsarFaturamento, chkPreVendaPermiteAlterarFaturamento,
            chkPreVendaPermiteAlterarItem, chkPreVendaPermiteAlterarVendedor, chkPreVendaPermiteMesclar, chkPreVendaPermiteRetornarBalcao,
            chkPreVendaPermiteEmitir, chkPreVendaMostrarFormaPagamentoNoGrid, chkPreVendaIdentificarComprador);

        /// <summary>
        /// Each pre-sale permission governs its supervisor-password option. Through the
        /// EnabledChanged handlers, that option also follows chkPreVendaHabilita.
        /// </summary>
        private void ChkPreVendaPermiteAlterarFaturamento_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento);
        private void ChkPreVendaPermiteAlterarFaturamento_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento);
        private void ChkPreVendaPermiteAlterarItem_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoAlterarItem);
        private void ChkPreVendaPermiteAlterarItem_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoAlterarItem);
        private void ChkPreVendaPermiteAlterarVendedor_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoAlterarVendedor);
        private void ChkPreVendaPermiteAlterarVendedor_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoAlterarVendedor);
        private void ChkPreVendaPermiteMesclar_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoMesclar);
        private void ChkPreVendaPermiteMesclar_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoMesclar);
        private void ChkPreVendaPermiteRetornarBalcao_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoRetornarBalcao);
        private void ChkPreVendaPermiteRetornarBalcao_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkPreVendaRequerSenhaSupervisorAoRetornarBalcao);

        /// <summary>
        /// This is a three-level chain: Habilita governs Automatizado, which governs
        /// chkAbastecimentoLeituraLocal. Disabling Habilita therefore disables both through the
        /// EnabledChanged handlers.
        /// </summary>
        private void ChkAbastecimentoHabilitaAbastecimento_CheckedChanged(object sender, EventArgs e) => HabilitarAbastecimento(sender);
        private void ChkAbastecimentoHabilitaAbastecimento_EnabledChanged(object sender, EventArgs e) => HabilitarAbastecimento(sender);
        private void HabilitarAbastecimento(object sender) => HabilitarDependentes(sender, chkAbastecimentoAutomatizado, chkAbastecimentoRequerSenhaVendedorNaConclusao,
            chkAbastecimentoRequerSenhaVendedorAoLancarItem, chkAbastecimentoCalculaPrecoTotal, chkAbastecimentoPermiteAterarEncerrante);
        private void ChkAbastecimentoAutomatizado_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkAbastecimentoLeituraLocal);
        private void ChkAbastecimentoAutomatizado_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkAbastecimentoLeituraLocal);
        private void ChkAbastecimentoPermiteAterarEncerrante_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante);
        private void ChkAbastecimentoPermiteAterarEncerrante_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante);

        private void ChkRestauranteHabilitaRestaurante_CheckedChanged(object sender, EventArgs e) => HabilitarRestaurante(sender);
        private void ChkRestauranteHabilitaRestaurante_EnabledChanged(object sender, EventArgs e) => HabilitarRestaurante(sender);
        /// <summary>
        /// pnlRestauranteGrupo is a panel, not a checkbox; disabling it disables every control it
        /// contains.
        /// </summary>
        private void HabilitarRestaurante(object sender) => HabilitarDependentes(sender, chkRestauranteMostrarConsultaTouchScreenF9, chkRestauranteRequerSenhaVendedorPedido,
            chkRestauranteImpressaoComandaPeloGestor, chkRestauranteLocalizarComandaEntrarTelaVenda, chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid,
            chkRestauranteNaoMostrarValorTotalNoGridComandas, chkRestauranteNaoInformarQuantidadePedido, chkRestauranteEnviarPedidoAutomaticamenteAtendimento,
            chkRestauranteAutoFinaliarAtendimentoExpress, pnlRestauranteGrupo);
        private void ChkRestauranteImpressaoComandaPeloGestor_CheckedChanged(object sender, EventArgs e) => HabilitarImpressaoComanda(sender);
        private void ChkRestauranteImpressaoComandaPeloGestor_EnabledChanged(object sender, EventArgs e) => HabilitarImpressaoComanda(sender);
        /// <summary>
        /// The comanda printing options depend on printing by the gestor, which in turn sits under
        /// chkRestauranteHabilita.
        /// </summary>
        private void HabilitarImpressaoComanda(object sender) => HabilitarDependentes(sender, chkRestauranteSolicitarImpressaoComanda,
            chkRestauranteImprimirComandaAtendimento, chkRestauranteImprimirComandaVendaFastFood, chkRestauranteImprimirSenhaComanda);

        /// <summary>
        /// Checked changes run the EnabledChanged handler, so both events apply the same rule.
        /// </summary>
        private void ChkFinanceiroRecebimentoHabilita_CheckedChanged(object sender, EventArgs e) => ChkFinanceiroRecebimentoHabilita_EnabledChanged(sender, e);

        private void ChkVendaIdentificarConsumidor_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaCpfNaNota);
        private void ChkVendaIdentificarConsumidor_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaCpfNaNota);
        private void ChkVendaIdentificarVendedor_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaIdentificarVendedorNaAberturaVenda);
        private void ChkVendaIdentificarVendedor_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaIdentificarVendedorNaAberturaVenda);
        /// <summary>
        /// Printing the duplicate governs the titles and items options, and the titles option
        /// governs the totals line. Unchecking the first therefore disables all three.
        /// </summary>
        private void ChkVendaImprimiDplVenda_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaImprimirTitulosAbertoDplVenda, chkVendaImprimirItensDplVenda);
        private void ChkVendaImprimirDplVenda_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaImprimirTitulosAbertoDplVenda, chkVendaImprimirItensDplVenda);
        private void ChkVendaImprimiTitulosAbertoDplVenda_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaImprimirTitulosAbertoTotalDplVenda);
        private void ChkVendaImprimiTitulosAbertoDplVenda_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaImprimirTitulosAbertoTotalDplVenda);
        /// <summary>
        /// The close-delay field is a text box; HabilitarDependentes accepts any Control as a
        /// dependent.
        /// </summary>
        private void ChkVendaMostrarPainelImpressoes_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro, txtVendaQtdeSegundosFecharPainelImpressoes);
        private void ChkVendaMostrarPainelImpressoes_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro, txtVendaQtdeSegundosFecharPainelImpressoes);

        /// <summary>
        /// Changing the pending-quantity option changes the database, updated on confirmation.
        /// </summary>
        private void ChkVendaProdutoQuantidadePendente_CheckedChanged(object sender, EventArgs e)
        {
            // Compared with the baseline taken in FrmGlobalConfig_Shown. If the stored value is
            // false, checking sets the flag and unchecking again clears it. Only a net change
            // updates the database on confirmation.
            isAtualizarBancoDados = ((CheckBox)sender).Checked != isProdutoComQuantidadePendenteOld;
        }

        /// <summary>
        /// Only the checked state drives the NF-e dependents here.
        /// </summary>
        private void ChkNfeHabilita_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, cmbNfeImpressora, chkNfePermiteEmitirForaUf);
        /// <summary>
        /// The concatenated one-line detail is usable only while one-line detail is on.
        /// </summary>
        private void ChkNfceImprimirDetalheUmaLinhaDanfe_CheckedChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe);
        private void ChkNfceImprimirDetalheUmaLinhaDanfe_EnabledChanged(object sender, EventArgs e) => HabilitarDependentes(sender, chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe);

        /// <summary>
        /// The CliSiTef settings are usable only with that TEF.
        /// </summary>
        private void CmbTefTipo_SelectedValueChanged(object sender, EventArgs e)
        {
            // Compares the shown text with the enum's name, which is also how the TefTipo setting
            // is stored. A loaded "CliSiTef" enables these fields; any other type, including
            // TEFNenhum, disables them.
            var isCliSiTef = cmbTefTipo.Text == TEFTipo.CliSiTef.ToString();
            foreach (var control in new Control[] { txtCliSiTefIpServidor, txtCliSiTefCodigoLoja, txtCliSiTefNumeroTerminal, cmbCliSiTefPinPadPorta,
                chkCliSiTefQrCodeNaTela, chkCliSiTefColetarCpfPinpad, chkCliSiTefVerificarPinpad })
                control.Enabled = isCliSiTef;
        }

        /// <summary>
        /// A sync time closer to another checked one than the minimum tolerance is refused.
        /// </summary>
        private void ChkListSincroniaHorarios_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Unchecking is always allowed; only a new check is tested.
            if (e.NewValue != CheckState.Checked)
                return;

            // Item text such as "08:30" parses to 8 hours 30 minutes.
            var novo = TimeSpan.Parse(Convert.ToString(chkListSincroniaHorarios.Items[e.Index]));
            var tolerancia = TimeSpan.FromMinutes((double)txtToleranciaMinimaEntreHorarios.Value);
            // ItemCheck fires before the change takes effect, so CheckedItems does not yet include
            // the new time.
            foreach (var item in chkListSincroniaHorarios.CheckedItems.Cast<object>())
            {
                var horario = TimeSpan.Parse(Convert.ToString(item));
                // Duration makes the distance absolute. With a 60-minute tolerance and 08:00
                // checked, checking 08:30 (30 minutes away) is refused, while 09:00 (exactly 60)
                // is allowed. Times are not compared across midnight, so 23:30 and 00:00 count as
                // 23.5 hours apart.
                if (horario != novo && (horario - novo).Duration() < tolerancia)
                {
                    // Setting NewValue keeps the item unchecked, and the first conflict found ends
                    // the check.
                    e.NewValue = CheckState.Unchecked;
                    ShowWarning(MethodBase.GetCurrentMethod(), $"Horário {novo:hh\\:mm} a menos de {txtToleranciaMinimaEntreHorarios.Value} minuto(s) de {horario:hh\\:mm}.");
                    return;
                }
            }
        }

        #endregion

        #region Botões

        private void BtnTestarServico_Click(object sender, EventArgs e)
        {
            // Tests the address as typed, before it is saved.
            var (isSuccessful, message) = WebServiceUtils.TestarServico(this, txtWsIp.Text, txtWsPorta.Text, txtWsDiretorioVirtual.Text);
            if (isSuccessful)
                ShowInformation(message);
            else
                ShowWarning(MethodBase.GetCurrentMethod(), message);
        }

        /// <summary>
        /// Receives the registers from the back office and lists them to be authorised.
        /// </summary>
        private void BtnObterRegistradoras_Click(object sender, EventArgs e)
        {
            try
            {
                // The checked registers are remembered before the list is rebuilt, because Clear
                // drops the marks.
                var marcadas = ItensMarcados(chkListRegistradoras);
                // Receives with the typed company and address. A sync error is rethrown through
                // NovoReceive and lands in the catch below, leaving the list as it was.
                RunTask("Recebendo registradoras", () => NovoReceive().ReceberRegistradoras());

                var registradora = new FinanceiroRegistradoraVO();
                IList<FinanceiroRegistradoraVO> registradoras;
                // The registers are then read from the local database, with an empty
                // FinanceiroRegistradoraVO passed as the query object.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
                    registradoras = em.GetAllArray<FinanceiroRegistradoraVO>(registradora);

                chkListRegistradoras.Items.Clear();
                // Each register is listed by its Id text, the same form ItensMarcados saves.
                foreach (var item in registradoras)
                    chkListRegistradoras.Items.Add(Convert.ToString(item.Id));
                // Restores the earlier marks; a register that is no longer received is appended
                // again and stays checked.
                MarcarItens(chkListRegistradoras, marcadas);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnReceberDadosBasicos_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the same receiver as the register button, built from the unsaved fields.
                RunTask("Recebendo dados básicos", () => NovoReceive().ReceberEntidadesConfiguracoes());
                ShowInformation("Dados básicos recebidos com sucesso.");
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnAtualizarBanco_Click(object sender, EventArgs e)
        {
            try
            {
                RunTask("Atualizando banco de dados", () => DatabaseHelper.UpdateDatabase(ShowMessage));
                // Cleared after a successful update so that confirming does not run it again. If
                // the update throws, the flag stays set and confirming runs the update again.
                isAtualizarBancoDados = false;
                ShowInformation("Banco de dados atualizado com sucesso.");
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnTestarLeitor_Click(object sender, EventArgs e)
        {
            try
            {
                // One reader is reused across clicks and left active after the test. An active
                // reader is stopped before its port and speed change, then started again with the
                // new values.
                acbrLcb = acbrLcb ?? new ACBrLCB();
                if (acbrLcb.Ativo)
                    acbrLcb.Desativar();
                acbrLcb.Device.Porta = cmbLeitorSerialPorta.Text;
                // An empty or unparsed speed is passed as 0.
                acbrLcb.Device.Baud = TryToInt(cmbLeitorSerialVelocidadePorta.Text) ?? 0;
                acbrLcb.Ativar();
                ShowInformation($"Leitor ativado na porta {acbrLcb.Device.Porta}.");
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnTestarBalanca_Click(object sender, EventArgs e)
        {
            try
            {
                // A new scale is created for each click and disposed when the test ends, whether
                // or not reading succeeds.
                using (var balanca = new ACBrBAL())
                {
                    // The model is looked up from the combo's text by enum name.
                    balanca.Modelo = EnumUtils.GetEnumByName<ModeloBal>(cmbBalancaModelo.Text);
                    balanca.Porta = cmbBalancaPorta.Text;
                    balanca.Ativar();
                    var peso = RunTask("Lendo peso", () => balanca.LePeso(3000));
                    // Shows three decimals, so 1.2345 appears as 1.235, with the decimal separator
                    // of the current culture.
                    ShowInformation($"Peso: {peso:0.000}");
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnNfceObterCertificadoSerialNumer_Click(object sender, EventArgs e)
        {
            try
            {
                var certificado = CertificadoUtils.GetCertificadoDigital(txtNfceCertificado.Text, txtNfceCertificadoPin.Text, false, true);
                // Keeps the typed text when no certificate comes back. Otherwise the field is
                // replaced by the certificate's serial number, so a file path becomes a serial.
                txtNfceCertificado.Text = certificado?.SerialNumber ?? txtNfceCertificado.Text;
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnNfceObterCertificadoArquivo_Click(object sender, EventArgs e)
        {
            // Only .pfx and .p12 files are offered; cancelling leaves the field unchanged.
            using (var dialog = new OpenFileDialog { Filter = "Certificado (*.pfx;*.p12)|*.pfx;*.p12" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    txtNfceCertificado.Text = dialog.FileName;
            }
        }

        private void BtnNfceValidarCertificado_Click(object sender, EventArgs e)
        {
            try
            {
                var certificado = CertificadoUtils.GetCertificadoDigital(txtNfceCertificado.Text, txtNfceCertificadoPin.Text, true, true);
                // NotAfter is shown as day/month/year, with the subject on the next line.
                ShowInformation($"Certificado válido até {certificado.NotAfter:dd/MM/yyyy}.{Environment.NewLine}{certificado.Subject}");
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// The last NFC-e number of the series, from the back office.
        /// </summary>
        private void BtnNfceObterUltimoNumero_Click(object sender, EventArgs e)
        {
            try
            {
                // Without a series, nothing is requested.
                if (ControlUtils.FieldIsNull(txtNfceSerie, "Série"))
                    return;

                // Convert.ToInt32 throws on an empty company or one with decimals, such as "1.5",
                // and the error goes to AnalisarExcecao.
                var empresaId = Convert.ToInt32(txtSistemaEmpresa.Text);
                // Uses the typed address and series, not the saved ones. The result only fills the
                // field, and it is stored when the dialog is confirmed.
                var ultimoNumero = RunTask("Obtendo último número da NFC-e", () => NFeHelper.ReceiveAndGetNfceUltimoNumero(empresaId, txtWsIp.Text, txtWsPorta.Text, txtWsDiretorioVirtual.Text, txtNfceSerie.Text));
                txtNfceUltimoNumero.Text = Convert.ToString(ultimoNumero);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// A receiver for the back office typed in the fields, not yet saved.
        /// </summary>
        private ReceiveData NovoReceive()
        {
            // The company and address come from the form fields, so receives work before the
            // settings are saved. The company text must be an integer, or Convert.ToInt32 throws.
            var receive = new ReceiveData(Convert.ToInt32(txtSistemaEmpresa.Text), txtWsIp.Text, txtWsPorta.Text, txtWsDiretorioVirtual.Text);
            // Errors reported through SyncDataError are thrown from the handler, so they leave the
            // receive call and reach the caller's catch instead of only being reported.
            receive.SyncDataError += (s, e) => throw e.Error;
            return receive;
        }

        #endregion
    }
}
