/*
 * Lets the operator apply a sale-level discount, typed either as a percentage or as an amount, to
 * the part of a sale's value that is open to discount. The static EfetuarDesconto loads the sale's
 * items and wholesale-price results, shows the dialog modally over the main form and returns the
 * confirmed amount. When the form is shown it splits the items into groups and derives
 * ValorTotalLivre (the negotiable base), the configured maximum discount and SubTotalMinimo, which
 * later handlers read. The discount, negotiable and subtotal boxes keep each other in step through
 * their Leave handlers. Confirming checks the subtotal and asks for supervisor authorization below
 * the minimum, and the chosen discount type is read from form preferences on load and written back
 * on closing.
 */
namespace PelnoDex.PDV.Forms.Venda
{
    using Veltatec.Base.Enums;
    using Veltatec.Base.Utils;
    using Veltatec.Business;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Util.Lib.Windows.Controls;
    using Veltatec.Win.UI.Utils;
    using PelnoDex.PDV.Business;
    using PelnoDex.PDV.Business.BusinessResult;
    using PelnoDex.PDV.Business.Operacoes.Venda;
    using PelnoDex.PDV.BusinessArgs;
    using PelnoDex.PDV.Config;
    using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
    using PelnoDex.PDV.Domain.Enums;
    using PelnoDex.PDV.Forms.Seguranca;
    using PelnoDex.PDV.Gui;
    using PelnoDex.PDV.Gui.Forms;
    using PelnoDex.PDV.Sistema;
    using PelnoDex.PDV.Utils;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using UIControlUtils = Veltatec.Win.UI.Utils.ControlUtils;

    public class FrmEfetuaDescontoVenda : FrmDialogConfirm
    {
        /// <summary>
        /// Key under which GravarTipoDesconto stores "$" or "%" in the form preferences and
        /// LerTipoDesconto reads it back.
        /// </summary>
        private const string TIPO_DESCONTO_SECTION = "TipoDesconto";

        #region ATTRIBUTES

        private TableLayoutPanel pnlLayout;
        private GroupBox groupInformacoes;
        private TableLayoutPanel pnlInformacoes;
        private Label lblDescontoValorEPercentualInfo;
        private Label lbLTotalVendaInfo;
        private Label lblDescontoMaximoInfo;
        private Label lblTotalValorLivreInfo;
        private Label lblTotalValorBloqueadoInfo;
        private Label lblValorBloqueado;
        private Label lblValorLivre;
        private Label lblDescontoMaximo;
        private Label lbLTotalVenda;
        private Label lblDescontoValorEPercentual;
        private Label lblDescontoInfo;
        private PTextBox txtDesconto;
        private TableLayoutPanel pnlLayout1;
        private GroupBox groupTipoDesconto;
        private FlowLayoutPanel pnlTipoDesconto;
        private RadioButton radioDescontoPercentual;
        private RadioButton radioDescontoValor;
        private PTextBox txtSubTotal;
        private Label lblSubTotalInfo;
        private Label lblValorNegociavelInfo;
        private PTextBox txtValorNegociavel;
        /// <summary>
        /// Used to parse and format the text box values, so numbers written to a field are read
        /// back with the same decimal separator.
        /// </summary>
        private readonly CultureInfo culture = CultureUtils.PT_BR;
        private IContainer components = null;

        #endregion

        #region METODOS ESTATICOS PUBLICOS

        /// <summary>
        /// Returns true only when the dialog closes with OK and a positive DescontoValor. A
        /// cancelled dialog leaves descontoValor at 0. The sale total combines the net item total
        /// with dynamic discount and the services value.
        /// </summary>
        public static bool EfetuarDesconto(VendaVO venda, out decimal descontoValor)
        {
            // An out parameter must be assigned before any return, and 0 is the result whenever no
            // discount is confirmed.
            descontoValor = 0;

            decimal totalVendaItemList = VendaBusiness.GetPrecoTotalLiquidoItensComDescontoDinamico(venda) + VendaBusiness.GetServicosValor(venda);

            var vendaItem = new VendaItemVW();

            // Only the listed item properties are requested. Every calculation in the dialog runs
            // over these item objects.
            IList<VendaItemVW> vendaItemList = VendaBusiness.GetVendaItens(venda, ExpressionList.New(
                 () => vendaItem.Preco
                , () => vendaItem.Quantidade
                , () => vendaItem.DescontoValor
                , () => vendaItem.DescontoPercentual
                , () => vendaItem.DescontoMaximoValor
                , () => vendaItem.DescontoMaximoPercentual
                , () => vendaItem.IsPromocaoAtiva
                , () => vendaItem.IsPermiteDescontoNaVenda
                , () => vendaItem.ProdutoId
                , () => vendaItem.Descricao
            ));
            // Items that refuse a sale-level discount. BtnConfirmar_Click compares their total
            // with SubTotalMinimo and lists them in its warning.
            VendaItemVW[] vendaItemSemPerrmiteDescontoNaVendaList = vendaItemList.Where(item => !item.IsPermiteDescontoNaVenda).ToArray();

            // Wholesale-price results. Their product ids keep items out of both discountable
            // groups, and their PrecoAtacadoTotal is added to the blocked value.
            IList<VendaItemComPrecoAtacadoResult> vendaItemComPrecoAtacadoList = VendaBusiness.GetVendaItemComPrecoAtacadoResultList(venda);

            using (var frmIdentificarCliente = new FrmEfetuaDescontoVenda(totalVendaItemList, vendaItemList, vendaItemSemPerrmiteDescontoNaVendaList, vendaItemComPrecoAtacadoList))
            {
                // DescontoValor is assigned only on the last path of BtnConfirmar_Click, so an OK
                // close from any other path still yields 0.
                if (frmIdentificarCliente.ShowDialog(PDV.Sistema.Global.FrmMain) == DialogResult.OK)
                {
                    descontoValor = frmIdentificarCliente.DescontoValor;
                }

                // Confirming with the subtotal equal to the total closes with OK without setting
                // DescontoValor, so it also returns false here.
                return descontoValor > 0;
            }
        }

        #endregion

        #region CONSTRUTORES

