/*
 * Offers NFCe or NFe as the fiscal document model, with one button for each, and returns the
 * choice through the static SelecionarModeloDocumento. When shown, the form builds its buttons and
 * focuses the one for the current model. It then starts a countdown shown in its title. When the
 * countdown ends, the form closes if a result is already set or no item is selected; otherwise it
 * clicks the selected button. The countdown and the final step check IsDisposed, so closing the
 * form early stops both.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using PelnoDex.PDV.Gui.Forms;
using System.ComponentModel;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Helpers;
using Veltatec.NFe.Model.InfNFe.Identificacao;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmVendaMenuModeloDocumentoFiscal : FrmSelecionaOpcaoPorBotoes<ModeloDocumento?>
    {

        #region Static

        /// <summary>
        /// Método que solicita a seleção do documento fiscal com base no modelo
        /// </summary>
        /// <param name="owner">Form pai</param>
        /// <param name="modeloAtual">Modelo atual a qual verifica se ira alterar</param>
        /// <param name="modeloResult">Modelo selecionado pelo cliente</param>
        public static bool SelecionarModeloDocumento(IWin32Window owner, ModeloDocumento modeloAtual, out ModeloDocumento modeloResult)
        {
            // The current model is returned unchanged when the user makes no choice.
            modeloResult = modeloAtual;
            bool isSelecionado = false;
            using (FrmVendaMenuModeloDocumentoFiscal frm = new FrmVendaMenuModeloDocumentoFiscal(modeloAtual))
            {
                frm.ShowDialog(owner);

                // Both checks are needed: an OK close with a null Result still counts as no
                // selection.
                isSelecionado = frm.DialogResult == DialogResult.OK && frm.Result.HasValue;

                if (isSelecionado)
                {
                    modeloResult = frm.Result.Value;
                }
            }

            return isSelecionado;
        }

        private static void AguardarFecharTela(FrmVendaMenuModeloDocumentoFiscal form)
        {
            try
            {
                var qtdeSegundosFecharTela = AppConfig.Venda.QtdeSegundosFecharTelaPainelImpressoes;
                // Zero, or more than sixty seconds, falls back to five; other values are used as
                // configured.
                if (qtdeSegundosFecharTela > 60 || qtdeSegundosFecharTela == 0)
                {
                    qtdeSegundosFecharTela = 5;
                }

                async Task FecharTelaAsync()
                {
                    try
                    {
                        // The title is read once, so each tick rebuilds it from the plain text and
                        // the count suffix never piles up.
                        var titulo = form.Title;

                        var contador = qtdeSegundosFecharTela;
                        // Each pass shows the count, waits a second and then decrements. Starting
                        // at 3, the title shows (3), (2) and (1), then the plain title once the
                        // count reaches 0. The loop ends when the count drops to -1, about four
                        // seconds later.
                        do
                        {
                            if (form?.IsDisposed ?? true)
                            {
                                return;
                            }

                            Invoke(titulo);

                            // ConfigureAwait(false) lets the continuation run off the UI thread,
                            // which is why the title change goes through PostCallback and is not
                            // set directly.
                            await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);

                            contador--;
                        } while (contador >= 0);

                        void Invoke(string text)
                        {
                            if (form?.IsDisposed ?? true)
                            {
                                return;
                            }

                            // No suffix when the count is zero, so the last tick puts back the
                            // original title.
                            if (contador > 0)
                            {
                                text = $"{text} ({contador})";
                            }
                            form?.PostCallback(f => f.Title = text);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.GravarLogTask($"Falha ao aguardar e fechar tela (FrmVendaMenuModeloDocumentoFiscal).");
                    }
                }

                void OnTaskFecharTelaCompleted()
                {
                    try
                    {
                        if (form?.IsDisposed ?? true)
                        {
                            return;
                        }

                        // A result already chosen by the user means the form only needs closing.
                        if (form?.Result != null)
                        {
                            Close();
                            return;
                        }

                        var selectedButton = form?.SelectedItem;
                        if (selectedButton == null)
                        {
                            Close();
                            return;
                        }

                        // Otherwise the base form's SelectedItem is clicked, so the countdown ends
                        // by choosing the selected option.
                        selectedButton.PerformClick();
                    }
                    catch (Exception ex)
                    {
                        ex.GravarLogTask("Falha ao aguardar e fechar tela (FrmVendaMenuModeloDocumentoFiscal).");
                        Close();
                    }
                }

                // Swallows errors because the form may be closing or already closed by the time
                // this runs.
                void Close()
                {
                    try
                    {
                        form?.Close();
                    }
                    catch { }
                }

                // Runs the countdown, with OnTaskFecharTelaCompleted passed as the step to take
                // after it.
                Veltatec.Base.Utils.TaskUtils.RunContinueWith(FecharTelaAsync, OnTaskFecharTelaCompleted);
            }
            catch (Exception ex)
            {
                ex.GravarLogTask("Falha ao aguardar e fechar tela (FrmVendaMenuModeloDocumentoFiscal).");
            }
        }

        #endregion

        #region Construtor

        public FrmVendaMenuModeloDocumentoFiscal()
        {
            this.InitializeComponent();

            this.InitComponent();
        }

        /// <summary>
        /// The parameterless constructor leaves modeloAtual at its default value.
        /// </summary>
        public FrmVendaMenuModeloDocumentoFiscal(ModeloDocumento modeloAtual) : this()
        {
            this.modeloAtual = modeloAtual;
        }

        #endregion

        #region Métodos privados

        private readonly ModeloDocumento modeloAtual;

        private void InitComponent()
        {
            this.Title = "Modelo de Documento";
            this.Shown += this.Frm_Shown;
        }

        private void OnMontarTela()
        {
            // Frm_Shown finds these buttons by index, so NFCe must stay first (0) and NFe second
            // (1).
            this.AddButton(ModeloDocumento.NFCe, Keys.NumPad1);
            this.AddButton(ModeloDocumento.NFe, Keys.NumPad2);
        }

        private void Frm_Shown(object sender, EventArgs e)
        {
            try
            {
                // The buttons are built here, on Shown, so they must exist before GetButton is
                // called below.
                this.MontarTela(this.OnMontarTela);

                if (modeloAtual == ModeloDocumento.NFCe)
                {
                    GetButton(0).Focus();
                }
                else
                {
                    GetButton(1).Focus();
                }

                // Starts the countdown only after the focus has been set.
                AguardarFecharTela(this);
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        #endregion

        #region Cleanup

        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
