/*
 * Runs a modal dialog in which an operator enters an item's quantity, discount and net unit price,
 * keeps those three fields consistent, and on confirmation checks them and fills ItemResult. The
 * constructor reads the table price, decimal places and maximum discount from the business args,
 * fixes a minimum unit price, and seeds the fields. After that, each field's Leave handler
 * recomputes the other fields, and RefreshFields redraws the summary labels. All amounts are
 * parsed from and written to the text boxes with pt-BR culture, so the text boxes are the working
 * state. The only other mutable value is an amount added on top of the table price.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.BusinessArgs;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Builds on FrmDialogConfirm, which provides BtnConfirmar and the panels, title bar and bottom
    /// bar that InitializeComponent lays out.
    /// </summary>
    public class FrmLancaItem : FrmDialogConfirm
    {
        #region "Events"
        /// <summary>
        /// Raised when the typed net unit price is below the minimum. A handler can approve the
        /// price by setting IsDescontoAutorizado on the args. With no handler attached, a warning
        /// is shown and the price is rejected.
        /// </summary>
        public event EventHandler<FrmLancaItemDescontoExcedidoEventArgs> DescontoExcedido;
        /// <summary>
        /// Raised on confirmation after price validation. A handler that sets Cancelled keeps the
        /// dialog open and leaves ItemResult unchanged.
        /// </summary>
        public event EventHandler<FrmLancaItemValidaInformacoesEventArgs> ValidaInformacoes;

        #endregion

        #region "Fields"

        /// <summary>
        /// Every ToDecimal and ToString on the text boxes uses this culture, so decimal commas are
        /// expected in field text.
        /// </summary>
        private readonly CultureInfo culture = CultureUtils.PT_BR;
        private readonly bool isPermitePrecoNegociado;
        private readonly int casasDecimaisPrecoUnitario;
        protected readonly decimal precoVendaTabela;
        /// <summary>
        /// Lowest net unit price accepted without authorization. It is computed once in the
        /// constructor from the table price and the maximum discount.
        /// </summary>
        private readonly decimal precoUnitarioMinimoValor;
        /// <summary>
        /// Amount added to the table price per unit. The gross figures include it. It is reset to 0
        /// when a price increase is refused, and set to the increase when the typed price is above
        /// the table price.
        /// </summary>
        private decimal imbutidoPrecoVendaTabelaValor;

        protected double produtoId;

        /// <summary>
        /// Stays null in the code shown; Dispose only releases it when it is set.
        /// </summary>
        private IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel pnlLayout1;
        private System.Windows.Forms.Label lblProdutoDescricao;
        private System.Windows.Forms.Label lblQtde;
        private System.Windows.Forms.Label lblDesconto;
        private System.Windows.Forms.Label lblPrecoUnitario;
        private System.Windows.Forms.FlowLayoutPanel pnlTipoDesconto;
        protected System.Windows.Forms.RadioButton radioDescontoPercentual;
        protected System.Windows.Forms.RadioButton radioDescontoValor;
        private System.Windows.Forms.GroupBox groupTipoDesconto;
        private System.Windows.Forms.GroupBox groupInformacoes;
        private System.Windows.Forms.TableLayoutPanel pnlInformacoes;
        protected System.Windows.Forms.Label lblEstoqueAtualInfo;
        protected System.Windows.Forms.Label lblDescontoMaximoInfo;
        protected System.Windows.Forms.Label lblPrecoVendaInfo;
        protected System.Windows.Forms.Label lblPrecoTotalBrutoInfo;
        protected System.Windows.Forms.Label lblDescontoPercentualInfo;
        protected System.Windows.Forms.Label lblPrecoTotalLiquidoInfo;
        protected System.Windows.Forms.Label lblEstoqueAtual;
        protected System.Windows.Forms.Label lblDescontoMaximo;
        protected System.Windows.Forms.Label lblPrecoVenda;
        protected System.Windows.Forms.Label lblPrecoTotalBruto;
        protected System.Windows.Forms.Label lblDescontoValorEPercentual;
        protected System.Windows.Forms.Label lblPrecoTotalLiquido;
        protected System.Windows.Forms.TableLayoutPanel pnlLayout;
        protected Veltatec.Util.Lib.Windows.Controls.PTextBox txtDesconto;
        protected Veltatec.Util.Lib.Windows.Controls.PTextBox txtQuantidade;
        protected Veltatec.Util.Lib.Windows.Controls.PTextBox txtPrecoUnitarioLiquido;

        #endregion

        #region "Properties"

        /// <summary>
        /// Starts as an empty result so callers never read null. It is filled only when
        /// confirmation reaches its end.
        /// </summary>
        public FrmLancaItemBusinessResult ItemResult { get; private set; } = new FrmLancaItemBusinessResult();

        #endregion

        #region "Main constructor"

        /// <summary>
        /// Creates the controls first, then applies runtime defaults. The args constructor chains
        /// here, so both steps run before any business values are set.
        /// </summary>
        public FrmLancaItem()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Construtor principal.
        /// </summary>
        /// <param name="args"></param>
        public FrmLancaItem(FrmLancaItemBusinessArgs args) : this()
        {
            // Decimals is set before any price text is written, so the price field shows the
            // configured number of places instead of the 3 set in InitializeComponent.
            produtoId = args.ProdutoId;
            casasDecimaisPrecoUnitario = args.CasasDecimaisPrecoUnitario;
            precoVendaTabela = args.PrecoVendaTabela;
            isPermitePrecoNegociado = args.IsPermitePrecoNegociado;
            txtPrecoUnitarioLiquido.Decimals = casasDecimaisPrecoUnitario;

            var quantidade = args.Quantidade;

            var descontoMaximo = FinancialsUtils.GetRealValue(precoVendaTabela, args.DescontoMaximoPercentual, 3);
            // Minimum unit price is the table price minus the maximum discount amount, rounded to
            // the unit price decimals. For example, 10.00 minus 1.50 gives 8.50.
            precoUnitarioMinimoValor = (precoVendaTabela - descontoMaximo).Round(casasDecimaisPrecoUnitario);
            
            lblProdutoDescricao.Text = args.Descricao;
            lblPrecoVenda.Text = precoVendaTabela.FormatCurrency(casasDecimaisPrecoUnitario);
            lblEstoqueAtual.Text = string.Format("{0}", args.EstoqueAtual.ToDouble());
            lblDescontoMaximo.Text = string.Format("({0}%) {1}", args.DescontoMaximoPercentual.ToDouble(), descontoMaximo.FormatCurrency(2));

            // A zero quantity becomes 1, so the unit price computed at the end is not cut short by
            // the quantity guard and returned as 0.
            if (quantidade == 0)
                quantidade = 1;

            // Must be set before the net unit price is computed below, because the gross total
            // includes this amount.
            imbutidoPrecoVendaTabelaValor = args.ImbutidoValor;

            txtQuantidade.Text = quantidade.ToString(culture);
            txtDesconto.Text = args.DescontoPercentual.ToString(culture);
            // Order matters here: quantity and discount are written to the text boxes first,
            // because GetPrecoUnitarioLiquido reads both back from them. The discount is written
            // as a percentage, matching the percentage mode selected in InitComponent.
            txtPrecoUnitarioLiquido.Text = GetPrecoUnitarioLiquido().ToString(culture);
        }

        #endregion

        #region "Init component"

        /// <summary>
        /// Called from the parameterless constructor, before any business values are loaded.
        /// </summary>
        private void InitComponent()
        {
            AutoSize = true;
            // Checking this raises RadioDescontoPercentual_CheckedChanged while the fields still
            // hold their defaults.
            radioDescontoPercentual.Checked = true;
            // Only subscribes when the base form has created its confirm button.
            if (BtnConfirmar != null)
                BtnConfirmar.Click += BtnConfirmar_Click;
        }
        #endregion

        #region "Private Methods"

        /// <summary>
        /// Effective unit price. With a table price of 10.00 and an added 2.00, gross totals use
        /// 12.00 per unit.
        /// </summary>
        private decimal GetPrecoVendaTabelaComImbutido()
        {
            return precoVendaTabela + imbutidoPrecoVendaTabelaValor;
        }

        private decimal GetQuantidade()
        {
            return txtQuantidade.Text.ToDecimal(culture);
        }

        /// <summary>
        /// Gross total is quantity times the table price plus the added amount, with no discount
        /// applied.
        /// </summary>
        private decimal GetPrecoTotalBruto()
        {
            return GetQuantidade() * GetPrecoVendaTabelaComImbutido();
        }

        /// <summary>
        /// Total discount amount, worked out from whichever field drives the active mode.
        /// </summary>
        protected decimal GetDescontoValor()
        {
            var precoBruto = GetPrecoTotalBruto();
            var quantidade = GetQuantidade();
            decimal descontoValor;
            // In amount mode the discount comes from the net unit price field, not txtDesconto.
            // For example, quantity 2, gross unit 10 and net unit 9 give 20 minus 18, a discount
            // of 2.00.
            if (radioDescontoValor.Checked)
            {
                var precoLiquido = txtPrecoUnitarioLiquido.Text.ToDecimal(culture) * quantidade;
                descontoValor = (precoBruto - precoLiquido).Round(2);
            }
            else
            {
                // In percentage mode the discount is the typed percentage applied to the gross
                // total.
                descontoValor = FinancialsUtils.GetRealValue(precoBruto, txtDesconto.Text.ToDecimal(culture));
            }
            return descontoValor;
        }

        /// <summary>
        /// Percentage for a known discount amount. In percentage mode it returns the typed field as
        /// is. Otherwise it is worked out from the gross total to 3 places.
        /// </summary>
        protected decimal GetDescontoPercentual(decimal descontoValor)
        {
            if (descontoValor == 0)
                return 0;
           
            return radioDescontoPercentual.Checked ? txtDesconto.Text.ToDecimal(culture) : FinancialsUtils.GetPercentualValue(GetPrecoTotalBruto(), descontoValor, 3);
        }

        /// <summary>
        /// Net total is the gross total less the discount from GetDescontoValor, so it follows the
        /// active mode.
        /// </summary>
        private decimal GetPrecoTotalLiquido()
        {
            return GetPrecoTotalBruto() - GetDescontoValor();
        }

        /// <summary>
        /// Returns 0 for a non-positive quantity to avoid dividing by zero.
        /// </summary>
        private decimal GetPrecoUnitarioBruto()
        {
            var quantidade = GetQuantidade();
            if (quantidade <= 0)
                return 0;

            return (GetPrecoTotalBruto() / quantidade).Round(casasDecimaisPrecoUnitario);
        }

        /// <summary>
        /// Same zero guard as the gross unit price; the result is rounded to the configured unit
        /// price places.
        /// </summary>
        protected decimal GetPrecoUnitarioLiquido()
        {
            var quantidade = GetQuantidade();
            if (quantidade <= 0)
                return 0;

            return (GetPrecoTotalLiquido() / quantidade).Round(casasDecimaisPrecoUnitario);
        }

        /// <summary>
        /// Recomputes every summary label from the current text boxes; it stores nothing.
        /// </summary>
        private void RefreshFields()
        {
            lblPrecoTotalBruto.Text = GetPrecoTotalBruto().FormatCurrency(2);
            lblPrecoTotalLiquido.Text = GetPrecoTotalLiquido().FormatCurrency(2);

            var descontoValor = GetDescontoValor();
            if (descontoValor > 0)
            {
                // Shows the percentage first and the amount second; the percentage is formatted to
                // 2 places.
                lblDescontoValorEPercentual.Text = string.Format("({1}%) {0}", descontoValor.FormatCurrency(2), FormaterUtils.FormatNumber(GetDescontoPercentual(descontoValor), 2, 0, true).ToDouble());
            }
            else
            {
                lblDescontoValorEPercentual.Text = descontoValor.FormatCurrency(2);
            }
        }

        /// <summary>
        /// Returns false and resets the price field when the net unit price is below the minimum
        /// and not authorized. It does the same when the price is above the table price and
        /// negotiated prices are not allowed.
        /// </summary>
        private bool ValidarPrecoUnitarioLiquido()
        {
            var isValid = true;

            //Valida se o valor informado é inferior ao desconto máximo do produto
            var precoUnitarioLiquido = txtPrecoUnitarioLiquido.Text.ToDecimal(culture);
            if (precoUnitarioLiquido < precoUnitarioMinimoValor)
            {
                isValid = false;

                if(DescontoExcedido != null)
                {
                    // Discount reported to the handler is per unit and measured against the table
                    // price alone, without the added amount.
                    var descontoValor = precoVendaTabela - precoUnitarioLiquido;
                    var descontoPercentual = FinancialsUtils.GetPercentualValue(precoVendaTabela, descontoValor);
                    var args = new FrmLancaItemDescontoExcedidoEventArgs
                    {
                        PrecoVenda = precoVendaTabela,
                        PrecoUnitarioMinimoValor = precoUnitarioMinimoValor,
                        PrecoUnitarioLiquido = precoUnitarioLiquido,
                        DescontoPercentual = descontoPercentual,
                        DescontoValor = descontoValor,
                        Descricao = lblProdutoDescricao.Text
                    };
                    DescontoExcedido(this, args);
                    // The handler's decision replaces the earlier false, so an authorized price
                    // passes.
                    isValid = args.IsDescontoAutorizado;
                }
                else
                {
                    ShowWarning(string.Format("Preço unitário ({0}) está abaixo do mímino ({1})", precoUnitarioLiquido.FormatCurrency(casasDecimaisPrecoUnitario), precoUnitarioMinimoValor.FormatCurrency(casasDecimaisPrecoUnitario)));
                }

                if (!isValid)
                {
                    // The rejected price is replaced by the minimum. The Leave logic is then rerun
                    // so the discount field and labels match the new price.
                    txtPrecoUnitarioLiquido.Text = precoUnitarioMinimoValor.ToString(culture);
                    TxtPrecoUnitarioLiquido_Leave(txtPrecoUnitarioLiquido, EventArgs.Empty);
                    return false;
                }
            }
            else if (precoUnitarioLiquido > precoVendaTabela && !isPermitePrecoNegociado)
            {
                isValid = false;
                ShowWarning("Não é permirtido acrécimo no preço de venda.");
                imbutidoPrecoVendaTabelaValor = 0;
                txtPrecoUnitarioLiquido.Text = precoVendaTabela.ToString(culture);
                txtPrecoUnitarioLiquido.Focus();
                txtPrecoUnitarioLiquido.SelectAll();
                TxtPrecoUnitarioLiquido_Leave(txtPrecoUnitarioLiquido, EventArgs.Empty);
            }

            return isValid;
        }
        #endregion

        #region "Events"

        /// <summary>
        /// Focus starts on quantity, and the labels are filled once the form is visible.
        /// </summary>
        private void FrmAtendimentoLancaItem_Shown(object sender, EventArgs e)
        {
            txtQuantidade.Focus();
            RefreshFields();
        }

        private void FrmAtendimentoLancaItem_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The numeric keypad multiply key toggles the discount mode. Its keystroke is
                // suppressed so it is not typed into the field.
                if (e.KeyCode == Keys.Multiply)
                {
                    e.SuppressKeyPress = true;
                    if (radioDescontoPercentual.Checked)
                        radioDescontoValor.Checked = true;
                    else
                        radioDescontoPercentual.Checked = true;

                    Control activeControl = ActiveControl;
                    // Reselects the focused field's text so the next keystroke replaces it.
                    if (activeControl is PTextBox)
                        (activeControl as PTextBox).SelectAll();

                    return;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Wired only to the percentage radio, but CheckedChanged fires on both check and uncheck,
        /// so this runs on every toggle. It converts the existing discount into the new mode using
        /// the gross total.
        /// </summary>
        private void RadioDescontoPercentual_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Keeps both radio buttons out of the tab order.
                radioDescontoPercentual.TabStop = false;
                radioDescontoValor.TabStop = false;

                //Se não houver quantidade sai do evento
                var quantidade = GetQuantidade();
                if (quantidade <= 0)
                    return;

                //Se não houver preço de venda (Tabela ou negociado) sai do evento
                var precoVenda = GetPrecoTotalBruto();
                if (precoVenda <= 0)
                    return;

                //Se não houver desconto sai do evento
                var desconto = txtDesconto.Text.ToDecimal(culture);
                if (desconto <= 0)
                    return;

                //Caso a nova opção de desconto seja o percentual, converte o valor para percentual
                if (radioDescontoPercentual.Checked)
                {
                    desconto = FinancialsUtils.GetPercentualValue(precoVenda, desconto);
                }
                else //Caso a nova opção de desconto seja o valor, converte o percentual para valor
                {
                    desconto = FinancialsUtils.GetRealValue(precoVenda, desconto);
                }

                //Se o desconto convertido não for positivo, sai fora
                if (desconto <= 0)
                    return;

                // Written only when conversion gives a positive value, so a zero or empty discount
                // is left as it was.
                txtDesconto.Text = desconto.ToString(culture);

                RefreshFields();
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }

        }

        /// <summary>
        /// In amount mode, rebuilds the discount amount from the net unit price times the new
        /// quantity. In percentage mode the percentage stays, so the discount amount follows the
        /// quantity.
        /// </summary>
        private void TxtQuantidade_Leave(object sender, EventArgs e)
        {
            try
            {
                //Se estiver no desconto, remonta o desconto em valor pelo preço negociado
                if (radioDescontoValor.Checked)
                {
                    var descontoValor = GetDescontoValor();
                    txtDesconto.Text = descontoValor.ToString(culture);
                }

                RefreshFields();
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        private void TxtDesconto_Leave(object sender, EventArgs e)
        {
            try
            {
                //Se não houver quantidade sai do evento
                var quantidade = GetQuantidade();
                if (quantidade <= 0)
                    return;

                var desconto = txtDesconto.Text.ToDecimal(culture);
                // A negative discount is cleared to 0 before use; the local value is not reread,
                // but txtDesconto is.
                if (desconto < 0)
                    txtDesconto.Text = "0";

                var precoVenda = GetPrecoTotalBruto();
                decimal descontoAplicado;
                if (radioDescontoValor.Checked)
                {
                    descontoAplicado = txtDesconto.Text.ToDecimal(culture);
                }
                else
                {
                    descontoAplicado = FinancialsUtils.GetRealValue(GetPrecoTotalBruto(), txtDesconto.Text.ToDecimal(culture));
                }

                // Net unit price is gross minus discount, divided by quantity. For example,
                // quantity 4, gross 40 and discount 4 give 9.00.
                var precoUnitario = ((precoVenda - descontoAplicado) / quantidade).Round(casasDecimaisPrecoUnitario);
                txtPrecoUnitarioLiquido.Text = precoUnitario.ToString(culture);

                RefreshFields();
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Also called directly after validation resets the price and from the keypad plus key, not
        /// only when focus leaves the field.
        /// </summary>
        private void TxtPrecoUnitarioLiquido_Leave(object sender, EventArgs e)
        {
            try
            {
                //Se não houver quantidade sai do evento
                var quantidade = GetQuantidade();
                if (quantidade <= 0)
                    return;

                var precoUnitario = txtPrecoUnitarioLiquido.Text.ToDecimal(culture);
                // The per-unit reference includes the added amount, so discounts in percentage
                // mode are measured against it.
                var precoVenda = GetPrecoVendaTabelaComImbutido();

                decimal descontoValorTotal;
                //Se estiver no valor, remonta o desconto
                if (radioDescontoValor.Checked)
                {
                    var descontoValorTotalBruto = GetPrecoTotalBruto();
                    var descontoValorTotalLiquido = txtPrecoUnitarioLiquido.Text.ToDecimal(culture) * quantidade;
                    if(descontoValorTotalBruto > descontoValorTotalLiquido)
                    {
                        // Per-unit discount rounded to cents, then multiplied back for the field.
                        // For example, gross 30 and net 9 × 3 = 27 give 1.00 per unit and a field
                        // value of 3.
                        descontoValorTotal = ((descontoValorTotalBruto - descontoValorTotalLiquido) / quantidade).Round(2);
                    }
                    else
                    {
                        descontoValorTotal = 0;
                    }
                    txtDesconto.Text = (descontoValorTotal * quantidade).ToString(culture);
                }
                else //Se estiver no percetnual, remonta o desconto percentual da operação
                {
                    if (precoVenda > precoUnitario)
                    {
                        descontoValorTotal = precoVenda - precoUnitario;
                    }
                    else
                    {
                        descontoValorTotal = 0;
                    }
                    // In percentage mode the field gets the per-unit difference as a percentage of
                    // the effective unit price; a higher typed price gives 0.
                    txtDesconto.Text = FinancialsUtils.GetPercentualValue(precoVenda, descontoValorTotal).ToString(culture);
                }

                //Se não houver alteração ou o preço unitario for menor que o mínimo, sai fora
                if (precoUnitario > precoUnitarioMinimoValor)
                {
                    //Não houve acréscimo nem desconto, sai fora.
                    if (precoVenda == precoUnitario + descontoValorTotal)
                    {
                        RefreshFields();
                        return;
                    }

                    //Se houver valor de diferença
                    var valorResultado = (GetPrecoUnitarioLiquido() - precoUnitario + descontoValorTotal).Round(2);
                    if (valorResultado == descontoValorTotal)
                    {
                        RefreshFields();
                        return;
                    }

                    if (valorResultado > (decimal)0)
                    {
                        if (radioDescontoValor.Checked)
                        {
                            // A positive gap is divided by quantity and written back as the
                            // discount, in the unit of the active mode.
                            txtDesconto.Text = (valorResultado / quantidade).ToString(culture);
                        }
                        else
                        {
                            txtDesconto.Text = FinancialsUtils.GetPercentualValue(precoVenda, (valorResultado / quantidade)).ToString(culture);
                        }
                    }
                    else
                    {
                        txtDesconto.Text = "0";
                        // Otherwise the typed price is treated as an increase. For example, a
                        // table price of 10 and a typed price of 12 set the added amount to 2, so
                        // gross figures use 12.
                        imbutidoPrecoVendaTabelaValor = precoUnitario - precoVendaTabela;
                    }


                }

                RefreshFields();
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Pressing Enter in the price field confirms the dialog directly.
        /// </summary>
        private void TxtPrecoUnitarioLiquido_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == (char)Keys.Enter)
                {
                    e.Handled = true;
                    BtnConfirmar.Focus();
                    BtnConfirmar.PerformClick();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        private void TxtPrecoUnitarioLiquido_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The numeric keypad plus key is always swallowed, but it only reformats the price
                // and reruns the Leave logic when negotiated prices are allowed.
                if (e.KeyCode == Keys.Add)
                {
                    e.SuppressKeyPress = true;

                    if (!isPermitePrecoNegociado)
                    {
                        return;
                    }

                    txtPrecoUnitarioLiquido.Text = txtPrecoUnitarioLiquido.Text.FormatNumber(casasDecimaisPrecoUnitario, 0, true);
                    txtPrecoUnitarioLiquido.SelectAll();
                    TxtPrecoUnitarioLiquido_Leave(sender, e);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Checks run in order: quantity, positive price, minimum and maximum price rules, discount
        /// sign, then the external handler. Each failure focuses the offending field and returns
        /// without setting a result.
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                var quantidade = GetQuantidade();
                if (quantidade <= 0)
                {
                    ShowWarning(string.Format("Quantidade ({0}) inválida.", txtQuantidade.Text));
                    txtQuantidade.Focus();
                    return;
                }

                var precoUnitarioLiquido = txtPrecoUnitarioLiquido.Text.ToDecimal(culture);
                if (precoUnitarioLiquido <= 0)
                {
                    ShowWarning(string.Format("Preço unitário ({0}) inválido.", txtPrecoUnitarioLiquido.Text));
                    txtPrecoUnitarioLiquido.Focus();
                    return;
                }

                //Valida se o valor informado é inferior ao desconto máximo do produto
                if (!ValidarPrecoUnitarioLiquido())
                {
                    // Validation may have rewritten the price, so the labels are refreshed before
                    // focus returns to it.
                    RefreshFields();
                    txtPrecoUnitarioLiquido.Focus();
                    return;
                }

                //Se valor de desconto inferior a 0, sai fora
                var descontoValor = GetDescontoValor();
                // Confirmation rejects a negative discount amount. It runs after validation
                // because validation may rewrite the price.
                if (descontoValor < 0)
                {
                    ShowInformation("É necessário informar o desconto.");
                    txtDesconto.Focus();
                    return;
                }

                // Increase is measured on the gross unit price, which includes the added amount. A
                // gross unit price of 12 against a table price of 10 gives an increase of 2.
                decimal acrescimoValor = 0, acrescimoPercentual = 0;
                var precoUnitario = GetPrecoUnitarioBruto();
                if (precoUnitario > precoVendaTabela)
                {
                    acrescimoValor = precoUnitario - precoVendaTabela;
                    acrescimoPercentual = FinancialsUtils.GetPercentualValue(precoVendaTabela, acrescimoValor).Round(3);
                }

                if (ValidaInformacoes != null)
                {
                    var eventArgs = new FrmLancaItemValidaInformacoesEventArgs();
                    ValidaInformacoes.Invoke(sender, eventArgs);
                    if (eventArgs.Cancelled) return;
                }

                // Filled only after every check passes. The net unit price is the value read
                // before validation, and validation returns false whenever it rewrites the field.
                ItemResult.PrecoVenda = precoVendaTabela;
                ItemResult.Quantidade = quantidade;
                ItemResult.DescontoValor = descontoValor;
                ItemResult.DescontoPercentual = GetDescontoPercentual(descontoValor);
                ItemResult.AcrescimoValor = acrescimoValor;
                ItemResult.AcrescimoPercentual = acrescimoPercentual;
                ItemResult.PrecoTotalBruto = GetPrecoTotalBruto();
                ItemResult.PrecoTotalLiquido = GetPrecoTotalLiquido();
                ItemResult.PrecoUnitarioBruto = GetPrecoUnitarioBruto();
                ItemResult.PrecoUnitarioLiquido = precoUnitarioLiquido;

                // Setting DialogResult closes a form shown modally and reports OK to the caller.
                DialogResult = DialogResult.OK;

            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }


        #endregion

        #region "Refactore"
        /// <summary>
        /// Shows messages through ControlUtils with this form as the owner.
        /// </summary>
        protected void ShowError(string msg)
        {
            ControlUtils.ShowError(this, msg);
        }
        protected void ShowWarning(string msg)
        {
            ControlUtils.ShowWarning(this, msg);
        }
        protected void ShowInformation(string msg)
        {
            ControlUtils.ShowInformation(this, msg);
        }

        /// <summary>
        /// Applies a small font to the whole layout, keeps the caption labels at their earlier
        /// size, and makes the value labels bold in the layout font.
        /// </summary>
        protected void SetFontLayout(Font font, float smSize)
        {
            // Read before the panel font changes, because caption labels without their own font
            // take the panel's font.
            var fontMdSize = lblEstoqueAtualInfo.Font.Size;

            pnlLayout.Font = new Font(font.Name, smSize, FontStyle.Regular);
            // Lets the layout and its parent containers grow or shrink to fit the new font size.
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            //Labels
            lblEstoqueAtualInfo.Font = new Font(lblEstoqueAtualInfo.Font.Name, fontMdSize, FontStyle.Regular);
            lblDescontoMaximoInfo.Font = new Font(lblDescontoMaximoInfo.Font.Name, fontMdSize, FontStyle.Regular);
            lblPrecoVendaInfo.Font = new Font(lblPrecoVendaInfo.Font.Name, fontMdSize, FontStyle.Regular);
            lblPrecoTotalBrutoInfo.Font = new Font(lblPrecoTotalBrutoInfo.Font.Name, fontMdSize, FontStyle.Regular);
            lblDescontoPercentualInfo.Font = new Font(lblDescontoPercentualInfo.Font.Name, fontMdSize, FontStyle.Regular);
            lblPrecoTotalLiquidoInfo.Font = new Font(lblPrecoTotalLiquidoInfo.Font.Name, fontMdSize, FontStyle.Regular);

            // Value labels use the new panel font in bold.
            lblProdutoDescricao.Font = new Font(pnlLayout.Font, FontStyle.Bold);
            lblEstoqueAtual.Font = new Font(pnlLayout.Font, FontStyle.Bold);
            lblDescontoMaximo.Font = new Font(pnlLayout.Font, FontStyle.Bold);
            lblPrecoVenda.Font = new Font(pnlLayout.Font, FontStyle.Bold);
            lblPrecoTotalBruto.Font = new Font(pnlLayout.Font, FontStyle.Bold);
            lblDescontoValorEPercentual.Font = new Font(pnlLayout.Font, FontStyle.Bold);
            lblPrecoTotalLiquido.Font = new Font(pnlLayout.Font, FontStyle.Bold);
        }
        /// <summary>
        /// Releases the components container when disposing, then the base form's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: discount type and the three input fields on the left, the information
        /// grid on the right, and the product description across the top. It wires the Leave, key,
        /// radio and form Shown/KeyDown handlers that drive the recalculations.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblQtde = new System.Windows.Forms.Label();
            this.lblDesconto = new System.Windows.Forms.Label();
            this.lblPrecoUnitario = new System.Windows.Forms.Label();
            this.txtQuantidade = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtPrecoUnitarioLiquido = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtDesconto = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.groupTipoDesconto = new System.Windows.Forms.GroupBox();
            this.pnlTipoDesconto = new System.Windows.Forms.FlowLayoutPanel();
            this.radioDescontoPercentual = new System.Windows.Forms.RadioButton();
            this.radioDescontoValor = new System.Windows.Forms.RadioButton();
            this.lblProdutoDescricao = new System.Windows.Forms.Label();
            this.groupInformacoes = new System.Windows.Forms.GroupBox();
            this.pnlInformacoes = new System.Windows.Forms.TableLayoutPanel();
            this.lblEstoqueAtualInfo = new System.Windows.Forms.Label();
            this.lblDescontoMaximoInfo = new System.Windows.Forms.Label();
            this.lblPrecoVendaInfo = new System.Windows.Forms.Label();
            this.lblPrecoTotalBrutoInfo = new System.Windows.Forms.Label();
            this.lblDescontoPercentualInfo = new System.Windows.Forms.Label();
            this.lblPrecoTotalLiquidoInfo = new System.Windows.Forms.Label();
            this.lblEstoqueAtual = new System.Windows.Forms.Label();
            this.lblDescontoMaximo = new System.Windows.Forms.Label();
            this.lblPrecoVenda = new System.Windows.Forms.Label();
            this.lblPrecoTotalBruto = new System.Windows.Forms.Label();
            this.lblDescontoValorEPercentual = new System.Windows.Forms.Label();
            this.lblPrecoTotalLiquido = new System.Windows.Forms.Label();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout1.SuspendLayout();
            this.groupTipoDesconto.SuspendLayout();
            this.pnlTipoDesconto.SuspendLayout();
            this.groupInformacoes.SuspendLayout();
            this.pnlInformacoes.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(718, 318);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(718, 32);
            this.titleBar.Title = "Lançamento de Produto";
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(718, 230);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 262);
            this.bottomBar.Size = new System.Drawing.Size(718, 56);
            // 
            // pnlLayout1
            // 
            this.pnlLayout1.AutoSize = true;
            this.pnlLayout1.BackColor = System.Drawing.Color.White;
            this.pnlLayout1.ColumnCount = 2;
            this.pnlLayout1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout1.Controls.Add(this.lblQtde, 0, 2);
            this.pnlLayout1.Controls.Add(this.lblDesconto, 0, 3);
            this.pnlLayout1.Controls.Add(this.lblPrecoUnitario, 0, 4);
            this.pnlLayout1.Controls.Add(this.txtQuantidade, 1, 2);
            this.pnlLayout1.Controls.Add(this.txtPrecoUnitarioLiquido, 1, 4);
            this.pnlLayout1.Controls.Add(this.txtDesconto, 1, 3);
            this.pnlLayout1.Controls.Add(this.groupTipoDesconto, 0, 0);
            this.pnlLayout1.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLayout1.Location = new System.Drawing.Point(0, 38);
            this.pnlLayout1.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.pnlLayout1.Name = "pnlLayout1";
            this.pnlLayout1.RowCount = 5;
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.Size = new System.Drawing.Size(249, 153);
            this.pnlLayout1.TabIndex = 1;
            // 
            // lblQtde
            // 
            this.lblQtde.AutoSize = true;
            this.lblQtde.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblQtde.Location = new System.Drawing.Point(1, 70);
            this.lblQtde.Margin = new System.Windows.Forms.Padding(1);
            this.lblQtde.Name = "lblQtde";
            this.lblQtde.Size = new System.Drawing.Size(98, 26);
            this.lblQtde.TabIndex = 1;
            this.lblQtde.Text = "Quantidade:";
            this.lblQtde.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDesconto
            // 
            this.lblDesconto.AutoSize = true;
            this.lblDesconto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDesconto.Location = new System.Drawing.Point(1, 98);
            this.lblDesconto.Margin = new System.Windows.Forms.Padding(1);
            this.lblDesconto.Name = "lblDesconto";
            this.lblDesconto.Size = new System.Drawing.Size(98, 26);
            this.lblDesconto.TabIndex = 2;
            this.lblDesconto.Text = "Desconto:";
            this.lblDesconto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPrecoUnitario
            // 
            this.lblPrecoUnitario.AutoSize = true;
            this.lblPrecoUnitario.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoUnitario.Location = new System.Drawing.Point(1, 126);
            this.lblPrecoUnitario.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoUnitario.Name = "lblPrecoUnitario";
            this.lblPrecoUnitario.Size = new System.Drawing.Size(98, 26);
            this.lblPrecoUnitario.TabIndex = 3;
            this.lblPrecoUnitario.Text = "Preço Unitário:";
            this.lblPrecoUnitario.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtQuantidade
            // 
            this.txtQuantidade.BorderColor = System.Drawing.Color.Silver;
            this.txtQuantidade.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtQuantidade.BorderWidth = 1;
            this.txtQuantidade.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtQuantidade.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtQuantidade.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtQuantidade.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtQuantidade.Decimals = 3;
            this.txtQuantidade.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtQuantidade.IsEnterTab = true;
            this.txtQuantidade.IsRequired = false;
            this.txtQuantidade.IsSelctAllOnEnter = true;
            this.txtQuantidade.Location = new System.Drawing.Point(103, 72);
            this.txtQuantidade.Name = "txtQuantidade";
            this.txtQuantidade.Size = new System.Drawing.Size(143, 22);
            this.txtQuantidade.TabIndex = 4;
            this.txtQuantidade.Text = "0,000";
            this.txtQuantidade.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtQuantidade.TextMaxLength = 0;
            this.txtQuantidade.Leave += new System.EventHandler(this.TxtQuantidade_Leave);
            // 
            // txtPrecoUnitarioLiquido
            // 
            this.txtPrecoUnitarioLiquido.BorderColor = System.Drawing.Color.Silver;
            this.txtPrecoUnitarioLiquido.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPrecoUnitarioLiquido.BorderWidth = 1;
            this.txtPrecoUnitarioLiquido.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtPrecoUnitarioLiquido.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtPrecoUnitarioLiquido.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtPrecoUnitarioLiquido.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtPrecoUnitarioLiquido.Decimals = 3;
            this.txtPrecoUnitarioLiquido.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtPrecoUnitarioLiquido.IsEnterTab = true;
            this.txtPrecoUnitarioLiquido.IsRequired = false;
            this.txtPrecoUnitarioLiquido.IsSelctAllOnEnter = true;
            this.txtPrecoUnitarioLiquido.Location = new System.Drawing.Point(103, 128);
            this.txtPrecoUnitarioLiquido.Name = "txtPrecoUnitarioLiquido";
            this.txtPrecoUnitarioLiquido.Size = new System.Drawing.Size(143, 22);
            this.txtPrecoUnitarioLiquido.TabIndex = 6;
            this.txtPrecoUnitarioLiquido.Text = "0,000";
            this.txtPrecoUnitarioLiquido.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtPrecoUnitarioLiquido.TextMaxLength = 0;
            this.txtPrecoUnitarioLiquido.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtPrecoUnitarioLiquido_KeyDown);
            this.txtPrecoUnitarioLiquido.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtPrecoUnitarioLiquido_KeyPress);
            this.txtPrecoUnitarioLiquido.Leave += new System.EventHandler(this.TxtPrecoUnitarioLiquido_Leave);
            // 
            // txtDesconto
            // 
            this.txtDesconto.BorderColor = System.Drawing.Color.Silver;
            this.txtDesconto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDesconto.BorderWidth = 1;
            this.txtDesconto.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtDesconto.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtDesconto.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtDesconto.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtDesconto.Decimals = 2;
            this.txtDesconto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDesconto.IsEnterTab = true;
            this.txtDesconto.IsRequired = false;
            this.txtDesconto.IsSelctAllOnEnter = true;
            this.txtDesconto.Location = new System.Drawing.Point(103, 100);
            this.txtDesconto.Name = "txtDesconto";
            this.txtDesconto.Size = new System.Drawing.Size(143, 22);
            this.txtDesconto.TabIndex = 5;
            this.txtDesconto.Text = "0,00";
            this.txtDesconto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtDesconto.TextMaxLength = 0;
            this.txtDesconto.Leave += new System.EventHandler(this.TxtDesconto_Leave);
            // 
            // groupTipoDesconto
            // 
            this.groupTipoDesconto.AutoSize = true;
            this.pnlLayout1.SetColumnSpan(this.groupTipoDesconto, 2);
            this.groupTipoDesconto.Controls.Add(this.pnlTipoDesconto);
            this.groupTipoDesconto.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupTipoDesconto.Location = new System.Drawing.Point(1, 1);
            this.groupTipoDesconto.Margin = new System.Windows.Forms.Padding(1, 1, 3, 1);
            this.groupTipoDesconto.Name = "groupTipoDesconto";
            this.groupTipoDesconto.Padding = new System.Windows.Forms.Padding(10);
            this.groupTipoDesconto.Size = new System.Drawing.Size(245, 62);
            this.groupTipoDesconto.TabIndex = 0;
            this.groupTipoDesconto.TabStop = false;
            this.groupTipoDesconto.Text = "Tpo de Desconto [*]";
            // 
            // pnlTipoDesconto
            // 
            this.pnlTipoDesconto.AutoSize = true;
            this.pnlTipoDesconto.Controls.Add(this.radioDescontoPercentual);
            this.pnlTipoDesconto.Controls.Add(this.radioDescontoValor);
            this.pnlTipoDesconto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTipoDesconto.Location = new System.Drawing.Point(10, 25);
            this.pnlTipoDesconto.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTipoDesconto.Name = "pnlTipoDesconto";
            this.pnlTipoDesconto.Size = new System.Drawing.Size(225, 27);
            this.pnlTipoDesconto.TabIndex = 1;
            // 
            // radioDescontoPercentual
            // 
            this.radioDescontoPercentual.AutoSize = true;
            this.radioDescontoPercentual.Location = new System.Drawing.Point(3, 3);
            this.radioDescontoPercentual.Name = "radioDescontoPercentual";
            this.radioDescontoPercentual.Size = new System.Drawing.Size(115, 21);
            this.radioDescontoPercentual.TabIndex = 0;
            this.radioDescontoPercentual.Text = "Percentual (%)";
            this.radioDescontoPercentual.UseVisualStyleBackColor = true;
            this.radioDescontoPercentual.CheckedChanged += new System.EventHandler(this.RadioDescontoPercentual_CheckedChanged);
            // 
            // radioDescontoValor
            // 
            this.radioDescontoValor.AutoSize = true;
            this.radioDescontoValor.Location = new System.Drawing.Point(124, 3);
            this.radioDescontoValor.Name = "radioDescontoValor";
            this.radioDescontoValor.Size = new System.Drawing.Size(77, 21);
            this.radioDescontoValor.TabIndex = 1;
            this.radioDescontoValor.Text = "Valor ($)";
            this.radioDescontoValor.UseVisualStyleBackColor = true;
            // 
            // lblProdutoDescricao
            // 
            this.lblProdutoDescricao.AutoSize = true;
            this.pnlLayout.SetColumnSpan(this.lblProdutoDescricao, 2);
            this.lblProdutoDescricao.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblProdutoDescricao.Location = new System.Drawing.Point(1, 11);
            this.lblProdutoDescricao.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.lblProdutoDescricao.Name = "lblProdutoDescricao";
            this.lblProdutoDescricao.Size = new System.Drawing.Size(696, 17);
            this.lblProdutoDescricao.TabIndex = 0;
            this.lblProdutoDescricao.Text = "Descrição";
            // 
            // groupInformacoes
            // 
            this.groupInformacoes.AutoSize = true;
            this.groupInformacoes.Controls.Add(this.pnlInformacoes);
            this.groupInformacoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupInformacoes.Location = new System.Drawing.Point(260, 39);
            this.groupInformacoes.Margin = new System.Windows.Forms.Padding(1, 1, 1, 3);
            this.groupInformacoes.Name = "groupInformacoes";
            this.groupInformacoes.Padding = new System.Windows.Forms.Padding(10);
            this.groupInformacoes.Size = new System.Drawing.Size(437, 149);
            this.groupInformacoes.TabIndex = 2;
            this.groupInformacoes.TabStop = false;
            this.groupInformacoes.Text = "Informações";
            // 
            // pnlInformacoes
            // 
            this.pnlInformacoes.AutoSize = true;
            this.pnlInformacoes.ColumnCount = 2;
            this.pnlInformacoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlInformacoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlInformacoes.Controls.Add(this.lblEstoqueAtualInfo, 0, 0);
            this.pnlInformacoes.Controls.Add(this.lblDescontoMaximoInfo, 0, 1);
            this.pnlInformacoes.Controls.Add(this.lblPrecoVendaInfo, 0, 2);
            this.pnlInformacoes.Controls.Add(this.lblPrecoTotalBrutoInfo, 0, 3);
            this.pnlInformacoes.Controls.Add(this.lblDescontoPercentualInfo, 0, 4);
            this.pnlInformacoes.Controls.Add(this.lblPrecoTotalLiquidoInfo, 0, 5);
            this.pnlInformacoes.Controls.Add(this.lblEstoqueAtual, 1, 0);
            this.pnlInformacoes.Controls.Add(this.lblDescontoMaximo, 1, 1);
            this.pnlInformacoes.Controls.Add(this.lblPrecoVenda, 1, 2);
            this.pnlInformacoes.Controls.Add(this.lblPrecoTotalBruto, 1, 3);
            this.pnlInformacoes.Controls.Add(this.lblDescontoValorEPercentual, 1, 4);
            this.pnlInformacoes.Controls.Add(this.lblPrecoTotalLiquido, 1, 5);
            this.pnlInformacoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlInformacoes.Location = new System.Drawing.Point(10, 25);
            this.pnlInformacoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlInformacoes.Name = "pnlInformacoes";
            this.pnlInformacoes.RowCount = 7;
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlInformacoes.Size = new System.Drawing.Size(417, 114);
            this.pnlInformacoes.TabIndex = 0;
            // 
            // lblEstoqueAtualInfo
            // 
            this.lblEstoqueAtualInfo.AutoSize = true;
            this.lblEstoqueAtualInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblEstoqueAtualInfo.Location = new System.Drawing.Point(1, 1);
            this.lblEstoqueAtualInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblEstoqueAtualInfo.Name = "lblEstoqueAtualInfo";
            this.lblEstoqueAtualInfo.Size = new System.Drawing.Size(120, 17);
            this.lblEstoqueAtualInfo.TabIndex = 0;
            this.lblEstoqueAtualInfo.Text = "Estoque Atual:";
            this.lblEstoqueAtualInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDescontoMaximoInfo
            // 
            this.lblDescontoMaximoInfo.AutoSize = true;
            this.lblDescontoMaximoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoMaximoInfo.Location = new System.Drawing.Point(1, 20);
            this.lblDescontoMaximoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoMaximoInfo.Name = "lblDescontoMaximoInfo";
            this.lblDescontoMaximoInfo.Size = new System.Drawing.Size(120, 17);
            this.lblDescontoMaximoInfo.TabIndex = 1;
            this.lblDescontoMaximoInfo.Text = "Desconto Máximo:";
            this.lblDescontoMaximoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPrecoVendaInfo
            // 
            this.lblPrecoVendaInfo.AutoSize = true;
            this.lblPrecoVendaInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoVendaInfo.Location = new System.Drawing.Point(1, 39);
            this.lblPrecoVendaInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoVendaInfo.Name = "lblPrecoVendaInfo";
            this.lblPrecoVendaInfo.Size = new System.Drawing.Size(120, 17);
            this.lblPrecoVendaInfo.TabIndex = 2;
            this.lblPrecoVendaInfo.Text = "Preço Venda:";
            this.lblPrecoVendaInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPrecoTotalBrutoInfo
            // 
            this.lblPrecoTotalBrutoInfo.AutoSize = true;
            this.lblPrecoTotalBrutoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoTotalBrutoInfo.Location = new System.Drawing.Point(1, 58);
            this.lblPrecoTotalBrutoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoTotalBrutoInfo.Name = "lblPrecoTotalBrutoInfo";
            this.lblPrecoTotalBrutoInfo.Size = new System.Drawing.Size(120, 17);
            this.lblPrecoTotalBrutoInfo.TabIndex = 3;
            this.lblPrecoTotalBrutoInfo.Text = "Preço Total:";
            this.lblPrecoTotalBrutoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDescontoPercentualInfo
            // 
            this.lblDescontoPercentualInfo.AutoSize = true;
            this.lblDescontoPercentualInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoPercentualInfo.Location = new System.Drawing.Point(1, 77);
            this.lblDescontoPercentualInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoPercentualInfo.Name = "lblDescontoPercentualInfo";
            this.lblDescontoPercentualInfo.Size = new System.Drawing.Size(120, 17);
            this.lblDescontoPercentualInfo.TabIndex = 4;
            this.lblDescontoPercentualInfo.Text = "Desconto:";
            this.lblDescontoPercentualInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPrecoTotalLiquidoInfo
            // 
            this.lblPrecoTotalLiquidoInfo.AutoSize = true;
            this.lblPrecoTotalLiquidoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoTotalLiquidoInfo.Location = new System.Drawing.Point(1, 96);
            this.lblPrecoTotalLiquidoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoTotalLiquidoInfo.Name = "lblPrecoTotalLiquidoInfo";
            this.lblPrecoTotalLiquidoInfo.Size = new System.Drawing.Size(120, 17);
            this.lblPrecoTotalLiquidoInfo.TabIndex = 5;
            this.lblPrecoTotalLiquidoInfo.Text = "Subtotal:";
            this.lblPrecoTotalLiquidoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblEstoqueAtual
            // 
            this.lblEstoqueAtual.AutoSize = true;
            this.lblEstoqueAtual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblEstoqueAtual.Location = new System.Drawing.Point(123, 1);
            this.lblEstoqueAtual.Margin = new System.Windows.Forms.Padding(1);
            this.lblEstoqueAtual.Name = "lblEstoqueAtual";
            this.lblEstoqueAtual.Size = new System.Drawing.Size(293, 17);
            this.lblEstoqueAtual.TabIndex = 6;
            this.lblEstoqueAtual.Text = "0,000";
            this.lblEstoqueAtual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDescontoMaximo
            // 
            this.lblDescontoMaximo.AutoSize = true;
            this.lblDescontoMaximo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoMaximo.Location = new System.Drawing.Point(123, 20);
            this.lblDescontoMaximo.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoMaximo.Name = "lblDescontoMaximo";
            this.lblDescontoMaximo.Size = new System.Drawing.Size(293, 17);
            this.lblDescontoMaximo.TabIndex = 7;
            this.lblDescontoMaximo.Text = "0,00";
            this.lblDescontoMaximo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPrecoVenda
            // 
            this.lblPrecoVenda.AutoSize = true;
            this.lblPrecoVenda.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoVenda.Location = new System.Drawing.Point(123, 39);
            this.lblPrecoVenda.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoVenda.Name = "lblPrecoVenda";
            this.lblPrecoVenda.Size = new System.Drawing.Size(293, 17);
            this.lblPrecoVenda.TabIndex = 8;
            this.lblPrecoVenda.Text = "0,000";
            this.lblPrecoVenda.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPrecoTotalBruto
            // 
            this.lblPrecoTotalBruto.AutoSize = true;
            this.lblPrecoTotalBruto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoTotalBruto.Location = new System.Drawing.Point(123, 58);
            this.lblPrecoTotalBruto.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoTotalBruto.Name = "lblPrecoTotalBruto";
            this.lblPrecoTotalBruto.Size = new System.Drawing.Size(293, 17);
            this.lblPrecoTotalBruto.TabIndex = 9;
            this.lblPrecoTotalBruto.Text = "0,00";
            this.lblPrecoTotalBruto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDescontoValorEPercentual
            // 
            this.lblDescontoValorEPercentual.AutoSize = true;
            this.lblDescontoValorEPercentual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoValorEPercentual.Location = new System.Drawing.Point(123, 77);
            this.lblDescontoValorEPercentual.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoValorEPercentual.Name = "lblDescontoValorEPercentual";
            this.lblDescontoValorEPercentual.Size = new System.Drawing.Size(293, 17);
            this.lblDescontoValorEPercentual.TabIndex = 10;
            this.lblDescontoValorEPercentual.Text = "0,00";
            this.lblDescontoValorEPercentual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPrecoTotalLiquido
            // 
            this.lblPrecoTotalLiquido.AutoSize = true;
            this.lblPrecoTotalLiquido.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPrecoTotalLiquido.Location = new System.Drawing.Point(123, 96);
            this.lblPrecoTotalLiquido.Margin = new System.Windows.Forms.Padding(1);
            this.lblPrecoTotalLiquido.Name = "lblPrecoTotalLiquido";
            this.lblPrecoTotalLiquido.Size = new System.Drawing.Size(293, 17);
            this.lblPrecoTotalLiquido.TabIndex = 11;
            this.lblPrecoTotalLiquido.Text = "0,00";
            this.lblPrecoTotalLiquido.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.groupInformacoes, 1, 1);
            this.pnlLayout.Controls.Add(this.lblProdutoDescricao, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlLayout1, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(698, 210);
            this.pnlLayout.TabIndex = 12;
            // 
            // FrmLancaItem
            // 
            this.ClientSize = new System.Drawing.Size(720, 320);
            this.Name = "FrmLancaItem";
            this.Title = "Lançamento de Produto";
            this.Shown += new System.EventHandler(this.FrmAtendimentoLancaItem_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmAtendimentoLancaItem_KeyDown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout1.ResumeLayout(false);
            this.pnlLayout1.PerformLayout();
            this.groupTipoDesconto.ResumeLayout(false);
            this.groupTipoDesconto.PerformLayout();
            this.pnlTipoDesconto.ResumeLayout(false);
            this.pnlTipoDesconto.PerformLayout();
            this.groupInformacoes.ResumeLayout(false);
            this.groupInformacoes.PerformLayout();
            this.pnlInformacoes.ResumeLayout(false);
            this.pnlInformacoes.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