        /// <summary>
        /// Builds the designer controls first, then applies the runtime styling. The data
        /// constructor chains to this one.
        /// </summary>
        public FrmEfetuaDescontoVenda()
        {
            InitializeComponent();
            IniComponent();
        }

        /// <summary>
        /// Only stores the inputs in get-only properties. All calculation is deferred until Shown,
        /// which enumerates the three lists, so they must not be null.
        /// </summary>
        public FrmEfetuaDescontoVenda(decimal valorTotal, IList<VendaItemVW> vendaItemList, IList<VendaItemVW> vendaItemSemPerrmiteDescontoNaVendaList, IList<VendaItemComPrecoAtacadoResult> vendaItemComPrecoAtacadoList)
            : this()
        {
            ValorTotal = valorTotal;
            VendaItemList = vendaItemList;
            VendaItemSemPerrmiteDescontoNaVendaList = vendaItemSemPerrmiteDescontoNaVendaList;
            VendaItemComPrecoAtacadoList = vendaItemComPrecoAtacadoList;
        }

        #endregion

        #region METODOS PRIVADOS

        /// <summary>
        /// Computes the figures after the form is visible. Any exception closes the dialog.
        /// </summary>
        private void FrmEfetuaDescontoVenda_Shown(object sender, EventArgs e)
        {
            FrmDialogConfirm.GravarLogOperadorTask($"Acessou operação: EfetuarDesconto - FrmEfetuaDescontoVenda");

            try
            {
                // Repaints the already visible form before the calculations run.
                Update();

                double[] produtoPrecoAtacadoIds = VendaItemComPrecoAtacadoList.Select(x => x.ProdutoId).Distinct().ToArray();

                // Items that already carry an individual discount, are not in an active promotion,
                // allow a sale discount and have no wholesale price.
                VendaItemVW[] vendaItemListDescontoIndividual = VendaItemList.Where(
                    item => item.DescontoValor > 0
                    && !item.IsPromocaoAtiva
                    && item.IsPermiteDescontoNaVenda
                    && !produtoPrecoAtacadoIds.Contains(item.ProdutoId)
                ).ToArray();

                // The same filters with no individual discount, so each of these items contributes
                // its full value to the free base.
                VendaItemVW[] vendaItemListDescontoVenda = VendaItemList.Where(
                    item => item.DescontoValor <= 0
                    && !item.IsPromocaoAtiva
                    && item.IsPermiteDescontoNaVenda
                    && !produtoPrecoAtacadoIds.Contains(item.ProdutoId)
                ).ToArray();

                // Items in an active promotion or refusing a sale discount. Their full value
                // counts as blocked.
                VendaItemVW[] vendaItemComDescontoBloqueadoList = VendaItemList.Where(
                    item => item.IsPromocaoAtiva || !item.IsPermiteDescontoNaVenda
                ).ToArray();

                // Blocked value is made of three parts: what remains of individually discounted
                // items after their discount and remaining allowance, the full value of blocked
                // items, and the wholesale totals. Example: price 10, quantity 2, discount 3,
                // remaining allowance 2 gives 20 - 3 - 2 = 15 blocked.
                decimal valorTotalDescontoIndividualDisponivel =
                    vendaItemListDescontoIndividual.Sum(item => (item.Preco * item.Quantidade) - item.DescontoValor - item.DescontoMaximoValorRestante)
                    + vendaItemComDescontoBloqueadoList.Sum(item => (item.Preco * item.Quantidade))
                    + VendaItemComPrecoAtacadoList.Sum(item => item.PrecoAtacadoTotal);

                // Free value is the full value of eligible undiscounted items plus the discount
                // allowance still remaining on individually discounted items. In the example above
                // that item adds 2.
                ValorTotalLivre = vendaItemListDescontoVenda.Sum(item => (item.Preco * item.Quantidade))
                    + vendaItemListDescontoIndividual.Sum(item => item.DescontoMaximoValorRestante);

                // A negative sum is clamped so later percentage conversions start from zero rather
                // than a negative base.
                if (ValorTotalLivre <= 0)
                {
                    ValorTotalLivre = 0;
                }

                // The maximum discount amount is derived from the free value and the configured
                // DescontoMaximo, not from the whole sale total.
                decimal descontoMaximoValor = FinancialsUtils.GetRealValue(ValorTotalLivre, AppConfig.Venda.DescontoMaximo);

                // The percentage shown beside the maximum is expressed against ValorTotal, so it
                // can be smaller than the configured figure when part of the sale is blocked.
                decimal descontoMaximoPercentual = FinancialsUtils.GetPercentualValue(ValorTotal, descontoMaximoValor);

                // Lowest subtotal accepted without supervisor authorization. Example: total 100
                // with a maximum discount of 8 gives 92.
                SubTotalMinimo = MathUtils.RoundD(ValorTotal - descontoMaximoValor);

                lbLTotalVenda.Text = FormaterUtils.FormatNumber(ValorTotal);
                lblValorBloqueado.Text = FormaterUtils.FormatNumber(valorTotalDescontoIndividualDisponivel);
                lblValorLivre.Text = FormaterUtils.FormatNumber(ValorTotalLivre);
                lblDescontoMaximo.Text = "(" + FormaterUtils.FormatDecimalOrInteger(descontoMaximoPercentual, culture) + "%) " + FormaterUtils.FormatNumber(descontoMaximoValor);

                // Starting state: no discount, the subtotal equals the total and the negotiable
                // field equals the free value.
                txtSubTotal.Text = ValorTotal.ToString(culture);
                txtValorNegociavel.Text = ValorTotalLivre.ToString(culture);

                // The negotiable field is shown only when part of the total is not free. When it
                // is hidden, the label's height is added to the second row style of pnlLayout1.
                bool isVisible = ValorTotal != ValorTotalLivre;

                txtValorNegociavel.Visible = isVisible;
                lblValorNegociavelInfo.Visible = isVisible;

                if (!isVisible)
                {
                    pnlLayout1.RowStyles[1].Height += lblValorNegociavelInfo.Height;
                }
            }
            catch (Exception ex)
            {
                // Close without setting DialogResult ends ShowDialog with Cancel, so
                // EfetuarDesconto returns false.
                ShowError(ex);
                Close();
            }
        }

