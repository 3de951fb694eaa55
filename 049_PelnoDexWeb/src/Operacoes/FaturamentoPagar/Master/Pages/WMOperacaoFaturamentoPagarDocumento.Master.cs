/*
 * Drives a page template for entering a payable document: the user picks a payment method, cost
 * center, parcel count, value and dates, simulates the parcels into an unpersisted grid, may
 * change one parcel with the remainder spread over the later ones, and confirms to save everything
 * in one transaction. When FaturamentoPrimaryKey is set, the page instead shows an existing record
 * and its parcels with inputs disabled, and confirming only sets its IsConfirmado flag.
 * OnValidateForm stores the chosen payment method and cost center on properties that
 * btnConfirmar_Click reads when creating a new record. Content pages plug in through the public
 * events: BeginValidateForm and ValidateForm around the checks, LancarFaturamento before saving,
 * FillControls after loading, and OnLoadGrid while the grid is configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Collections.Specialized;
using PelnoDex.Domain.Entities.Operacao.Compra;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Operacoes.Financeiro;
using Ext.Net;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using Veltatec.Data;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages
{
    public partial class WMOperacaoFaturamentoPagarDocumento : PelnoDex.Web.UI.Entity.Master.Pages.WMGenericClass
    {
        /// <summary>
        /// Key of the operation that a newly created record is attached to; btnConfirmar_Click
        /// loads that operation inside its transaction.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// When not null, the page works on this existing record: AfterLoadGrid loads it with
        /// inputs disabled, and confirming skips validation and only sets IsConfirmado.
        /// </summary>
        public string FaturamentoPrimaryKey { get; set; }
        public string PreVendaPrimaryKey { get; set; }

        /// <summary>
        /// When true, a newly created record is saved already confirmed.
        /// </summary>
        public bool IsConfirmar { get; set; }
        /// <summary>
        /// When true, AfterLoadGrid leaves the payment method, cost center, parcel count and value
        /// fields unfilled, but it still loads the grid and raises FillControls.
        /// </summary>
        public bool IsConsultar { get; set; }
        public OperacaoVO Operacao { get; set; }
        public decimal? ValorTotal { get; set; }
        /// <summary>
        /// ID of a button in the parent window; after a successful confirm, the parent control is
        /// hidden and this button is clicked instead of the parent control being destroyed.
        /// </summary>
        public string ParentButton { get; set; }

        public PButton BtnAlterar { get; set; }
        /// <summary>
        /// Set by OnValidateForm from the search field and read by btnConfirmar_Click and
        /// SimularParcelas, so it is only current after validation has run.
        /// </summary>
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        public NameValueCollection Parametros { get; set; }
        /// <summary>
        /// Parcel value editor used by row selection and btnAlterar_Click; it is a settable
        /// property rather than a designer control, so the host must assign it before a row is
        /// selected or Alterar is pressed.
        /// </summary>
        public PTextBox TxtValorParcela { get; set; }

        public event Action<OperacaoFaturamentoPagarVO> FillControls;
        public event Action PrepareControls;
        public event Action<OperacaoFaturamentoPagarParcelaVO> GridParcelasRowSelect;
        /// <summary>
        /// Raised at the end of OnValidateForm with its result ignored, so a handler can only block
        /// validation by throwing.
        /// </summary>
        public event Func<bool> ValidateForm;
        /// <summary>
        /// Receives the entered value by reference before any check runs, so a handler can change
        /// the value that is validated and later saved.
        /// </summary>
        public event BeginValidateFormDelegate BeginValidateForm;
        public event Action<OperacaoFaturamentoPagarParcelaVO> AlterarParcelaClick;
        /// <summary>
        /// Called inside the open transaction, before the new record is saved, with the manager,
        /// the unsaved record and the grid parcels; its return value is ignored.
        /// </summary>
        public event Func<IEntityManager, OperacaoFaturamentoPagarVO, List<OperacaoFaturamentoPagarParcelaVO>, bool> LancarFaturamento;
        public event PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.LoadGridEventHandler OnLoadGrid;

        /// <summary>
        /// The grid's FatherEntityInstance is assigned before base.OnInit runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //seta a verificação para o grid de parcelas
            GridParcelas.FatherEntityInstance = new OperacaoFaturamentoPagarVO();
            base.OnInit(e);
            // A copy of the controls is iterated, so the loop does not depend on
            // contentAlterarGrid's collection changing while controls are handed to the info
            // panel.
            System.Collections.IList controls = contentAlterarGrid.Controls.ToArrayList();
            foreach (System.Web.UI.Control c in controls)
            {
                // Literal markup between tags is skipped; only real controls are moved into the
                // parcel info panel.
                if (c is System.Web.UI.LiteralControl) { continue; }
                PnlInfoParcelas.ContentControls.Add(c);
            }
            //adiciona botão alterar no painel de informações da parcela
            BtnAlterar = new PFormButton() { ID = "BtnAlterar", Text = "Alterar", IconCls = "css-class-icon-editar" };

            PnlInfoParcelas.ContentControls.Add(BtnAlterar);
        }

        /// <summary>
        /// Handles a completed payment method search: it sets whether the parcel count is editable,
        /// then proposes a first due date taken from a trial split.
        /// </summary>
        private void TxtFormaPagamento_SearchComplete(IEntity obj)
        {
            try
            {
                FinanceiroFormaPagamentoVO formaPagamento = (FinanceiroFormaPagamentoVO)obj;
                if (formaPagamento != null)
                {
                    // Payment methods with UsaMaxParcelas let the user type the count, which
                    // OnValidateForm later caps at QuantidadeParcelas; other methods force their
                    // fixed count.
                    if (formaPagamento.UsaMaxParcelas)
                    {
                        txtParcelas.ReadOnly = false;
                    }
                    else
                    {
                        txtParcelas.ReadOnly = true;
                        txtParcelas.Text = formaPagamento.QuantidadeParcelas.FormatInteger();
                    }
                }
                int? quantParcelas = this.txtParcelas.GetIntegerValue();
                // A count of zero is passed as null rather than zero.
                quantParcelas = quantParcelas == 0 ? null : quantParcelas;


                // A zero value is used because only the due date of the first generated parcel is
                // needed here, not any amounts.
                var parcelas = FinanceiroBusiness.GetParcelasGeneric(
                     formaPagamento: formaPagamento,
                     valor: 0,
                     dataEmissao: DateTime.Now,
                     quantidadeParcelas: quantParcelas
                   );

                // If no parcels are returned, First throws; that exception, like any other here,
                // is shown as an application error.
                this.txtDataPrimeiroVencimento.SetTextValue(parcelas.First().Vencimento);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region Events Handlers

        /// <summary>
        /// Fills the page from a stored record, but only when a key is given and only on the first
        /// request, so postbacks keep the user's current grid and fields.
        /// </summary>
        private void AfterLoadGrid(PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
        {
            if (FaturamentoPrimaryKey != null)
            {
                if (!IsPostBack)
                {
                    // Editing of an existing record is blocked: the data panel, the simulate
                    // button, the parcel panel and the Alterar button are all disabled.
                    ControlUtils.HabilitaTodosOsCamposNoContainer(PnlDados, false);
                    btnSimular.Disabled = true;
                    ControlUtils.HabilitaTodosOsCamposNoContainer(PnlInfoParcelas, false);
                    if (BtnAlterar != null)
                    {
                        BtnAlterar.Disabled = true;
                    }
                    OperacaoFaturamentoPagarVO operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                    operacaoFaturamento = operacaoFaturamento.GetEntityByCriteria(ExpressionList.New(() => operacaoFaturamento), DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));
                    if (!IsConsultar)
                    {
                        TxtFormaPagamento.SearchEntity(operacaoFaturamento.FormaPagamento);
                        txtCentroCusto.SearchEntity(operacaoFaturamento.CentroCusto);
                        txtParcelas.SetTextValue(operacaoFaturamento.QtdParcelas);
                        txtValor.SetTextValue(operacaoFaturamento.ValorFatura);
                    }
                    OperacaoFaturamentoPagarParcelaVO operacaoFaturamentoParcela = new OperacaoFaturamentoPagarParcelaVO();
                    // Parcels are filtered by the record id and also by its operation and company
                    // ids, so every loaded parcel belongs to the same operation and company.
                    IList<OperacaoFaturamentoPagarParcelaVO> parcelas = operacaoFaturamentoParcela.GetAll(ExpressionList.New(() => operacaoFaturamentoParcela),
                                DetachedCriteria.New(() => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Id == operacaoFaturamento.Id,
                                                     () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Id == operacaoFaturamento.Operacao.Id,
                                                     () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Empresa.Id == operacaoFaturamento.Operacao.Empresa.Id));
                    GridParcelas.ClearData();
                    foreach (OperacaoFaturamentoPagarParcelaVO p in parcelas)
                    {
                        // Each grid row is keyed by the parcel's Id, formatted as an integer.
                        GridParcelas.AddGrid(p.Id.FormatInteger(), p);
                    }
                    // Raised without a null check, so a page that loads an existing record must
                    // subscribe to FillControls.
                    FillControls(operacaoFaturamento);
                }
            }
        }

        /// <summary>
        /// Copies the selected parcel's value and due date into the edit fields, focuses the date
        /// for quick editing, then notifies subscribers with the same parcel.
        /// </summary>
        protected void GridParcelas_RowSelect(object sender, DirectEventArgs e)
        {
            OperacaoFaturamentoPagarParcelaVO parcela = GridParcelas.GetSelectedSerializedEntity<OperacaoFaturamentoPagarParcelaVO>();
            TxtValorParcela.SetTextValue(parcela.Valor);
            txtDataVencimentoParcela.SetTextValue(parcela.Vencimento);
            ControlUtils.Call(txtDataVencimentoParcela.SetFocusSelect());

            if (GridParcelasRowSelect != null)
            {
                GridParcelasRowSelect(parcela);
            }
        }

        /// <summary>
        /// Changes the selected parcel's value and due date and spreads what remains of the grid
        /// total evenly over the parcels after it, so the grid total stays unchanged.
        /// </summary>
        private void btnAlterar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridParcelas.GetSelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                // The row id text is reduced to its digits and later compared with each parcel's
                // formatted Parcela number and used as the dictionary key.
                string selectedId = StringUtils.OnlyNumericChars(GridParcelas.GetSelectedId);
                DateTime? vencimentoParcela = txtDataVencimentoParcela.GetDateTime();
                if (!vencimentoParcela.HasValue)
                {
                    throw new Exception("A data de vencimento não pode ser vazia.");
                }
                decimal valorParcela = this.TxtValorParcela.GetDecimalValue();

                //buscar parcelas da tela
                List<OperacaoFaturamentoPagarParcelaVO> parcelas = GridParcelas.GetEntityList<OperacaoFaturamentoPagarParcelaVO>();

                //verificar se não sobrará para as outras parcelas
                decimal totalPago = parcelas.Sum(parcela => parcela.Valor);
                // The values of earlier-numbered parcels plus the new value may not exceed the
                // grid total, otherwise nothing would be left for the later parcels.
                decimal valorJaPago = parcelas.Where(x => x.Parcela < selectedId.ToInteger()).Sum(parcela => parcela.Valor);
                valorJaPago += valorParcela;
                if (valorJaPago > totalPago)
                {
                    throw new Exception("O valor da parcela não pode exceder o total do montande lançado.");
                }

                Dictionary<string, OperacaoFaturamentoPagarParcelaVO> parcelasEditadas = new Dictionary<string, OperacaoFaturamentoPagarParcelaVO>();
                // subtrair is what remains for the later parcels, parcelar the even share each
                // receives, totalParcelado the running sum of parcels already visited, and
                // arredondar the cent leftover from rounding down.
                decimal subtrair = 0, parcelar = 0, totalParcelado = 0, arredondar = 0;
                // indiceMaximo stays null until the selected parcel is reached, and a comparison
                // with a null int is false, so parcels before the selected one keep their values.
                int? indiceMaximo = null;
                int indice = 0;
                foreach (OperacaoFaturamentoPagarParcelaVO parcela in parcelas)
                {
                    indice++;
                    if (parcela.Parcela.FormatInteger() == selectedId)
                    {
                        parcela.Valor = valorParcela;
                        parcela.Vencimento = vencimentoParcela.ToDateTime();
                        indiceMaximo = parcela.Parcela;

                        // Example: three parcels of 100 (total 300), first set to 100.01: subtrair
                        // = 300 - 0 - 100.01 = 199.99 and, with two later parcels, parcelar =
                        // 99.995 rounded down to 99.99.
                        subtrair = totalPago - totalParcelado - valorParcela;
                        arredondar = subtrair;
                        if (subtrair >= 0)
                        {
                            // indice is the 1-based list position, so Count - indice is the number
                            // of parcels after the selected one; when it is the last parcel,
                            // parcelar stays 0.
                            if (parcelas.Count - indice > 0)
                            {
                                parcelar = (decimal)((subtrair / (parcelas.Count - indice)).RoundDown(2));
                                if (parcelar <= 0)
                                {
                                    throw new Exception("Não é possível alterar para um valor que deixe outras parcelas com valor zero.");
                                }
                            }
                        }
                        parcelasEditadas.AddOverride(parcela.Parcela.FormatInteger(), parcela);
                    }
                    // The selected parcel is not touched here because its number equals
                    // indiceMaximo; only parcels numbered after it receive the even share.
                    if (parcela.Parcela > indiceMaximo)
                    {
                        parcela.Valor = parcelar;
                        arredondar -= parcela.Valor;
                        parcelasEditadas.AddOverride(parcela.Parcela.FormatInteger(), parcela);
                    }

                    totalParcelado += parcela.Valor;
                }
                // Continuing the example, arredondar = 199.99 - 99.99 - 99.99 = 0.01 goes to the
                // last parcel, giving 100.01 + 99.99 + 100.00 = 300. When the selected parcel is
                // itself last, the whole difference goes back onto it.
                if (arredondar != 0)
                {
                    OperacaoFaturamentoPagarParcelaVO ultimaParcela = parcelas.Last();
                    ultimaParcela.Valor += arredondar;
                    if (ultimaParcela.Valor <= 0)
                    {
                        throw new Exception("Não é possível alterar para um valor que deixe outras parcelas com valor zero.");
                    }
                    parcelasEditadas.AddOverride(ultimaParcela.Parcela.FormatInteger(), ultimaParcela);
                }
                if (AlterarParcelaClick != null)
                {
                    // Subscribers receive only the selected parcel, even when later parcels were
                    // also rewritten.
                    AlterarParcelaClick.Invoke(parcelasEditadas[selectedId]);
                }
                //atualizar o grid
                foreach (var add in parcelasEditadas)
                {
                    // Only the rows that changed are rewritten, matched by each parcel's
                    // PrimaryKey.
                    GridParcelas.UpdateGrid(add.Value.PrimaryKey, add.Value);
                }
                // The edited row is selected again and the selection then moves on to the next
                // row.
                ControlUtils.Call(ExtHelper.SelectById(GridParcelas.RowSelModel, parcelasEditadas[selectedId].PrimaryKey));
                GridParcelas.RowSelModel.SelectNext();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Repeats the editable-count rule of the search handler when the field loses focus,
        /// without proposing a due date.
        /// </summary>
        private void txtFormaPagamento_Blur(object sender, DirectEventArgs e)
        {
            FinanceiroFormaPagamentoVO formaPagamento = TxtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();
            if (formaPagamento != null)
            {
                if (formaPagamento.UsaMaxParcelas)
                {
                    txtParcelas.ReadOnly = false;
                }
                else
                {
                    txtParcelas.ReadOnly = true;
                    txtParcelas.Text = formaPagamento.QuantidadeParcelas.FormatInteger();
                }
            }
        }
        /// <summary>
        /// Runs the form checks in a fixed order and throws at the first failure, focusing the
        /// related field; callers show the message.
        /// </summary>
        private void OnValidateForm(out decimal valor)
        {
            try
            {
                FormaPagamento = TxtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();
                CentroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                valor = txtValor.GetDecimalValue();
                // An empty count becomes 0, which the later check rejects.
                int parcelas = StringUtils.IsEmpty(this.txtParcelas.Text) ? 0 : txtParcelas.GetIntegerValue();
                if (BeginValidateForm != null)
                {
                    BeginValidateForm(ref valor);
                }
                // The payment method and cost center checks come first because later checks read
                // FormaPagamento's limits.
                if (FormaPagamento == null)
                {
                    TxtFormaPagamento.Focus();

                    throw new Exception("É necessário selecionar uma forma de pagamento.");
                }
                if (CentroCusto == null)
                {
                    txtCentroCusto.Focus();
                    throw new Exception("É necessário selecionar um centro de custo.");
                }
                if (FormaPagamento.UsaMaxParcelas)
                {
                    int parcela = txtParcelas.GetIntegerValue();
                    if (parcela > FormaPagamento.QuantidadeParcelas)
                    {
                        txtParcelas.Focus();
                        throw new Exception(string.Format("Você não pode adicionar mais que {0} parcelas!", FormaPagamento.QuantidadeParcelas));
                    }
                }
                if (parcelas == 0)
                {
                    txtValor.Focus();
                    throw new Exception("A quantidade de parcelas deve ser maior que zero.");
                }
                if (valor <= 0)
                {
                    txtValor.Focus();
                    throw new Exception("O valor deve ser maio que zero.");
                }
                if (FormaPagamento.ValorMinimoParcela > 0)
                {
                    // Example: value 100 over 3 parcels gives about 33.33 each, so a method with a
                    // minimum of 40 per parcel is rejected.
                    decimal temp = valor / parcelas;
                    if (temp < FormaPagamento.ValorMinimoParcela)
                    {
                        txtValor.Focus();
                        throw new Exception(string.Format("O valor mínimo por parcela é de {0}!", FormaPagamento.ValorMinimoParcela.FormatDecimal()));

                    }
                }

                if (ValidateForm != null)
                {
                    ValidateForm();
                }
            }
            catch
            {
                // Any failure clears the grid before rethrowing, so no earlier simulation remains
                // on screen to be confirmed.
                GridParcelas.ClearData();
                throw;
            }
        }

        /// <summary>
        /// Saves the document: for a new record it validates, builds the header from the form and
        /// saves it with the grid parcels; for an existing one it only marks it confirmed. Errors
        /// are shown in a message box and keep the window open.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                decimal valor = 0;
                if (FaturamentoPrimaryKey == null)
                {
                    OnValidateForm(out valor);
                }

                //pegando o grid
                List<OperacaoFaturamentoPagarParcelaVO> parcelas = GridParcelas.GetEntityList<OperacaoFaturamentoPagarParcelaVO>();

                // The saved parcels are the grid rows, so a simulation (or a loaded record) must
                // be present before confirming.
                if (parcelas == null || parcelas.Count == 0)
                {
                    txtValor.Focus();
                    throw new Exception("A quantidade de parcelas deve ser maior que zero.");
                }


                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();
                        if (FaturamentoPrimaryKey != null)
                        {
                            OperacaoFaturamentoPagarVO operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                            operacaoFaturamento = operacaoFaturamento.GetEntityByCriteria(ExpressionList.New(() => operacaoFaturamento), DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));

                            operacaoFaturamento.IsConfirmado = true;

                            // Only the IsConfirmado property is passed to Save for an existing
                            // record, with no other change made to it.
                            manager.Save(operacaoFaturamento, () => operacaoFaturamento.IsConfirmado);
                        }
                        else
                        {
                            DateTime? faturamento = DateTime.Now;
                            // The emission date defaults to now; a user preference allows the
                            // typed emission date to be used instead, when it is filled.
                            if (PreferenciaUsuarioAtendimentoBusiness.IsDefinirDataEmissaoImportacaoFaturamento(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(this.Page)))
                            {
                                DateTime? emissao = this.txtDataEmissao.GetDateTime();
                                faturamento = emissao.HasValue ? emissao : faturamento;
                            }

                            decimal valorPago = valor;


                            //Adicionando Faturamento
                            OperacaoVO operacao = new OperacaoVO();
                            // The operation is loaded through the same manager, so it takes part
                            // in the open transaction.
                            operacao = EntityUtils.GetEntityByCriteria(manager, operacao, ExpressionList.New(() => operacao),
                                                                      DetachedCriteria.NewFromKeys(operacao, OperacaoPrimaryKey));


                            OperacaoFaturamentoPagarVO operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                            operacaoFaturamento.Operacao = operacao;
                            operacaoFaturamento.FormaPagamento = this.FormaPagamento;
                            operacaoFaturamento.CentroCusto = CentroCusto;
                            // The parcel count saved is the number of grid rows, not the value
                            // typed in the count field.
                            operacaoFaturamento.QtdParcelas = parcelas.Count;
                            operacaoFaturamento.ValorPago = valorPago;
                            operacaoFaturamento.ValorFatura = valor;
                            operacaoFaturamento.Emissao = faturamento;
                            if (LancarFaturamento != null)
                            {
                                LancarFaturamento(manager, operacaoFaturamento, parcelas);
                            }

                            if (IsConfirmar)
                            {
                                operacaoFaturamento.IsConfirmado = true;
                            }

                            // The header is saved before the loop so that each parcel can
                            // reference it.
                            manager.Save(operacaoFaturamento);

                            foreach (OperacaoFaturamentoPagarParcelaVO parcela in parcelas)
                            {
                                parcela.OperacaoFaturamentoPagar = operacaoFaturamento;
                                manager.Save(parcela);
                            }
                        }
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure, including one from a LancarFaturamento handler, rolls back
                        // every save of this request before the error reaches the outer message
                        // box.
                        manager.RollbackTransaction();
                        throw;
                    }
                }
                // With a parent button, the parent control is hidden and that button is clicked;
                // otherwise the parent control is destroyed.
                if (ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetHideParentControl(""));
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                }
                else
                {
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }

        }

        /// <summary>
        /// After simulating, the first parcel is selected.
        /// </summary>
        protected void btnSimular_Click(object sender, DirectEventArgs e)
        {
            this.SimularParcelas();
            GridParcelas.RowSelModel.SelectFirstRow();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the form, then rebuilds the grid from the split returned by
        /// FinanceiroBusiness.GetParcelasGeneric using the entered value, count and first due date;
        /// a failure is shown in a message box.
        /// </summary>
        protected void SimularParcelas()
        {
            try
            {
                decimal valor = 0;
                OnValidateForm(out valor);
                // An empty count is passed as -1.
                int quantParcelas = this.txtParcelas.IsEmpty ? -1 : this.txtParcelas.GetIntegerValue();
                DateTime? vencimentoPrimeiraParcela = this.txtDataPrimeiroVencimento.GetDateTime();
                GridParcelas.ClearData();
                int numParcela = 1;
                var parcelas = FinanceiroBusiness.GetParcelasGeneric(
                     formaPagamento: this.FormaPagamento,
                     valor: valor,
                     dataEmissao: DateTime.Now,
                     quantidadeParcelas: quantParcelas,
                     dataPrimeiroVencimento: vencimentoPrimeiraParcela
                   );
                foreach (var p in parcelas)
                {
                    OperacaoFaturamentoPagarParcelaVO parcela = new OperacaoFaturamentoPagarParcelaVO();
                    // Simulated parcels are numbered 1, 2, 3… in Id and in the grid row key.
                    parcela.Id = numParcela;
                    // Every simulated parcel takes its emission date from the emission field.
                    parcela.Emissao = txtDataEmissao.GetDateTime();
                    parcela.Vencimento = p.Vencimento;
                    parcela.Valor = p.Valor;
                    GridParcelas.AddGrid(Convert.ToString(numParcela), parcela);
                    numParcela++;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Configures the parcel grid: it links the rows to their parent record and shows two
        /// columns, due date and value, then lets subscribers add their own settings.
        /// </summary>
        protected void LoadGrid(PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
        {
            OperacaoFaturamentoPagarParcelaVO entityInstance = new OperacaoFaturamentoPagarParcelaVO();
            GridParcelas.SetFatherDataColumn(() => entityInstance.OperacaoFaturamentoPagar);
            args.Configure.Title = "Parcela de Documento";
            args.Configure.EntityInstance = entityInstance;
            args.Configure.FatherEntityInstance = new OperacaoFaturamentoPagarVO();
            args.Configure.HasColumnModel = true;
            // IsInitialLoaded is set to false before the columns are added.
            args.Configure.IsInitialLoaded = false;
            // Both columns are set as not sortable.
            ControlUtils.AddColumn(args.Configure, () => entityInstance.Vencimento, new ColumnMetaData() { Sortable = false, Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entityInstance.Valor, new ColumnMetaData() { Sortable = false, Renderer = new DoubleRenderer() });

            //binding de eventos de carregamento
            if (OnLoadGrid != null)
            {
                // Raised last, so subscribers see the base configuration and can extend it.
                OnLoadGrid(args);
            }
        }

        #endregion

        /// <summary>
        /// Gives the master page typed as WMGenericBase; the cast throws if the actual master is of
        /// another type.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master;
            }
        }
    }
}
