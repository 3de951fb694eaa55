/*
 * Opens a modal dialog that records a manual fuel-pump fill for a nozzle and returns the entered
 * amounts to the caller. The constructor looks up the nozzle's product in the environment price
 * table to get the unit price. The Shown handler checks that product and fills the labels, or
 * shows the error and closes. The volume and total-price boxes recompute each other on Leave using
 * that unit price. Confirming packs unit price, volume and total into an AbastecimentoDto, and the
 * Venda/Aferição choice is exposed separately as IsVenda.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Win.UI.Utils;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Sistema;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using FontStyle = System.Drawing.FontStyle;

namespace PelnoDex.PDV.Forms.Abastecimento
{
    public partial class FrmAbastecimentoManual : FrmDialogConfirm
    {
        #region Atributos

        private readonly AbastecimentoBicoVO bico;
        private readonly ProdutoVW produto;
        private readonly EstadoVenda estadoEcf;
        /// <summary>
        /// Read once at construction; the constructor skips the product lookup when it is null.
        /// </summary>
        private readonly TabelaPrecoVO tabelaPreco = AppConfig.Ambiente.TabelaPreco;

        /// <summary>
        /// Stays 0 when the nozzle has no product, the price table is null or the lookup returns no
        /// product.
        /// </summary>
        private readonly decimal precoUnitario;
        /// <summary>
        /// Last parsed or derived values; the Leave handlers compare against them to skip unchanged
        /// input, and confirmation reads them.
        /// </summary>
        private decimal volume;
        private decimal precoTotal;

        #endregion

        #region Propriedades

        private AbastecimentoDto Abastecimento { get; set; }
        private bool IsVenda { get; set; }

        #endregion

        #region Eventos

        /// <summary>
        /// Returns true only when the dialog closes with OK and an AbastecimentoDto was built;
        /// cancelling or any startup error leaves both outputs at null/false.
        /// </summary>
        public static bool EfetuarAbastecimento(AbastecimentoBicoVO bico, EstadoVenda estadoEcf, out AbastecimentoDto abastecimento, out bool isVenda)
        {
            abastecimento = null;
            isVenda = false;

            using (FrmAbastecimentoManual form = new FrmAbastecimentoManual(bico, estadoEcf))
            {
                if (form.ShowDialog(Global.FrmMain) == DialogResult.OK)
                {
                    abastecimento = form.Abastecimento;
                    isVenda = form.IsVenda;
                }

                return abastecimento != null;
            }
        }

        #endregion

        #region Construtores

        public FrmAbastecimentoManual()
        {
            InitializeComponent();

            IniComponent();
        }

        private readonly CultureInfo culture = CultureUtils.PT_BR;
        public FrmAbastecimentoManual(AbastecimentoBicoVO bico, EstadoVenda estadoEcf) : this()
        {
            // If the nozzle, its product or the price table is missing, produto stays null, and
            // the Shown handler turns that into an error.
            if (bico?.Produto != null && tabelaPreco != null)
            {
                //0 preco ou nao encontrar deve ter visto isso no lancamento
                produto = new ProdutoVW();
                // Fetches the product by the nozzle's product id within the price table, with an
                // expression naming PrecoTabela as the field to load.
                produto = ProdutoBusiness.GetProdutoByCodigo(bico.Produto.Id, tabelaPreco.Id, ExpressionList.New(() => produto.PrecoTabela));
                precoUnitario = produto?.PrecoTabela ?? 0M;
            }

            this.bico = bico;
            this.estadoEcf = estadoEcf; 
        }

        #endregion

        #region METODOS

        private void IniComponent()
        {
            Title = "Abastecimento";
            ActiveControl = txtQuantidade;

            FontSizeHelper.SetLargeFontSize(pnlLayout, FontStyle.Regular);
            FontSizeHelper.SetTitleFontSize(lblProdutoDescricao, FontStyle.Bold);

            lblProdutoDescricao.ForeColor = Tema.FontFeaturedColor;
            
            pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            BtnConfirmar.Click += BtnConfirmar_Click;
            KeyDown += FrmAbastecimentoManual_KeyDown;
        }

        private void FrmLancaAbastecimento_Shown(object sender, EventArgs e)
        {
            try
            {
                Update();

                // Checks run on Shown rather than in the constructor so the error appears over a
                // visible form, which then closes without OK.
                if (bico.Produto == null)
                {
                    throw new InvalidOperationException($"Combustível inválido pra o bico '{bico.Id}' ({bico.DefaultText}).");
                }

                if (produto == null)
                {
                    throw new InvalidOperationException($"Produto '{bico.Produto.Id}' inválido para a tabela de preços '{tabelaPreco.Id}'.");
                }

                lblProdutoDescricao.Text = "Bico: " + bico.Descricao.FormatString().ToUpper();

                txtPrecoUnitario.Text = precoUnitario.ToString(culture);

                // Sale/calibration can only be switched while estadoEcf reports a free state;
                // otherwise the designer default, Venda, stays checked.
                pnlTipo.Enabled = estadoEcf.IsEstadoLivre();
                IsVenda = radioVenda.Checked;
            }
            catch (Exception ex)
            {
                ShowError(ex);
                Close();
            }
        }

        private void FrmAbastecimentoManual_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // SuppressKeyPress keeps the letter from being typed into the focused box. Alt+V
                // is left alone so it can still act as a shortcut elsewhere.
                if (e.KeyCode == Keys.A && pnlTipo.Enabled)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    radioAfericao.Checked = true;
                }
                else if (e.KeyCode == Keys.V && !e.Alt && pnlTipo.Enabled)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    radioVenda.Checked = true;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // Rejects only when both values are zero or below; one positive value is enough to
                // build the DTO.
                if (volume <= 0 && precoTotal <= 0)
                {
                    ShowWarning(nameof(BtnConfirmar_Click), $"Volume ou preço total inválidos.");
                    txtQuantidade.Focus();
                    return;
                }

                Abastecimento = new AbastecimentoDto
                {
                    PrecoUnitario = precoUnitario,
                    VolumeTotal = volume,
                    PrecoTotal = precoTotal,
                };

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion

        #region EVENTOS COMPONENTES

        private void TxtQuantidade_Leave(object sender, EventArgs e)
        {
            try
            {
                if (!txtQuantidade.Text.TryParse(out decimal volume, culture)) return;
                // An unchanged value returns early, so leaving the box again does not recompute
                // the total from the rounded volume and overwrite a total the user typed.
                if (volume == this.volume) return;              

                this.volume = volume;

                // Example: 10.5 × 5.899 = 61.9395, rounded to 2 decimals gives 61.94.
                precoTotal = this.volume * precoUnitario;
                precoTotal = precoTotal.Round(2);

                txtPrecoTotal.Text = precoTotal.ToString(culture);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void TxtPrecoTotal_Leave(object sender, EventArgs e)
        {
            try
            {
                if (!txtPrecoTotal.Text.TryParse(out decimal precoTotal, culture)) return;
                if (precoTotal == this.precoTotal) return;

                this.precoTotal = precoTotal;
                // Example: 50.00 / 5.899 ≈ 8.47601, rounded to 3 decimals (the volume box's
                // precision) gives 8.476.
                volume = (precoTotal / precoUnitario).Round(3);

                txtQuantidade.Text = volume.ToString(culture);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void TxtPrecoTotal_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Moving focus first raises txtPrecoTotal's Leave, so volume is recomputed from
                // the typed total before confirmation reads it.
                BtnConfirmar.Focus();
                BtnConfirmar_Click(sender, e);
            }
        }

        /// <summary>
        /// Both radio buttons share this handler, so it runs for the one being unchecked as well as
        /// the one being checked.
        /// </summary>
        private void RadioVenda_CheckedChanged(object sender, EventArgs e)
        {
            IsVenda = radioVenda.Checked;

            txtQuantidade.Focus();
        }

        #endregion
    }
}