        private void IniComponent()
        {
            Title = "Desconto na Venda";

            ActiveControl = txtDesconto;

            // Keeps the current width as the minimum while leaving the height unrestricted.
            MinimumSize = new Size(Width, 0);

            // The designer font size is captured before pnlLayout gets the large font. Child
            // labels that inherit the panel font would otherwise grow with it, so the caption
            // labels are reset to this size below.
            float labelSize = lbLTotalVendaInfo.Font.Size;

            pnlLayout.Font = new Font(Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);

            UIControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            lbLTotalVendaInfo.Font = new Font(lbLTotalVendaInfo.Font.Name, labelSize, FontStyle.Regular);
            lblTotalValorBloqueadoInfo.Font = new Font(lblTotalValorBloqueadoInfo.Font.Name, labelSize, FontStyle.Regular);
            lblTotalValorLivreInfo.Font = new Font(lblTotalValorLivreInfo.Font.Name, labelSize, FontStyle.Regular);
            lblDescontoMaximoInfo.Font = new Font(lblDescontoMaximoInfo.Font.Name, labelSize, FontStyle.Regular);
            lblDescontoValorEPercentualInfo.Font = new Font(lblDescontoValorEPercentualInfo.Font.Name, labelSize, FontStyle.Regular);

            // The value labels keep the inherited large size and only switch to bold.
            lbLTotalVenda.Font = new Font(lbLTotalVenda.Font, FontStyle.Bold);
            lblValorBloqueado.Font = new Font(lblValorBloqueado.Font, FontStyle.Bold);
            lblValorLivre.Font = new Font(lblValorLivre.Font, FontStyle.Bold);
            lblDescontoMaximo.Font = new Font(lblDescontoMaximo.Font, FontStyle.Bold);
            lblDescontoValorEPercentual.Font = new Font(lblDescontoValorEPercentual.Font, FontStyle.Bold);

            // BtnConfirmar is not wired in this file's designer code, so its handler is attached
            // here.
            BtnConfirmar.Click += new EventHandler(BtnConfirmar_Click);
        }

        /// <summary>
        /// The base for every percentage conversion. It reads 0 while ValorTotalLivre is
        /// non-positive, including before Shown runs.
        /// </summary>
        private decimal GetTotalNegociavelValor()
        {
            return ValorTotalLivre > 0 ? ValorTotalLivre : 0;
        }

        /// <summary>
        /// Turns the discount field into an amount. Zero or negative input gives 0. In value mode
        /// the text is the amount itself; in percent mode it is applied to the negotiable base.
        /// </summary>
        private decimal GetDescontoValor()
        {
            decimal descontoValor = ConvertibleUtils.ToDecimal(txtDesconto.Text, culture);
            if (descontoValor <= 0)
            {
                return 0;
            }

            if (radioDescontoValor.Checked)
            {
                return descontoValor;
            }
            return FinancialsUtils.GetRealValue(GetTotalNegociavelValor(), descontoValor);
        }

        /// <summary>
        /// Percentage of the negotiable base that the amount represents, kept to 3 decimals. A zero
        /// amount returns 0 without calling the conversion.
        /// </summary>
        private decimal GetDescontoPercentual(decimal descontoValor)
        {
            if (descontoValor == 0)
            {
                return 0;
            }

            return FinancialsUtils.GetPercentualValue(GetTotalNegociavelValor(), descontoValor, 3);
        }

        /// <summary>
        /// Refreshes the information label from the discount field. A positive discount shows
        /// "(percent%) amount", and anything else shows only the formatted amount.
        /// </summary>
        private void RefreshFields()
        {
            decimal descontoValor = GetDescontoValor();

            if (descontoValor > 0)
            {
                decimal descontoPercentual = GetDescontoPercentual(descontoValor);

                lblDescontoValorEPercentual.Text = "(" + FormaterUtils.FormatDecimalOrInteger(descontoPercentual, culture) + "%) " + FormaterUtils.FormatNumber(descontoValor);
            }
            else
            {
                lblDescontoValorEPercentual.Text = FormaterUtils.FormatNumber(descontoValor);
            }
        }

