/*
 * Shows a print panel for a finished sale with one button per printable document, and returns the
 * document type the user picked. SelecionarImpressao opens the form modally. The Shown event runs
 * MontarTela through BackgroundWorkerHelper to decide which types apply, and MontarTelaCompleted
 * then builds the buttons, assigns keys D1, D2 and so on, and chooses the focus. Each button
 * carries its enum in Tag, so a click stores VendaImpressaoResult and closes with OK. When opened
 * through the simple overload, a countdown shown in the title closes the form automatically after
 * a configured number of seconds.
 */
using Veltatec.Win.UI.Gui.UserControls.Bars;
using Veltatec.Api.Pix.Client.Helpers;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Resources;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmPainelImpressoes : FrmDialog
    {
        /// <summary>
        /// Simple enables the automatic close countdown; Completa leaves the panel open until the
        /// user acts.
        /// </summary>
        private enum OrigemTipo
        {
            Simples,
            Completa
        }

        /// <summary>
        /// Carries the background result to the UI thread: the button types in display order, and
        /// whether the NFC-e button should take focus.
        /// </summary>
        private sealed class MontaTelaResult
        {
            public bool IsGerarNfeOuNfceComPagamentoCartaoOuPix { get; set; }

            public IList<VendaImpressaoConclusaoTipoEnum> Tipos { get; set; }
        }

        private readonly VendaVO venda;

        private OrigemTipo Origem { get; set; } = OrigemTipo.Simples;

        #region Construtores

        /// <summary>
        /// Uses the simple origin with a title that includes the sale id; a null sale gives empty
        /// parentheses.
        /// </summary>
        public static bool SelecionarImpressao(IWin32Window owner, VendaVO venda, out VendaImpressaoConclusaoTipoEnum? vendaImpressaoResult)
        {
            return SelecionarImpressao(owner, venda, OrigemTipo.Simples
                , $"Painel de Impressões ({venda?.Id})", out vendaImpressaoResult);
        }

        public static bool SelecionarImpressao(IWin32Window owner, VendaVO venda, string titulo, out VendaImpressaoConclusaoTipoEnum? vendaImpressaoResult)
        {
            return SelecionarImpressao(owner, venda, OrigemTipo.Completa, titulo, out vendaImpressaoResult);
        }

        /// <summary>
        /// Returns true only after an OK close, which only Button_Click sets; a cancel, an error or
        /// the automatic close leaves the result null.
        /// </summary>
        private static bool SelecionarImpressao(IWin32Window owner, VendaVO venda, OrigemTipo origem
            , string titulo, out VendaImpressaoConclusaoTipoEnum? vendaImpressaoResult)
        {
            vendaImpressaoResult = null;

            using (var frm = new FrmPainelImpressoes(venda))
            {
                frm.Title = titulo;
                frm.Origem = origem;

                var dialogResult = frm.ShowDialog(owner);
                if (dialogResult == DialogResult.OK)
                {
                    vendaImpressaoResult = frm.VendaImpressaoResult;
                }
            }

            return vendaImpressaoResult.HasValue;
        }

        public FrmPainelImpressoes()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmPainelImpressoes(VendaVO venda) : this()
        {
            this.venda = venda;
        }

        /// <summary>
        /// Counts down from the configured number of seconds, showing the remaining count in
        /// parentheses after the title. With 3, the title shows (3), (2), (1) and then plain text,
        /// one second apart, and after about four seconds the continuation closes the form. A value
        /// of 0 turns the countdown off. The loop stops early if the form is disposed, and any
        /// exception is logged instead of being thrown.
        /// </summary>
        private static void AguardarFecharTela(FrmPainelImpressoes form)
        {
            try
            {
                var qtdeSegundosFecharTela = AppConfig.Venda.QtdeSegundosFecharTelaPainelImpressoes;
                if (qtdeSegundosFecharTela == 0)
                {
                    return;
                }

                var text = form.Title;
                var contador = qtdeSegundosFecharTela;

                // A null form counts as closed, so the title update and the loop both stop.
                bool formClosed() => form?.IsDisposed ?? true;

                void atualizarTitulo()
                {
                    if (formClosed())
                    {
                        return;
                    }

                    var textCompleto = contador > 0 ? $"{text} ({contador})" : text;
                    form?.PostCallback(f => f.Title = textCompleto);
                }

                void fecharTela()
                {
                    try
                    {
                        form?.Close();
                    }
                    catch { }
                }

                Veltatec.Base.Utils.TaskUtils.RunContinueWith(async () =>
                {
                    try
                    {
                        do
                        {
                            if (formClosed())
                            {
                                break;
                            }

                            atualizarTitulo();
                            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                            // The loop continues while the counter is at least 0, so the last pass
                            // shows the title without a number.
                            contador--;
                        } while (contador >= 0);
                    }
                    catch (Exception ex)
                    {
                        LogErro(ex);
                    }
                }, () => fecharTela());
            }
            catch (Exception ex)
            {
                LogErro(ex);
            }
        }

        /// <summary>
        /// Holds a meaningful value only after a document button is clicked; SelecionarImpressao
        /// reads it only on an OK result.
        /// </summary>
        internal VendaImpressaoConclusaoTipoEnum VendaImpressaoResult { get; private set; }
        #endregion

        #region COMPONENT
        private IContainer components = null;
        private System.Windows.Forms.Panel pnlBotoes;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes the designer layout around pnlBotoes, which fills the auto-sized content panel,
        /// and wires the Shown event that builds the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlBotoes = new System.Windows.Forms.Panel();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(349, 158);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(349, 32);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 102);
            this.bottomBar.Size = new System.Drawing.Size(349, 56);
            // 
            // pnlContent
            // 
            this.pnlContent.AutoSize = true;
            this.pnlContent.Controls.Add(this.pnlBotoes);
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Padding = new System.Windows.Forms.Padding(10);
            this.pnlContent.Size = new System.Drawing.Size(349, 70);
            // 
            // pnlBotoes
            // 
            this.pnlBotoes.AutoSize = true;
            this.pnlBotoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBotoes.Location = new System.Drawing.Point(10, 10);
            this.pnlBotoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.Size = new System.Drawing.Size(329, 50);
            this.pnlBotoes.TabIndex = 0;
            // 
            // FrmPainelImpressoes
            // 
            this.ClientSize = new System.Drawing.Size(351, 160);
            this.Name = "FrmPainelImpressoes";
            this.Shown += new System.EventHandler(this.FrmPainelImpressoes_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region METHODS
        private void InitComponent()
        {
            this.Title = "Painel de Impressões";

            // The designer size becomes the minimum, and the grow-and-shrink auto-size on the
            // parent chain lets the added buttons enlarge the form.
            this.SetMinimumSizeFromCurrentSize();
            pnlContent.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            // The base OK button acts as an exit: it sets Cancel, so no document is selected.
            base.BtnOk.Click += BtnSair_Click;
        }

        private void Button_Click(object sender, EventArgs e)
        {
            try
            {
                var button = (Veltatec.Util.Lib.Windows.Controls.PButton)sender;
                // The Tag always holds the enum assigned in NewButton, which maps the button back
                // to its document type.
                this.VendaImpressaoResult = (VendaImpressaoConclusaoTipoEnum)button.Tag;

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void FrmPainelImpressoes_Shown(object sender, EventArgs e)
        {
            try
            {
                // necessário para atualizar a tela, para que o Title do form apareça.
                Application.DoEvents();

                // MontarTela runs with a progress message, and its result is used here on the
                // form's thread. If it throws, the error is shown and the form closes.
                var result = BackgroundWorkerHelper.RunTask(this, "Carregando painel de impressões"
                    , MontarTela);

                MontarTelaCompleted(result);
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
                this.Close();
            }
        }

        /// <summary>
        /// A generated pre-sale offers only Pedido, and its NFC-e focus flag stays false. Otherwise
        /// Pedido comes after the fiscal documents when the configuration puts fiscal documents
        /// first, and before them otherwise.
        /// </summary>
        private MontaTelaResult MontarTela()
        {
            List<VendaImpressaoConclusaoTipoEnum> tipos;

            if (VendaBusiness.IsPreVendaGerada(this.venda))
            {
                tipos = new List<VendaImpressaoConclusaoTipoEnum>
                {
                    VendaImpressaoConclusaoTipoEnum.Pedido,
                };

                return new MontaTelaResult { Tipos = tipos };
            }

            if (AppConfig.Venda.IsMostrarPainelImpressoesDocsFiscaisPrimeiro)
            {
                tipos = new List<VendaImpressaoConclusaoTipoEnum>();
                tipos.AddRange(GetTiposDocumentosEmitidos());
                tipos.Add(VendaImpressaoConclusaoTipoEnum.Pedido);
            }
            else
            {
                tipos = new List<VendaImpressaoConclusaoTipoEnum>
                {
                    VendaImpressaoConclusaoTipoEnum.Pedido,
                };
                tipos.AddRange(GetTiposDocumentosEmitidos());
            }

            return new MontaTelaResult
            {
                Tipos = tipos,
                IsGerarNfeOuNfceComPagamentoCartaoOuPix = NFeHelper.IsGerarNfeOuNfceComPagamentoCartaoOuPix(venda),
            };
        }

        private void MontarTelaCompleted(MontaTelaResult result)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // The buttons are added while the panel is hidden and then shown in one step; the
                // form is re-centred afterwards because auto-size has changed its size.
                this.pnlBotoes.Visible = false;
                Application.DoEvents();

                var contador = 1;
                Button focusBtn = null;

                foreach (var tipo in result.Tipos)
                {
                    var btn = NewButton(tipo);

                    // Only the first NFC-e button receives focus, and only when the sale is
                    // flagged to generate an NF-e or NFC-e with card or Pix payment.
                    if (focusBtn == null && result.IsGerarNfeOuNfceComPagamentoCartaoOuPix && tipo == VendaImpressaoConclusaoTipoEnum.NFCe)
                    {
                        focusBtn = btn;
                    }

                    this.pnlBotoes.Controls.Add(btn);

                    // Separador entre botões, para dar um espaço a mais.
                    this.pnlBotoes.Controls.Add(new System.Windows.Forms.Label
                    {
                        Text = "",
                        Height = 5,
                        Dock = System.Windows.Forms.DockStyle.Bottom,
                    });

                    // The counter starts at 1, so the first type in the list is bound to the D1
                    // key, the second to D2, and so on.
                    base.AddNewActionKey(btn, $"D{contador}", true);
                    contador++;
                }

                this.pnlBotoes.Visible = true;
                Application.DoEvents();
                PdvControlUtils.CenterForm(this);

                if (focusBtn != null)
                {
                    focusBtn.Focus();
                }
                else
                {
                    // Without a preferred button, focus moves to the first tab stop in the panel.
                    ControlUtils.SendTab(pnlBotoes);
                }

                // The countdown starts only after the buttons are shown, so its length counts from
                // when the panel becomes usable.
                if (Origem == OrigemTipo.Simples)
                {
                    AguardarFecharTela(this);
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private Veltatec.Util.Lib.Windows.Controls.PButton NewButton(VendaImpressaoConclusaoTipoEnum tipo)
        {
            // For a pre-sale, the label is the fixed pre-sale coupon text and not the enum
            // description.
            var text = VendaBusiness.IsPreVendaGerada(this.venda)
                ? "Cupom de Pré-Venda"
                : tipo.Description();

            var result = new Veltatec.Util.Lib.Windows.Controls.PButton
            {
                Text = text,
                Image = Veltatec.Win.UI.Properties.Resources.ImgBtnImprimir,
                Tag = tipo,
                Height = 50,
                Dock = DockStyle.Bottom,
            };

            result.Click += Button_Click;
            bottomBar.ConfigureButton(result);

            return result;
        }

        /// <summary>
        /// Returns NFC-e, plus NF-e when NF-e is enabled, but only if the sale has no valid NF-e;
        /// otherwise it returns an empty list, which leaves only Pedido.
        /// </summary>
        private List<VendaImpressaoConclusaoTipoEnum> GetTiposDocumentosEmitidos()
        {
            var result = new List<VendaImpressaoConclusaoTipoEnum>();

            if (!NFeHelper.ContemNFeValida(venda))
            {
                result.Add(VendaImpressaoConclusaoTipoEnum.NFCe);

                if (AppConfig.Nfe.Habilita)
                {
                    result.Add(VendaImpressaoConclusaoTipoEnum.NFe);
                }
            }

            return result;
        }

        /// <summary>
        /// Errors are written to the fiscal coupon log category, so countdown failures never reach
        /// the user.
        /// </summary>
        private static void LogErro(Exception ex)
        {
            LogHelper.GravarLogTask(ex, "Falha ao aguardar e fechar tela (FrmPainelImpressoes).", SistemaLogTipoEnum.CupomFiscal);
        }
        #endregion
    }
}
