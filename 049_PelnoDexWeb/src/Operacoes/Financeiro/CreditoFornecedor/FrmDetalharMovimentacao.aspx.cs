/*
 * Shows one credit-supplier movement, identified by a primary key in the query string. It opens
 * either read-only or, when the operation is Editar, with cost centre, document number and
 * observation editable. Page_Load reads the query string on every request and wires the two
 * lookups. Only on the first request does it load the record and bind it to disabled controls. The
 * Voltar button, and in edit mode the Confirmar button, are built in code on every request so that
 * their click handlers are attached when a click is posted back. btnConfirmar_Click re-reads the
 * record by the same key and writes back only the editable columns plus audit fields inside a
 * transaction. It then closes the tab named by TabId.
 */
namespace PelnoDex.Web.Operacoes.Financeiro.CreditoFornecedor
{
    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using PelnoDex.Business.Operacoes.Financeiro.CreditoFornecedor;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
    using PelnoDex.Web.Gui.Controls;
    using PelnoDex.Web.Gui.Enumeradores;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Utils;
    using System;
    using System.Collections.Specialized;
    using System.Linq.Expressions;

    public partial class FrmDetalharMovimentacao : WPGenerica
    {
        #region Properties

        public WMGenericBase Master => (WMGenericBase)Page.Master;

        protected string TabPanelId { get; set; }

        protected string GridPanelId { get; set; }

        protected string PrimaryKey { get; set; }

        protected OperacaoTipoEnum OperacaoTipoEnum { get; set; }
        #endregion Properties

        #region Protected Methods

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                this.SetControlsMaxLength();

                // With no query string nothing below runs: the lookups are not wired, no record is
                // loaded and neither button is added.
                if (this.Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection queryString = this.Page.Request.QueryString;
                    this.TabPanelId = queryString["TabId"];
                    this.GridPanelId = queryString["GridId"];                    
                    // Enum.Parse throws when Operacao is missing or is not a member of the enum;
                    // the catch below rethrows, so the error leaves Page_Load.
                    this.OperacaoTipoEnum = (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), queryString["Operacao"]);
                    // This key is handed unchanged to DetachedCriteria.NewFromKeys both when
                    // loading here and when saving in btnConfirmar_Click.
                    this.PrimaryKey = Convert.ToString(queryString["EntityPrimaryKey"]);

                    // Pessoa
                    var pessoa = new PessoaVO();
                    // The lookups are configured on every request, not only the first, so their
                    // trigger and special-key handlers also exist on postbacks.
                    this.txtPessoa.SetDataColumn(() => pessoa);
                    this.txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
                    this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                    this.txtPessoa.TriggerClick += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    this.txtPessoa.SpecialKey += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    // Centro de Custo
                    var centroCusto = new FinanceiroCentroCustoVO();
                    this.txtCentroCusto.SetDataColumn(() => centroCusto);
                    this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                    this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                    this.txtCentroCusto.TriggerClick += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    this.txtCentroCusto.SpecialKey += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    // Observação
                    this.txtObservacao.IgnoreBlurInitValue = true;

                    // On postbacks the controls keep the values the client posted, so the record
                    // is read and bound only once, on the first request.
                    if (!this.IsPostBack)
                    {
                        var movimentacao = new CreditoFornecedorMovimentacaoVO();
                        // Selects only the listed columns of the one record whose key equals
                        // PrimaryKey; related entities come back with just their Id.
                        movimentacao = EntityUtils.GetEntityByCriteria(movimentacao, ExpressionList.New(
                            () => movimentacao.Id,
                            () => movimentacao.Pessoa.Id,
                            () => movimentacao.CentroCusto.Id,
                            () => movimentacao.Data,
                            () => movimentacao.Hora,
                            () => movimentacao.Credito,
                            () => movimentacao.Debito,
                            () => movimentacao.NumeroDocumento,
                            () => movimentacao.Observacao), 
                            DetachedCriteria.NewFromKeys(movimentacao, this.PrimaryKey));

                        // Desabilita os campos
                        this.pnlDetalhar.HabilitaTodosOsCamposNoContainer(false);

                        // These three fields match the columns btnConfirmar_Click writes back;
                        // every other field stays disabled in both modes.
                        if (this.OperacaoTipoEnum.Equals(OperacaoTipoEnum.Editar))
                        {
                            this.txtCentroCusto.Disabled = false;
                            this.txtNumeroDocumento.Disabled = false;
                            this.txtObservacao.Disabled = false;
                        }

                        // Id
                        this.txtId.SetValue(movimentacao.Id);

                        // Pessoa
                        movimentacao.Pessoa = EntityUtils.FillEntity(movimentacao.Pessoa);
                        // The query selected only Pessoa.Id, so the name shown here depends on the
                        // FillEntity call just above; the cost centre below works the same way.
                        this.txtPessoa.Text = FormaterUtils.FormatInteger(movimentacao.Pessoa.Id);
                        this.txtPessoaDescricao.Text = movimentacao.Pessoa.NomeRazao;

                        // Centro de Custo / Numero documento / Observação
                        movimentacao.CentroCusto = EntityUtils.FillEntity(movimentacao.CentroCusto);
                        this.txtCentroCusto.Text = FormaterUtils.FormatInteger(movimentacao.CentroCusto.Id);
                        this.txtCentroCustoDescricao.Text = movimentacao.CentroCusto.Descricao;

                        this.txtData.SetTextValue(movimentacao.Data);
                        this.txtHora.SetTextValue(movimentacao.Hora, false);
                        this.txtCredito.SetTextValue(movimentacao.Credito, false);
                        this.txtDebito.SetTextValue(movimentacao.Debito, false);
                        this.txtNumeroDocumento.SetTextValue(movimentacao.NumeroDocumento, false);
                        this.txtObservacao.SetTextValue(movimentacao.Observacao);
                    }