        /// <summary>
        /// Recomputes the subtotal and negotiable fields from the typed discount. Example in value
        /// mode: total 100, negotiable base 40, discount 15 gives subtotal 85 and negotiable 25.
        /// Results below zero are written as "0". Nothing changes when there is no negotiable base.
        /// </summary>
        private void TxtDesconto_Leave(object sender, EventArgs e)
        {
            try
            {
                decimal totalNegociavel = GetTotalNegociavelValor();
                if (totalNegociavel <= 0)
                {
                    return;
                }

                decimal descontoValor;
                if (radioDescontoValor.Checked)
                {
                    descontoValor = ConvertibleUtils.ToDecimal(txtDesconto.Text, culture);
                }
                else
                {
                    descontoValor = FinancialsUtils.GetRealValue(totalNegociavel, ConvertibleUtils.ToDecimal(txtDesconto.Text, culture));
                }

                decimal subTotalValor = MathUtils.RoundD(ValorTotal - descontoValor);
                if (subTotalValor < 0)
                {
                    txtSubTotal.Text = "0";
                }
                else
                {
                    txtSubTotal.Text = subTotalValor.ToString(culture);
                }

                decimal valorNegociavel = MathUtils.RoundD(totalNegociavel - descontoValor);
                if (valorNegociavel < 0)
                {
                    txtValorNegociavel.Text = "0";
                }
                else
                {
                    txtValorNegociavel.Text = valorNegociavel.ToString(culture);
                }

                RefreshFields();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Works back from a typed negotiable value. Example in value mode: base 40, typed 30 gives
        /// discount 10 and subtotal 90. A value above the base resets only the discount field to
        /// "0" and leaves the subtotal as it was.
        /// </summary>
        private void TxtValorNegociavel_Leave(object sender, EventArgs e)
        {
            try
            {
                decimal totalNegociavel = GetTotalNegociavelValor();

                decimal valorNegociavel = ConvertibleUtils.ToDecimal(txtValorNegociavel.Text, culture);

                if (valorNegociavel > GetTotalNegociavelValor())
                {
                    txtDesconto.Text = "0";
                    return;
                }

                decimal descontoValor;
                if (radioDescontoValor.Checked)
                {
                    descontoValor = MathUtils.RoundD(totalNegociavel - valorNegociavel);

                    txtDesconto.Text = descontoValor.ToString(culture);
                }
                else
                {
                    descontoValor = totalNegociavel - valorNegociavel;

                    // In percent mode the discount field receives the percentage of the base,
                    // while the subtotal below still uses the amount.
                    txtDesconto.Text = FinancialsUtils.GetPercentualValue(totalNegociavel, descontoValor).ToString(culture);
                }

                txtSubTotal.Text = (ValorTotal - descontoValor).ToString(culture);

                RefreshFields();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Works back from a typed subtotal. The discount is capped at the negotiable base.
        /// Example: total 100, base 40, subtotal 50 gives 50, which is capped to 40 and leaves
        /// negotiable 0. The subtotal field itself keeps the typed value.
        /// </summary>
        private void TxtSubTotal_Leave(object sender, EventArgs e)
        {
            try
            {
                decimal subTotalValor = ConvertibleUtils.ToDecimal(txtSubTotal.Text, culture);

                // A subtotal above the total means no discount, so the discount and negotiable
                // fields are reset to their starting values.
                if (subTotalValor > ValorTotal)
                {
                    txtDesconto.Text = "0";
                    txtValorNegociavel.Text = ValorTotalLivre.ToString(culture);
                    return;
                }

                decimal descontoValor;
                if (radioDescontoValor.Checked)
                {
                    descontoValor = MathUtils.RoundD(ValorTotal - subTotalValor);

                    if (GetTotalNegociavelValor() - descontoValor < 0)
                    {
                        descontoValor = GetTotalNegociavelValor();
                    }

                    txtDesconto.Text = descontoValor.ToString(culture);
                }
                else
                {
                    descontoValor = ValorTotal - subTotalValor;

                    if (GetTotalNegociavelValor() - descontoValor < 0)
                    {
                        descontoValor = GetTotalNegociavelValor();
                    }

                    txtDesconto.Text = FinancialsUtils.GetPercentualValue(GetTotalNegociavelValor(), descontoValor).ToString(culture);
                }

                txtValorNegociavel.Text = (GetTotalNegociavelValor() - descontoValor).ToString(culture);

                RefreshFields();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Enter in the subtotal confirms the dialog. Suppressing the key press stops the Enter
        /// from also being processed by the text box.
        /// </summary>
        private void TxtSubTotal_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.Handled = e.SuppressKeyPress = true;
                    BtnConfirmar.PerformClick();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// The keypad multiply key flips between percentage and amount. Changing the radio raises
        /// RadioDescontoPercentual_CheckedChanged, which converts the typed number.
        /// </summary>
        private void FrmEfetuaDescontoVenda_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Multiply)
                {
                    e.SuppressKeyPress = true;

                    if (radioDescontoPercentual.Checked)
                    {
                        radioDescontoValor.Checked = true;
                    }
                    else
                    {
                        radioDescontoPercentual.Checked = true;
                    }

                    // Selecting the focused text lets the operator type over the converted value
                    // at once.
                    if (ActiveControl is PTextBox textBox)
                    {
                        textBox.SelectAll();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Attached only to the percent radio, but the two radios share a panel, so checking either
        /// one flips it and raises this handler. The existing number is converted to a percentage
        /// of the base when percent becomes checked, and to an amount otherwise. Zero or negative
        /// input is left untouched.
        /// </summary>
        private void RadioDescontoPercentual_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Takes both radios out of the tab order, so tabbing moves only between the text
                // boxes.
                radioDescontoPercentual.TabStop = false;
                radioDescontoValor.TabStop = false;

                decimal descontoValor = ConvertibleUtils.ToDecimal(txtDesconto.Text, culture);
                if (descontoValor <= 0)
                {
                    return;
                }

                decimal totalNegociavel = GetTotalNegociavelValor();
                if (radioDescontoPercentual.Checked)
                {
                    descontoValor = FinancialsUtils.GetPercentualValue(totalNegociavel, descontoValor);
                }
                else
                {
                    descontoValor = FinancialsUtils.GetRealValue(totalNegociavel, descontoValor);
                }
                if (descontoValor <= 0)
                {
                    return;
                }

                txtDesconto.Text = descontoValor.ToString(culture);

                RefreshFields();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Moving focus to the button first fires Leave on the text box being edited, so the fields
        /// are in step before they are read.
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                if (!BtnConfirmar.Focused)
                {
                    BtnConfirmar.Focus();
                }

                decimal subTotalValor = ConvertibleUtils.ToDecimal(txtSubTotal.Text, culture);
                // The subtotal must lie in (0, ValorTotal]. Anything else restores the no-discount
                // state and refocuses the subtotal.
                if (subTotalValor <= 0 || subTotalValor > ValorTotal)
                {
                    ShowWarning(MethodInfo.GetCurrentMethod(), "Subtotal '" + txtSubTotal.Text + "' inválido.");
                    txtDesconto.Text = "0";
                    txtSubTotal.Text = ValorTotal.ToString(culture);
                    txtSubTotal.Focus();
                    txtSubTotal.SelectAll();
                    return;
                }

                // No discount requested: closes with OK and leaves DescontoValor at 0.
                if (subTotalValor == ValorTotal)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }

                decimal descontoValor = GetDescontoValor();
                if (descontoValor < 0)
                {
                    ShowWarning(MethodInfo.GetCurrentMethod(), "Desconto '" + txtDesconto.Text + "' inválido.");
                    txtDesconto.Focus();
                    txtDesconto.SelectAll();
                    return;
                }

                // Only a subtotal below SubTotalMinimo needs further checks. A subtotal between
                // the minimum and the total is accepted directly.
                if (subTotalValor < SubTotalMinimo)
                {
                    decimal totalVendaItemSemPermiteDesconto = VendaItemSemPerrmiteDescontoNaVendaList.Sum(item => item.Preco * item.Quantidade);

                    // If items refusing a discount already reach the minimum, no authorization can
                    // help, so the items are listed and the dialog stays open.
                    if (totalVendaItemSemPermiteDesconto >= SubTotalMinimo)
                    {
                        var result = new StringBuilder();

                        result.AppendFormat("O valor total permitido ({0}) deve ser maior que o valor total de itens sem permissão para desconto ({1}) na venda.{2}",
                            FormaterUtils.FormatCurrency(SubTotalMinimo),
                            FormaterUtils.FormatCurrency(totalVendaItemSemPermiteDesconto),
                            NewLine()
                        );

                        result.AppendFormat("Não permite(m) desconto:{0}", NewLine());

                        foreach (VendaItemVW item in VendaItemSemPerrmiteDescontoNaVendaList)
                        {
                            result.AppendFormat("* {0} ({1});{2}", item.ProdutoId, FormaterUtils.FormatString(item.Descricao), NewLine());
                        }

                        ShowWarning(MethodInfo.GetCurrentMethod(), result.ToString());
                        txtDesconto.Focus();
                        txtDesconto.SelectAll();
                        return;
                    }
                    else
                    {
                        // The discount must stay strictly below the free value. A zero free value
                        // gets its own message.
                        if (descontoValor >= ValorTotalLivre)
                        {
                            if (ValorTotalLivre == 0)
                            {
                                ShowWarning(MethodInfo.GetCurrentMethod(), "Valor Negociável (" + FormaterUtils.FormatCurrency(ValorTotalLivre) + ") inválido.");
                            }
                            else
                            {
                                ShowWarning(MethodInfo.GetCurrentMethod(), "O Desconto (" + FormaterUtils.FormatCurrency(descontoValor) + ") deve ser menor que o Valor Negociável (" + FormaterUtils.FormatCurrency(ValorTotalLivre) + ").");
                            }

                            txtDesconto.Focus();
                            txtDesconto.SelectAll();
                            return;
                        }

                        // The percentage is computed against the negotiable base and passed to the
                        // supervisor check together with the discount-granting credential.
                        decimal descontoPercentual = FinancialsUtils.GetPercentualValue(GetTotalNegociavelValor(), descontoValor);

                        var autenticaSupervisorBusinessArgs = new AutenticaSupervisorBusinessArgs
                        {
                            Credencial = SupervisorCredencialEnum.AUTORIZAR_CONCEDER_DESCONTO,
                            PercentualDescontoConcedido = descontoPercentual
                        };

                        var message = new StringBuilder();
                        message.AppendFormat("Desconto {0} ({1}%) Excedido{2}", FormaterUtils.FormatCurrency(descontoValor), descontoPercentual, NewLine(2));
                        message.AppendFormat("Total da Venda: {0}{1}", FormaterUtils.FormatDecimal(ValorTotal), NewLine());
                        message.AppendFormat("Valor Negociável: {0}", FormaterUtils.FormatCurrency(GetTotalNegociavelValor()));

                        // When authorization is not granted, the subtotal is set back to
                        // SubTotalMinimo and TxtSubTotal_Leave recomputes the discount and
                        // negotiable fields from it.
                        if (!FrmAutenticaPessoa.AutenticarSupervisor(this, "Venda com Desconto", message.ToString(), autenticaSupervisorBusinessArgs))
                        {
                            txtSubTotal.Text = SubTotalMinimo.ToString(culture);
                            TxtSubTotal_Leave(txtSubTotal, e);
                            txtDesconto.Focus();
                            txtDesconto.SelectAll();
                            return;
                        }
                    }
                }

                // Reached only when the subtotal is at or above the minimum or a supervisor
                // authorized it. This is the value EfetuarDesconto returns.
                DescontoValor = descontoValor;

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// The preference is applied after the base load. Checking a radio here raises the
        /// CheckedChanged handler, which returns early while the discount field is still zero.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LerTipoDesconto();
        }

        /// <summary>
        /// The type is written on every close, including cancel and the error close from Shown.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            GravarTipoDesconto();
        }

        private void GravarTipoDesconto()
        {
            // "$" stands for the amount mode and "%" for percentage.
            var tipoDesconto = this.radioDescontoValor.Checked ? "$" : "%";
            AppConfig.FormPreferences
                .WriteValue(this, TIPO_DESCONTO_SECTION, tipoDesconto);
        }

        /// <summary>
        /// Defaults to "%". Any stored value other than "%" selects the amount mode.
        /// </summary>
        private void LerTipoDesconto()
        {
            var tipoDesconto = AppConfig.FormPreferences
                .ReadValue(this, TIPO_DESCONTO_SECTION, "%");

            if (tipoDesconto == "%")
            {
                this.radioDescontoPercentual.Checked = true;
            }
            else
            {
                this.radioDescontoValor.Checked = true;
            }
        }

        /// <summary>
        /// Keeps the dialog centred as its size changes, and any error while centring is ignored.
        /// </summary>
        private void FrmEfetuaDescontoVenda_Resize(object sender, EventArgs e)
        {
            try
            {
                PdvControlUtils.CenterForm(this);
            }
            catch
            {
                // SUPRIMIR ERRO
            }
        }

        #endregion        

        #region PROPRIEDADES
        
        /// <summary>
        /// Sale total supplied by the caller and fixed for the dialog's lifetime.
        /// </summary>
        private decimal ValorTotal { get; }

        /// <summary>
        /// Negotiable base set in Shown and clamped at zero there. It is 0 until Shown runs.
        /// </summary>
        private decimal ValorTotalLivre { get; set; }

        /// <summary>
        /// Set in Shown. Used to decide when authorization is needed and as the fallback subtotal
        /// after a refused authorization.
        /// </summary>
        private decimal SubTotalMinimo { get; set; }

        private IList<VendaItemVW> VendaItemList { get; }

        private IList<VendaItemVW> VendaItemSemPerrmiteDescontoNaVendaList { get; }

        private IList<VendaItemComPrecoAtacadoResult> VendaItemComPrecoAtacadoList { get; }

        /// <summary>
        /// Result read by EfetuarDesconto after the dialog closes. It is set only on an authorized
        /// or within-limit confirmation.
        /// </summary>
        private decimal DescontoValor { get; set; }

        #endregion

        /// <summary>
        /// Disposes the designer component container, if one exists, before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlLayout1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblValorNegociavelInfo = new System.Windows.Forms.Label();
            this.txtValorNegociavel = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtSubTotal = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblSubTotalInfo = new System.Windows.Forms.Label();
            this.txtDesconto = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblDescontoInfo = new System.Windows.Forms.Label();
            this.groupTipoDesconto = new System.Windows.Forms.GroupBox();
            this.pnlTipoDesconto = new System.Windows.Forms.FlowLayoutPanel();
            this.radioDescontoPercentual = new System.Windows.Forms.RadioButton();
            this.radioDescontoValor = new System.Windows.Forms.RadioButton();
            this.groupInformacoes = new System.Windows.Forms.GroupBox();
            this.pnlInformacoes = new System.Windows.Forms.TableLayoutPanel();
            this.lblDescontoValorEPercentualInfo = new System.Windows.Forms.Label();
            this.lbLTotalVendaInfo = new System.Windows.Forms.Label();
            this.lblDescontoMaximoInfo = new System.Windows.Forms.Label();
            this.lblTotalValorLivreInfo = new System.Windows.Forms.Label();
            this.lblTotalValorBloqueadoInfo = new System.Windows.Forms.Label();
            this.lblValorBloqueado = new System.Windows.Forms.Label();
            this.lblValorLivre = new System.Windows.Forms.Label();
            this.lblDescontoMaximo = new System.Windows.Forms.Label();
            this.lbLTotalVenda = new System.Windows.Forms.Label();
            this.lblDescontoValorEPercentual = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlLayout1.SuspendLayout();
            this.groupTipoDesconto.SuspendLayout();
            this.pnlTipoDesconto.SuspendLayout();
            this.groupInformacoes.SuspendLayout();
            this.pnlInformacoes.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(718, 289);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(718, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(718, 201);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 233);
            this.bottomBar.Size = new System.Drawing.Size(718, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.AutoSize = true;
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlLayout1, 0, 0);
            this.pnlLayout.Controls.Add(this.groupInformacoes, 1, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(698, 181);
            this.pnlLayout.TabIndex = 0;
            // 
            // pnlLayout1
            // 
            this.pnlLayout1.AutoSize = true;
            this.pnlLayout1.ColumnCount = 2;
            this.pnlLayout1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout1.Controls.Add(this.lblValorNegociavelInfo, 0, 3);
            this.pnlLayout1.Controls.Add(this.txtValorNegociavel, 1, 3);
            this.pnlLayout1.Controls.Add(this.txtSubTotal, 1, 4);
            this.pnlLayout1.Controls.Add(this.lblSubTotalInfo, 0, 4);
            this.pnlLayout1.Controls.Add(this.txtDesconto, 1, 2);
            this.pnlLayout1.Controls.Add(this.lblDescontoInfo, 0, 2);
            this.pnlLayout1.Controls.Add(this.groupTipoDesconto, 0, 0);
            this.pnlLayout1.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLayout1.Location = new System.Drawing.Point(0, 10);
            this.pnlLayout1.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.pnlLayout1.Name = "pnlLayout1";
            this.pnlLayout1.RowCount = 5;
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout1.Size = new System.Drawing.Size(245, 158);
            this.pnlLayout1.TabIndex = 1;
            // 
            // lblValorNegociavelInfo
            // 
            this.lblValorNegociavelInfo.AutoSize = true;
            this.lblValorNegociavelInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorNegociavelInfo.Location = new System.Drawing.Point(1, 97);
            this.lblValorNegociavelInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblValorNegociavelInfo.Name = "lblValorNegociavelInfo";
            this.lblValorNegociavelInfo.Size = new System.Drawing.Size(73, 29);
            this.lblValorNegociavelInfo.TabIndex = 2;
            this.lblValorNegociavelInfo.Text = "Negociável:";
            this.lblValorNegociavelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtValorNegociavel
            // 
            this.txtValorNegociavel.BorderColor = System.Drawing.Color.Silver;
            this.txtValorNegociavel.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtValorNegociavel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValorNegociavel.BorderWidth = 1;
            this.txtValorNegociavel.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValorNegociavel.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValorNegociavel.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValorNegociavel.DataType = Veltatec.Base.Enums.DataType.Numeric;
            this.txtValorNegociavel.Decimals = 2;
            this.txtValorNegociavel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtValorNegociavel.IsEnterTab = true;
            this.txtValorNegociavel.IsRequired = false;
            this.txtValorNegociavel.IsSelctAllOnEnter = true;
            this.txtValorNegociavel.Location = new System.Drawing.Point(78, 99);
            this.txtValorNegociavel.Name = "txtValorNegociavel";
            this.txtValorNegociavel.Size = new System.Drawing.Size(164, 25);
            this.txtValorNegociavel.TabIndex = 5;
            this.txtValorNegociavel.Text = "0,00";
            this.txtValorNegociavel.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValorNegociavel.TextMaxLength = 0;
            this.txtValorNegociavel.Leave += new System.EventHandler(this.TxtValorNegociavel_Leave);
            // 
            // txtSubTotal
            // 
            this.txtSubTotal.BorderColor = System.Drawing.Color.Silver;
            this.txtSubTotal.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtSubTotal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSubTotal.BorderWidth = 1;
            this.txtSubTotal.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtSubTotal.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtSubTotal.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtSubTotal.DataType = Veltatec.Base.Enums.DataType.Numeric;
            this.txtSubTotal.Decimals = 2;
            this.txtSubTotal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSubTotal.IsEnterTab = true;
            this.txtSubTotal.IsRequired = false;
            this.txtSubTotal.IsSelctAllOnEnter = true;
            this.txtSubTotal.Location = new System.Drawing.Point(78, 130);
            this.txtSubTotal.Name = "txtSubTotal";
            this.txtSubTotal.Size = new System.Drawing.Size(164, 25);
            this.txtSubTotal.TabIndex = 6;
            this.txtSubTotal.Text = "0,00";
            this.txtSubTotal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtSubTotal.TextMaxLength = 0;
            this.txtSubTotal.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtSubTotal_KeyDown);
            this.txtSubTotal.Leave += new System.EventHandler(this.TxtSubTotal_Leave);
            // 
            // lblSubTotalInfo
            // 
            this.lblSubTotalInfo.AutoSize = true;
            this.lblSubTotalInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSubTotalInfo.Location = new System.Drawing.Point(1, 128);
            this.lblSubTotalInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblSubTotalInfo.Name = "lblSubTotalInfo";
            this.lblSubTotalInfo.Size = new System.Drawing.Size(73, 29);
            this.lblSubTotalInfo.TabIndex = 3;
            this.lblSubTotalInfo.Text = "Subtotal:";
            this.lblSubTotalInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtDesconto
            // 
            this.txtDesconto.BorderColor = System.Drawing.Color.Silver;
            this.txtDesconto.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtDesconto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDesconto.BorderWidth = 1;
            this.txtDesconto.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtDesconto.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtDesconto.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtDesconto.DataType = Veltatec.Base.Enums.DataType.Numeric;
            this.txtDesconto.Decimals = 2;
            this.txtDesconto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDesconto.IsEnterTab = true;
            this.txtDesconto.IsRequired = false;
            this.txtDesconto.IsSelctAllOnEnter = true;
            this.txtDesconto.Location = new System.Drawing.Point(78, 68);
            this.txtDesconto.Name = "txtDesconto";
            this.txtDesconto.Size = new System.Drawing.Size(164, 25);
            this.txtDesconto.TabIndex = 4;
            this.txtDesconto.Text = "0,00";
            this.txtDesconto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtDesconto.TextMaxLength = 0;
            this.txtDesconto.Leave += new System.EventHandler(this.TxtDesconto_Leave);
            // 
            // lblDescontoInfo
            // 
            this.lblDescontoInfo.AutoSize = true;
            this.lblDescontoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoInfo.Location = new System.Drawing.Point(1, 66);
            this.lblDescontoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoInfo.Name = "lblDescontoInfo";
            this.lblDescontoInfo.Size = new System.Drawing.Size(73, 29);
            this.lblDescontoInfo.TabIndex = 1;
            this.lblDescontoInfo.Text = "Desconto:";
            this.lblDescontoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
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
            this.groupTipoDesconto.Size = new System.Drawing.Size(241, 63);
            this.groupTipoDesconto.TabIndex = 0;
            this.groupTipoDesconto.TabStop = false;
            this.groupTipoDesconto.Text = "Tipo de Desconto [*]";
            // 
            // pnlTipoDesconto
            // 
            this.pnlTipoDesconto.AutoSize = true;
            this.pnlTipoDesconto.Controls.Add(this.radioDescontoPercentual);
            this.pnlTipoDesconto.Controls.Add(this.radioDescontoValor);
            this.pnlTipoDesconto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTipoDesconto.Location = new System.Drawing.Point(10, 28);
            this.pnlTipoDesconto.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTipoDesconto.Name = "pnlTipoDesconto";
            this.pnlTipoDesconto.Size = new System.Drawing.Size(221, 25);
            this.pnlTipoDesconto.TabIndex = 1;
            // 
            // radioDescontoPercentual
            // 
            this.radioDescontoPercentual.AutoSize = true;
            this.radioDescontoPercentual.Location = new System.Drawing.Point(3, 3);
            this.radioDescontoPercentual.Name = "radioDescontoPercentual";
            this.radioDescontoPercentual.Size = new System.Drawing.Size(108, 19);
            this.radioDescontoPercentual.TabIndex = 0;
            this.radioDescontoPercentual.Text = "Percentual (%)";
            this.radioDescontoPercentual.UseVisualStyleBackColor = true;
            this.radioDescontoPercentual.CheckedChanged += new System.EventHandler(this.RadioDescontoPercentual_CheckedChanged);
            // 
            // radioDescontoValor
            // 
            this.radioDescontoValor.AutoSize = true;
            this.radioDescontoValor.Location = new System.Drawing.Point(117, 3);
            this.radioDescontoValor.Name = "radioDescontoValor";
            this.radioDescontoValor.Size = new System.Drawing.Size(73, 19);
            this.radioDescontoValor.TabIndex = 1;
            this.radioDescontoValor.Text = "Valor ($)";
            this.radioDescontoValor.UseVisualStyleBackColor = true;
            // 
            // groupInformacoes
            // 
            this.groupInformacoes.AutoSize = true;
            this.groupInformacoes.Controls.Add(this.pnlInformacoes);
            this.groupInformacoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupInformacoes.Location = new System.Drawing.Point(256, 11);
            this.groupInformacoes.Margin = new System.Windows.Forms.Padding(1);
            this.groupInformacoes.Name = "groupInformacoes";
            this.groupInformacoes.Padding = new System.Windows.Forms.Padding(10);
            this.groupInformacoes.Size = new System.Drawing.Size(441, 156);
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
            this.pnlInformacoes.Controls.Add(this.lblDescontoValorEPercentualInfo, 0, 4);
            this.pnlInformacoes.Controls.Add(this.lbLTotalVendaInfo, 0, 0);
            this.pnlInformacoes.Controls.Add(this.lblDescontoMaximoInfo, 0, 3);
            this.pnlInformacoes.Controls.Add(this.lblTotalValorLivreInfo, 0, 2);
            this.pnlInformacoes.Controls.Add(this.lblTotalValorBloqueadoInfo, 0, 1);
            this.pnlInformacoes.Controls.Add(this.lblValorBloqueado, 1, 1);
            this.pnlInformacoes.Controls.Add(this.lblValorLivre, 1, 2);
            this.pnlInformacoes.Controls.Add(this.lblDescontoMaximo, 1, 3);
            this.pnlInformacoes.Controls.Add(this.lbLTotalVenda, 1, 0);
            this.pnlInformacoes.Controls.Add(this.lblDescontoValorEPercentual, 1, 4);
            this.pnlInformacoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlInformacoes.Location = new System.Drawing.Point(10, 28);
            this.pnlInformacoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlInformacoes.Name = "pnlInformacoes";
            this.pnlInformacoes.RowCount = 6;
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlInformacoes.Size = new System.Drawing.Size(421, 118);
            this.pnlInformacoes.TabIndex = 6;
            // 
            // lblDescontoValorEPercentualInfo
            // 
            this.lblDescontoValorEPercentualInfo.AutoSize = true;
            this.lblDescontoValorEPercentualInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoValorEPercentualInfo.Location = new System.Drawing.Point(1, 69);
            this.lblDescontoValorEPercentualInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoValorEPercentualInfo.Name = "lblDescontoValorEPercentualInfo";
            this.lblDescontoValorEPercentualInfo.Size = new System.Drawing.Size(131, 15);
            this.lblDescontoValorEPercentualInfo.TabIndex = 4;
            this.lblDescontoValorEPercentualInfo.Text = "Desconto R$:";
            this.lblDescontoValorEPercentualInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbLTotalVendaInfo
            // 
            this.lbLTotalVendaInfo.AutoSize = true;
            this.lbLTotalVendaInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbLTotalVendaInfo.Location = new System.Drawing.Point(1, 1);
            this.lbLTotalVendaInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lbLTotalVendaInfo.Name = "lbLTotalVendaInfo";
            this.lbLTotalVendaInfo.Size = new System.Drawing.Size(131, 15);
            this.lbLTotalVendaInfo.TabIndex = 0;
            this.lbLTotalVendaInfo.Text = "Total Venda R$:";
            this.lbLTotalVendaInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDescontoMaximoInfo
            // 
            this.lblDescontoMaximoInfo.AutoSize = true;
            this.lblDescontoMaximoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoMaximoInfo.Location = new System.Drawing.Point(1, 52);
            this.lblDescontoMaximoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoMaximoInfo.Name = "lblDescontoMaximoInfo";
            this.lblDescontoMaximoInfo.Size = new System.Drawing.Size(131, 15);
            this.lblDescontoMaximoInfo.TabIndex = 3;
            this.lblDescontoMaximoInfo.Text = "Desconto Máximo R$:";
            this.lblDescontoMaximoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTotalValorLivreInfo
            // 
            this.lblTotalValorLivreInfo.AutoSize = true;
            this.lblTotalValorLivreInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalValorLivreInfo.Location = new System.Drawing.Point(1, 35);
            this.lblTotalValorLivreInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalValorLivreInfo.Name = "lblTotalValorLivreInfo";
            this.lblTotalValorLivreInfo.Size = new System.Drawing.Size(131, 15);
            this.lblTotalValorLivreInfo.TabIndex = 2;
            this.lblTotalValorLivreInfo.Text = "Valor Livre R$:";
            this.lblTotalValorLivreInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTotalValorBloqueadoInfo
            // 
            this.lblTotalValorBloqueadoInfo.AutoSize = true;
            this.lblTotalValorBloqueadoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalValorBloqueadoInfo.Location = new System.Drawing.Point(1, 18);
            this.lblTotalValorBloqueadoInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalValorBloqueadoInfo.Name = "lblTotalValorBloqueadoInfo";
            this.lblTotalValorBloqueadoInfo.Size = new System.Drawing.Size(131, 15);
            this.lblTotalValorBloqueadoInfo.TabIndex = 1;
            this.lblTotalValorBloqueadoInfo.Text = "Valor Bloqueado R$:";
            this.lblTotalValorBloqueadoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblValorBloqueado
            // 
            this.lblValorBloqueado.AutoSize = true;
            this.lblValorBloqueado.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorBloqueado.Location = new System.Drawing.Point(134, 18);
            this.lblValorBloqueado.Margin = new System.Windows.Forms.Padding(1);
            this.lblValorBloqueado.Name = "lblValorBloqueado";
            this.lblValorBloqueado.Size = new System.Drawing.Size(286, 15);
            this.lblValorBloqueado.TabIndex = 6;
            this.lblValorBloqueado.Text = "0,00";
            this.lblValorBloqueado.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblValorLivre
            // 
            this.lblValorLivre.AutoSize = true;
            this.lblValorLivre.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorLivre.Location = new System.Drawing.Point(134, 35);
            this.lblValorLivre.Margin = new System.Windows.Forms.Padding(1);
            this.lblValorLivre.Name = "lblValorLivre";
            this.lblValorLivre.Size = new System.Drawing.Size(286, 15);
            this.lblValorLivre.TabIndex = 7;
            this.lblValorLivre.Text = "0,00";
            this.lblValorLivre.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDescontoMaximo
            // 
            this.lblDescontoMaximo.AutoSize = true;
            this.lblDescontoMaximo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoMaximo.Location = new System.Drawing.Point(134, 52);
            this.lblDescontoMaximo.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoMaximo.Name = "lblDescontoMaximo";
            this.lblDescontoMaximo.Size = new System.Drawing.Size(286, 15);
            this.lblDescontoMaximo.TabIndex = 8;
            this.lblDescontoMaximo.Text = "0,00";
            this.lblDescontoMaximo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbLTotalVenda
            // 
            this.lbLTotalVenda.AutoSize = true;
            this.lbLTotalVenda.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbLTotalVenda.Location = new System.Drawing.Point(134, 1);
            this.lbLTotalVenda.Margin = new System.Windows.Forms.Padding(1);
            this.lbLTotalVenda.Name = "lbLTotalVenda";
            this.lbLTotalVenda.Size = new System.Drawing.Size(286, 15);
            this.lbLTotalVenda.TabIndex = 5;
            this.lbLTotalVenda.Text = "0,00";
            this.lbLTotalVenda.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDescontoValorEPercentual
            // 
            this.lblDescontoValorEPercentual.AutoSize = true;
            this.lblDescontoValorEPercentual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescontoValorEPercentual.Location = new System.Drawing.Point(134, 69);
            this.lblDescontoValorEPercentual.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescontoValorEPercentual.Name = "lblDescontoValorEPercentual";
            this.lblDescontoValorEPercentual.Size = new System.Drawing.Size(286, 15);
            this.lblDescontoValorEPercentual.TabIndex = 9;
            this.lblDescontoValorEPercentual.Text = "0,00";
            this.lblDescontoValorEPercentual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FrmEfetuaDescontoVenda
            // 
            this.ClientSize = new System.Drawing.Size(720, 291);
            this.Name = "FrmEfetuaDescontoVenda";
            this.Shown += new System.EventHandler(this.FrmEfetuaDescontoVenda_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmEfetuaDescontoVenda_KeyDown);
            this.Resize += new System.EventHandler(this.FrmEfetuaDescontoVenda_Resize);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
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
            this.ResumeLayout(false);

        }

        #endregion
    }
}
