/*
 * Runs a master page where a receivables billing for an operation is split into installments,
 * which can be simulated, edited and confirmed. Page_Load decrypts the query-string parameters:
 * operation key, total value, an optional existing billing key and an optional parent button. With
 * a billing key, AfterLoadGrid shows the saved billing and its installments read-only on the first
 * request, and Confirmar only flags it as confirmed. Without one, the user simulates installments
 * through FinanceiroBusiness, may change due dates, and Confirmar validates the form and then
 * saves the billing plus every grid row in one transaction. Content pages take part through the
 * public events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro;

using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Master.Pages;

using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber.Master.Pages
{
    public partial class WMOperacaoFaturamentoReceberDocumento : WMGenericClass
    {
        #region Properties

        /// <summary>
        /// Decrypted from the "Operacao" parameter on every load; when a new billing is confirmed,
        /// it is the key used to load the OperacaoVO the billing belongs to.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// A non-null value puts the page in existing-billing mode: inputs are disabled, validation
        /// is skipped and Confirmar only updates IsConfirmado. Null means a new billing is being
        /// built.
        /// </summary>
        public string FaturamentoPrimaryKey { get; set; }
        public string PreVendaPrimaryKey { get; set; }
        /// <summary>
        /// When true at confirm time, a newly created billing is saved with IsConfirmado already
        /// set; it is not read in existing-billing mode.
        /// </summary>
        public bool IsConfirmar { get; set; }
        public OperacaoVO Operacao { get; set; }
        /// <summary>
        /// Upper bound for the value typed in txtValor and the cap applied to ValorFatura. It is
        /// parsed from the decrypted "ValorTotal" parameter with ToDecimalPTBR.
        /// </summary>
        public decimal ValorTotal { get; set; }
        /// <summary>
        /// Decrypted id handed to ControlUtils so that closing this page also clicks that button on
        /// the parent.
        /// </summary>
        public string ParentButton { get; set; }
        /// <summary>
        /// Set only inside OnValidateForm, so SimularParcelas and the new-billing save both read
        /// the payment form validated in the same request.
        /// </summary>
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }
        public NameValueCollection Parametros { get; set; }
        /// <summary>
        /// Built in code during OnInit and not in markup, so it exists before Page_Load attaches
        /// its DirectClick handler.
        /// </summary>
        public PFormButton BtnAlterar { get; set; }
        #endregion

        #region Delegates

        /// <summary>
        /// Raised from AfterLoadGrid with the loaded billing and without a null check, so a
        /// subscriber is required whenever FaturamentoKeys is present.
        /// </summary>
        public event Action<OperacaoFaturamentoReceberVO> FillControls;
        public event Action PrepareControls;
        public event Action<OperacaoFaturamentoReceberParcelaVO> GridParcelasRowSelect;
        /// <summary>
        /// Lets the content page add its own checks after the built-in ones. A false result aborts
        /// with "Formulário inválido."; it is also raised without a null check.
        /// </summary>
        public event Func<bool> ValidateForm;
        public event Action<OperacaoFaturamentoReceberParcelaVO> AlterarParcelaClick;
        /// <summary>
        /// Receives the open entity manager, the unsaved billing and the grid installments inside
        /// the transaction, before anything is saved, so a handler can adjust them or persist
        /// related data.
        /// </summary>
        public event Func<IEntityManager, OperacaoFaturamentoReceberVO, List<OperacaoFaturamentoReceberParcelaVO>, bool> LancarFaturamento;
        /// <summary>
        /// Raised at the end of LoadGrid, after the Vencimento and Valor columns exist, so a
        /// content page can add more columns.
        /// </summary>
        public event LoadGridEventHandler OnLoadGrid;

        #endregion

        #region Events

        /// <summary>
        /// Configures the installments grid, then moves the controls a content page placed in
        /// contentAlterarGrid into PnlInfoParcelas and appends the Alterar button after them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {

            this.GridParcelas.FatherEntityInstance = new OperacaoFaturamentoReceberVO();
            this.GridParcelas.OnLoadGrid += LoadGrid;
            this.GridParcelas.AfterLoadGrid += AfterLoadGrid;
            base.OnInit(e);

            // The collection is copied first because the loop moves controls out of
            // contentAlterarGrid, and that would otherwise change the collection while it is being
            // iterated.
            IList controles = CollectionUtils.ToArrayList(this.contentAlterarGrid.Controls); ;

            foreach (Control c in controles)
            {
                // Literal text between tags in the placeholder becomes LiteralControl instances;
                // only real controls are moved.
                if (!(c is LiteralControl))
                    this.PnlInfoParcelas.ContentControls.Add(c);
            }

            this.BtnAlterar = new PFormButton();
            this.BtnAlterar.ID = "BtnAlterar";
            this.BtnAlterar.Text = "Alterar";
            this.BtnAlterar.IconCls = "css-class-icon-editar";
            this.PnlInfoParcelas.ContentControls.Add(this.BtnAlterar);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // "Operacao" and "ValorTotal" are read unconditionally, while "FaturamentoKeys" and
            // "ParentButton" are optional.
            Parametros = this.Page.Request.QueryString;
            this.OperacaoPrimaryKey = EncryptUtils.Decrypt(Parametros["Operacao"]);
            this.ValorTotal = EncryptUtils.Decrypt(Parametros["ValorTotal"]).ToDecimalPTBR();
            if (Parametros["FaturamentoKeys"] != null)
                this.FaturamentoPrimaryKey = EncryptUtils.Decrypt(Parametros["FaturamentoKeys"]);
            if (Parametros["ParentButton"] != null)
            {
                this.ParentButton = EncryptUtils.Decrypt(Parametros["ParentButton"]);
                // The back button's client script first clicks the parent's button, when one was
                // given, and then hides the container hosting this page.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
            }
            this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();

            // This local only serves as the template for the lambda that binds the search field's
            // data column; the selected entity is read later with GetEntity.
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            this.TxtFormaPagamento.SetDataColumn(() => formaPagamento);
            this.TxtFormaPagamento.DefaultTextControl = this.txtFormaPagamentoDescricao;
            this.TxtFormaPagamento.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
            this.TxtFormaPagamento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.TxtFormaPagamento.DirectEvents.Blur.Event += txtFormaPagamento_Blur;
            // Set only on the first request, so a value the user edits survives postbacks.
            if (!IsPostBack)
                this.txtValor.SetTextValue(ValorTotal);

            // Runs after the standard wiring, so a content page can change field setup made above.
            if (this.PrepareControls != null)
                this.PrepareControls();

            this.btnSimular.DirectClick += btnSimular_Click;
            this.btnConfirmar.DirectClick += btnConfirmar_Click;
            this.BtnAlterar.DirectClick += btnAlterar_Click;
            this.GridParcelas.RowSelect += GridParcelas_RowSelect;
        }

        /// <summary>
        /// Does anything only on the first request in existing-billing mode. It disables the data
        /// and installment panels, loads the billing by its keys, and fills payment form, count and
        /// value. It then reloads the grid with the saved installments and finally raises
        /// FillControls.
        /// </summary>
        private void AfterLoadGrid(LoadGridEventArgs args)
        {
            if (this.FaturamentoPrimaryKey != null)
            {
                if (!this.IsPostBack)
                {
                    ControlUtils.HabilitaTodosOsCamposNoContainer(PnlDados, false);
                    this.btnSimular.Disabled = true;
                    ControlUtils.HabilitaTodosOsCamposNoContainer(PnlInfoParcelas, false);

                    if (this.BtnAlterar != null)
                        this.BtnAlterar.Disabled = true;

                    OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
                    operacaoFaturamento = EntityUtils.GetEntityByCriteria(
                            operacaoFaturamento,
                            ExpressionList.New(() => operacaoFaturamento),
                            DetachedCriteria.NewFromKeys<OperacaoFaturamentoReceberVO>(operacaoFaturamento, this.FaturamentoPrimaryKey)
                        );

                    this.TxtFormaPagamento.SearchEntity(operacaoFaturamento.FormaPagamento);
                    this.txtParcelas.SetTextValue(operacaoFaturamento.QtdParcelas);
                    this.txtValor.SetTextValue(operacaoFaturamento.ValorFatura);

                    OperacaoFaturamentoReceberParcelaVO operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();

                    // Installments must match the billing id, its operation id and that
                    // operation's company id, all three at once.
                    IList<OperacaoFaturamentoReceberParcelaVO> parcelas = EntityUtils.GetAll(operacaoFaturamentoParcela, ExpressionList.New(() => operacaoFaturamentoParcela),
                        DetachedCriteria.New(
                            () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Id == operacaoFaturamento.Id,
                            () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Id == operacaoFaturamento.Operacao.Id,
                            () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Empresa.Id == operacaoFaturamento.Operacao.Empresa.Id
                            )
                    );

                    // Cleared first so rows from any earlier grid load are not duplicated.
                    this.GridParcelas.ClearData();

                    foreach (OperacaoFaturamentoReceberParcelaVO parcela in parcelas)
                    {
                        // Rows are keyed by the persisted Id. btnAlterar later writes back using
                        // the selected row key, so the key must be unique per row.
                        this.GridParcelas.AddGrid(FormaterUtils.FormatInteger(parcela.Id), parcela);
                    }
                    FillControls(operacaoFaturamento);
                }
            }
        }

        /// <summary>
        /// Copies the selected installment's due date into the edit field, which btnAlterar reads
        /// back. Subscribers then get the same entity.
        /// </summary>
        protected void GridParcelas_RowSelect(object sender, DirectEventArgs e)
        {
            OperacaoFaturamentoReceberParcelaVO operacaoParcela = GridParcelas.GetSelectedSerializedEntity<OperacaoFaturamentoReceberParcelaVO>();

            this.txtDataVencimentoParcela.SetTextValue(operacaoParcela.Vencimento);

            if (this.GridParcelasRowSelect != null)
                this.GridParcelasRowSelect(operacaoParcela);
        }

        /// <summary>
        /// Edits only the grid row; nothing is persisted until Confirmar saves the grid list. The
        /// selected installment gets the typed due date, subscribers may change it further, and it
        /// replaces the row under the same key.
        /// </summary>
        private void btnAlterar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A negative index means no row is selected.
                if (this.GridParcelas.GetSelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                OperacaoFaturamentoReceberParcelaVO operacaoParcela = GridParcelas.GetSelectedSerializedEntity<OperacaoFaturamentoReceberParcelaVO>();

                DateTime? vencimento = this.txtDataVencimentoParcela.GetDateTime();
                if (vencimento == null)
                    throw new Exception("A data de vencimento não pode ser vazia.");
                operacaoParcela.Vencimento = ConvertibleUtils.ToDateTime(vencimento);

                if (this.AlterarParcelaClick != null)
                    this.AlterarParcelaClick(operacaoParcela);


                // The key is reread here so the update replaces the selected row and does not add
                // a new one.
                string key = GridParcelas.GetSelectedId;
                this.GridParcelas.UpdateGrid(key, operacaoParcela);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// If the chosen payment form allows a variable count, the user may type it and
        /// OnValidateForm caps it. Otherwise the field becomes read-only and shows the form's fixed
        /// count. An unresolved entity leaves the field as it is.
        /// </summary>
        private void txtFormaPagamento_Blur(object sender, DirectEventArgs e)
        {
            PEntitySearchField field = (PEntitySearchField)sender;
            FinanceiroFormaPagamentoVO formaPagamento = field.GetEntity<FinanceiroFormaPagamentoVO>();

            if (formaPagamento != null)
            {
                if (formaPagamento.UsaMaxParcelas)
                {
                    this.txtParcelas.ReadOnly = false;
                }
                else
                {
                    this.txtParcelas.ReadOnly = true;
                    this.txtParcelas.Text = FormaterUtils.FormatInteger(formaPagamento.QuantidadeParcelas);
                }
            }
        }

        /// <summary>
        /// Checks run in order, and the first failure focuses the related field and throws.
        /// Example: value 100 in 3 installments with ValorMinimoParcela 40 gives 33.33 per
        /// installment, so it is rejected. Any failure clears the grid so stale simulated rows
        /// cannot be confirmed, then rethrows to the caller's message box.
        /// </summary>
        private void OnValidateForm()
        {
            try
            {
                FormaPagamento = this.TxtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();
                decimal valor = this.txtValor.GetDecimalValue();
                // Empty text counts as 0 so the zero-count check below rejects it without a parse.
                int parcelas = StringUtils.IsEmpty(this.txtParcelas.Text) ? 0 : this.txtParcelas.GetIntegerValue();

                if (FormaPagamento == null)
                {
                    this.TxtFormaPagamento.Focus();
                    throw new Exception("É necessário selecionar uma forma de pagamento.");
                }

                if (FormaPagamento.UsaMaxParcelas)
                {
                    int numeroParcelas = this.txtParcelas.GetIntegerValue();

                    // Example: with QuantidadeParcelas 6, entering 7 is rejected; any count up to
                    // 6 passes here.
                    if (numeroParcelas > FormaPagamento.QuantidadeParcelas)
                    {
                        this.txtParcelas.Focus();
                        throw new Exception(string.Format("Você não pode adicionar mais que {0} parcelas!", FormaPagamento.QuantidadeParcelas));
                    }
                }

                // This check also keeps the per-installment division below from dividing by zero.
                if (parcelas == 0)
                {
                    this.txtValor.Focus();
                    throw new Exception("A quantidade de parcelas deve ser maior que zero.");
                }

                if (valor <= 0)
                {
                    this.txtValor.Focus();
                    throw new Exception("O valor deve ser maio que zero.");
                }

                // A value below the total is allowed, which bills only part of it, but never more
                // than the total.
                if (valor > ValorTotal)
                {
                    this.txtValor.Focus();
                    throw new Exception(string.Format("O valor não pode ser maior que {0}.", ValorTotal));
                }

                if (FormaPagamento.ValorMinimoParcela > 0)
                {
                    decimal valorParcela = valor / parcelas;
                    if (valorParcela < FormaPagamento.ValorMinimoParcela)
                    {
                        this.txtValor.Focus();
                        throw new Exception(string.Format("O valor mínimo por parcela é de {0}!", FormaterUtils.FormatDecimal(FormaPagamento.ValorMinimoParcela)));
                    }
                }

                if (!this.ValidateForm())
                    throw new Exception("Formulário inválido.");

            }
            catch
            {
                GridParcelas.ClearData();

                throw;
            }
        }

        /// <summary>
        /// New billings are validated first. Existing ones skip validation because their fields are
        /// disabled. Both modes require at least one grid row before a transaction is opened.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (this.FaturamentoPrimaryKey == null)
                {
                    OnValidateForm();
                }

                List<OperacaoFaturamentoReceberParcelaVO> parcelas = GridParcelas.GetEntityList<OperacaoFaturamentoReceberParcelaVO>();

                if (parcelas == null || parcelas.Count == 0)
                {
                    this.txtValor.Focus();
                    throw new Exception("A quantidade de parcelas deve ser maior que zero.");
                }

                // Both modes share one entity manager and transaction; any exception rolls back
                // and is rethrown to the outer catch, which shows its message.
                using (var Work = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        Work.BeginTransaction();

                        // Existing-billing mode saves only the IsConfirmado column; grid rows are
                        // not written.
                        if (this.FaturamentoPrimaryKey != null)
                        {
                            OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
                            operacaoFaturamento = EntityUtils.GetEntityByCriteria(
                                    operacaoFaturamento,
                                    ExpressionList.New(() => operacaoFaturamento),
                                    DetachedCriteria.NewFromKeys<OperacaoFaturamentoReceberVO>(operacaoFaturamento, FaturamentoPrimaryKey));
                            operacaoFaturamento.IsConfirmado = true;
                            Work.Save(operacaoFaturamento, () => operacaoFaturamento.IsConfirmado);
                        }
                        else
                        {
                            decimal valorPago = this.txtValor.GetDecimalValue();
                            // Takes the smaller of total and typed value: total 500 and typed 300
                            // gives ValorFatura 300. Validation already rejects values above the
                            // total.
                            decimal valorFatura = ValorTotal > valorPago ? valorPago : ValorTotal;


                            OperacaoVO operacao = new OperacaoVO();
                            operacao = EntityUtils.GetEntityByCriteria(
                                Work,
                                operacao,
                                ExpressionList.New(() => operacao),
                                DetachedCriteria.NewFromKeys<OperacaoVO>(operacao, OperacaoPrimaryKey)
                            );

                            // salva o faturamento
                            OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();

                            operacaoFaturamento.Operacao = operacao;
                            operacaoFaturamento.FormaPagamento = FormaPagamento;
                            // Taken from the grid rows and not from txtParcelas, so it matches the
                            // installments actually saved.
                            operacaoFaturamento.QtdParcelas = parcelas.Count;
                            operacaoFaturamento.ValorPago = valorPago;
                            operacaoFaturamento.ValorFatura = valorFatura;

                            // Raised before IsConfirmar is applied and before the save, so handler
                            // changes are persisted with the billing.
                            if (this.LancarFaturamento != null)
                                this.LancarFaturamento(Work, operacaoFaturamento, parcelas);

                            if (IsConfirmar)
                                operacaoFaturamento.IsConfirmado = true;

                            // The billing is saved before its installments so each installment can
                            // reference it.
                            Work.Save(operacaoFaturamento);

                            foreach (OperacaoFaturamentoReceberParcelaVO parcela in parcelas)
                            {
                                parcela.OperacaoFaturamentoReceber = operacaoFaturamento;
                                Work.Save(parcela);
                            }
                        }
                        Work.CommitTransaction();
                    }
                    catch
                    {
                        Work.RollbackTransaction();
                        throw;
                    }
                }

                // Runs only after a successful commit: with a parent button, the host is hidden
                // and the button clicked; otherwise the parent container is destroyed.
                if (this.ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetHideParentControl(""));
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                }
                else
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        protected void btnSimular_Click(object sender, DirectEventArgs e)
        {
            this.SimularParcelas();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the form, then asks FinanceiroBusiness for installments from the payment form,
        /// value, current time, count and optional first due date. Each result becomes a grid row
        /// issued now. Rows are keyed by position, so 3 installments get keys "0", "1" and "2",
        /// unlike the Id keys used for saved installments.
        /// </summary>
        protected void SimularParcelas()
        {
            try
            {
                this.OnValidateForm();

                decimal valor = this.txtValor.GetDecimalValue();
                // -1 marks an empty count, though OnValidateForm has already rejected an empty
                // field.
                int parcelas = this.txtParcelas.IsEmpty ? -1 : this.txtParcelas.GetIntegerValue();
                DateTime? vencimento = this.txtDataPrimeiroVencimento.GetDateTime();

                // Clears the previous simulation so repeated clicks replace rows and do not
                // append.
                this.GridParcelas.ClearData();

                int i = 0;

                var listParcelas = FinanceiroBusiness.GetParcelasGeneric(this.FormaPagamento, valor, DateTime.Now, parcelas, vencimento);
                foreach (var parc in listParcelas)
                {
                    OperacaoFaturamentoReceberParcelaVO novaParcela = new OperacaoFaturamentoReceberParcelaVO();
                    novaParcela.Emissao = DateTime.Now;
                    novaParcela.Vencimento = parc.Vencimento;
                    novaParcela.Valor = parc.Valor;

                    this.GridParcelas.AddGrid(Convert.ToString(i), novaParcela);

                    i++;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Configures the grid for installment entities under a billing parent, with Vencimento
        /// shown as a date and Valor as a decimal. The OnLoadGrid event is raised last so content
        /// pages can extend the configuration.
        /// </summary>
        protected void LoadGrid(LoadGridEventArgs args)
        {
            OperacaoFaturamentoReceberParcelaVO entityInstance = new OperacaoFaturamentoReceberParcelaVO();
            // Binds the installment's OperacaoFaturamentoReceber reference as the grid's link to
            // its parent billing.
            GridParcelas.SetFatherDataColumn(() => entityInstance.OperacaoFaturamentoReceber);

            args.Configure.Title = "Parcela de Documento";
            args.Configure.EntityInstance = entityInstance;
            args.Configure.FatherEntityInstance = new OperacaoFaturamentoReceberVO();
            args.Configure.HasColumnModel = true;
            args.Configure.IsInitialLoaded = false;

            ControlUtils.AddColumn(args.Configure, () => entityInstance.Vencimento, new ColumnMetaData() { Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entityInstance.Valor, new ColumnMetaData() { Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer() });

            if (this.OnLoadGrid != null)
                this.OnLoadGrid(args);
        }

        #endregion
    }
}