                    // In view mode the toolbar gets only Voltar, so nothing on this page can save.
                    if (this.OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                    {
                        // Botão Confirmar
                        var btnConfirmar = new PButton
                        {
                            ID = "btnConfirmar",
                            Text = "Confirmar",
                            IconCls = "css-class-btnConfirmar",
                        };
                        // Bound as a direct event, so the click posts to the server and runs
                        // btnConfirmar_Click, which needs this button to be re-created on that
                        // request.
                        btnConfirmar.DirectEvents.Click.Event += this.btnConfirmar_Click;
                        this.toolbarDetalhar.Items.Add(btnConfirmar);
                    }

                    // Botão Voltar
                    var btnVoltar = new PButton
                    {
                        ID = "btnVoltar",
                        Text = "Voltar",
                        IconCls = "css-class-btnVoltar",
                    };
                    // Voltar runs only a client-side script and makes no server round trip.
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    this.toolbarDetalhar.Items.Add(btnVoltar);

                    // Foco
                    if (this.OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                    {
                        // In edit mode focus goes to the first editable field; otherwise it goes
                        // to the only usable button.
                        this.txtCentroCusto.Focus();
                    }
                    else
                    {
                        btnVoltar.Focus();
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Validates the cost centre, then re-reads, updates and saves the record in one
        /// transaction. Any failure ends in the outer catch, which shows ex.Message and leaves the
        /// tab open.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                if (centroCusto is null)
                {
                    // Thrown before the entity manager exists, so no transaction is opened; the
                    // outer catch turns it into an error dialog.
                    throw new Exception("O centro de custo não pode ser vazio.");
                }

                using (var EM = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        EM.BeginTransaction();

                        var movimentacao = new CreditoFornecedorMovimentacaoVO();
                        // keyList serves twice: first as the columns to select, then, after the
                        // audit fields are added, as the columns Save writes.
                        var keyList = ExpressionList.NewList(
                            () => movimentacao.CentroCusto,
                            () => movimentacao.NumeroDocumento,
                            () => movimentacao.Observacao);

                        // Reloads the record by the same key as Page_Load, fetching only the three
                        // editable columns.
                        movimentacao = EntityUtils.GetEntityByCriteria(movimentacao, keyList, DetachedCriteria.NewFromKeys(movimentacao, this.PrimaryKey));

                        movimentacao.CentroCusto = centroCusto;
                        movimentacao.NumeroDocumento = this.txtNumeroDocumento.Text;
                        movimentacao.Observacao = this.txtObservacao.Text;
                        movimentacao.UsuarioAlteracao = this.Page.GetUsuarioLogado();
                        movimentacao.DataHoraAlteracao = DateTime.Now;

                        // The audit columns are appended after the read, so they are written
                        // without having been fetched; Save then receives five columns.
                        keyList.Add(() => movimentacao.UsuarioAlteracao);
                        keyList.Add(() => movimentacao.DataHoraAlteracao);

                        // Passing the column list limits the update to those five columns; Data,
                        // Hora, Credito, Debito and Pessoa are not in it.
                        EM.Save(movimentacao, keyList.ToArray());

                        EM.CommitTransaction();

                        ControlUtils.ShowNotification("Edição realizada com sucesso.", Icon.Information, 3500);

                        // Closes the tab whose id arrived as TabId in the query string.
                        ControlUtils.Call(CadastroUtils.GetCloseTabPanelScript(this.Page, this.TabPanelId, true));
                    }
                    catch
                    {
                        // Rolls back, then rethrows so that the outer catch shows the message.
                        EM.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Copies each column's StringMaxSize onto its text box; it is called at the start of every
        /// Page_Load, before the query string is checked.
        /// </summary>
        public void SetControlsMaxLength()
        {
            var movimentacao = new CreditoFornecedorMovimentacaoVO();
            this.txtHora.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Hora).StringMaxSize;
            this.txtCredito.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            this.txtDebito.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Debito).StringMaxSize;
            this.txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
        }
        #endregion Protected Methods
    }
}
