/*
 * Drives a search page that lists credit and debit movements in the `consulta` grid and shows
 * credit, debit and balance totals for the filtered set. OnInit adds the action menu items
 * (include credit, include debit, edit, detail, print). Page_Load hooks the grid's callbacks:
 * ConsultaFrmLoad defines the columns, consulta_PrepareGridFilters defines the filters,
 * consulta_OnFillDataComplete computes the totals and the opening balance, and
 * consulta_BeforeFillStore writes a running balance into each row. The only state these share is
 * `_saldoAnterior`, together with the person id kept in the `hiddenPessoa` control between
 * requests. The running balance includes the opening balance only when FillDataComplete has
 * already run in the same request.
 */
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Util;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Financeiro.Credito
{
    public partial class FrmMovimentacao : WPGenerica
    {
        /// <summary>
        /// Opening balance for the selected person: the sum of GetSaldo and GetSaldoVale up to the
        /// day before the Data filter. It stays 0 when no person is resolved or when the balance
        /// query throws. Because a page instance serves a single request, it starts at 0 on every
        /// request.
        /// </summary>
        private Decimal _saldoAnterior = 0;

        /// <summary>
        /// Person id kept in the hidden control, so the value survives between a search and a later
        /// "Incluir" click. The getter returns null when the stored value is empty or cannot be
        /// parsed as a number.
        /// </summary>
        protected Double? PessoaId
        {
            get
            {
                Double value;
                // Both the conversion to string and the parse use the en-US culture, so "12.5"
                // reads as twelve and a half however the server's culture is set.
                if (!Double.TryParse(Convert.ToString(this.hiddenPessoa.StatelessValue, Veltatec.Base.Utils.CultureUtils.EN_US), out value))
                    return null;
                return value;
            }
            set
            {
                this.hiddenPessoa.StatelessValue = value;
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Hides the inherited Master with a typed cast so Title can be set from ConsultaFrmLoad.
        /// The explicit cast throws InvalidCastException if the page runs under a master of another
        /// type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        /// <summary>
        /// Builds the action menu on every request with fixed IDs. The Click direct-event handlers
        /// are attached again before an Ext.NET direct request is dispatched to them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            MenuItem menuItemIncluirCredito = new MenuItem();
            menuItemIncluirCredito.ID = "menuIncluirCredito";
            menuItemIncluirCredito.Text = "Incluir Crédito";
            menuItemIncluirCredito.IconCls = "css-class-btnIncluir";
            menuItemIncluirCredito.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluirCredito_DirectClick);
            this.consulta.AddMenuItemAcoes(menuItemIncluirCredito);

            MenuItem menuItemIncluirDebito = new MenuItem();
            menuItemIncluirDebito.ID = "menuIncluirDebito";
            menuItemIncluirDebito.Text = "Incluir Débito";
            menuItemIncluirDebito.IconCls = "css-class-btnIncluir";
            menuItemIncluirDebito.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluirDebito_DirectClick);
            this.consulta.AddMenuItemAcoes(menuItemIncluirDebito);

            MenuItem menuItemEditar = new MenuItem();
            menuItemEditar.ID = "btnEditar";
            menuItemEditar.Text = "Editar";
            menuItemEditar.IconCls = "css-class-btnEditar";
            menuItemEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditar_DirectClick);
            this.consulta.AddMenuItemAcoes(menuItemEditar);

            MenuItem menuItemDetalhar = new MenuItem();
            menuItemDetalhar.ID = "btnDetalhar";
            menuItemDetalhar.Text = "Detalhar";
            menuItemDetalhar.IconCls = "css-class-btnDetalhar";
            menuItemDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_DirectClick);
            this.consulta.AddMenuItemAcoes(menuItemDetalhar);

            MenuItem menuItemImprimir = new MenuItem();
            menuItemImprimir.ID = "menuImprimir";
            menuItemImprimir.Text = "Imprimir";
            menuItemImprimir.IconCls = "css-class-icon-print";
            menuItemImprimir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuImprimir_DirectClick);
            this.consulta.AddMenuItemAcoes(menuItemImprimir);

            this.consulta.SetMenuUpload();
        }

        /// <summary>
        /// Rewires the grid callbacks on each load. A failure during wiring is shown as an
        /// application error instead of breaking the page.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The grid control receives the master's own master, one level above the typed
                // Master property.
                this.consulta.Master = this.Master.Master;
                this.consulta.PrepareGrid += new ConsultaEventHandler(this.ConsultaFrmLoad);
                this.consulta.FillDataComplete += new Action<DetachedCriteria>(this.consulta_OnFillDataComplete);
                this.consulta.BeforeFillStore += new Action<IList<IEntity>>(this.consulta_BeforeFillStore);
                this.consulta.PrepareGridFilters += new Action(this.consulta_PrepareGridFilters);
                // Lets the grid control ask this page for the OperacaoVO behind the selected row.
                this.consulta.GetOperacaoVO = GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Returns the operation linked to the single selected movement, or null when the selection
        /// is invalid. In that case the message has already been shown and the exception is
        /// swallowed, so any caller must handle null.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            OperacaoVO operacao = null;

            try
            {
                // Zero rows and several rows both fail here, so exactly one row has to be
                // selected.
                if (consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }
                else
                {
                    string idSelecionado = consulta.GetSelectedId;

                    if (idSelecionado == null)
                        throw new Exception("É necessário selecionar uma linha do grid!");

                    CreditoMovimentacaoVO movCredito = new CreditoMovimentacaoVO();
                    // Loads the movement by the selected key and asks only for its Operacao
                    // association.
                    movCredito = movCredito.GetEntityByCriteria<CreditoMovimentacaoVO>(ExpressionList.New<object>(() => movCredito.Operacao), DetachedCriteria.NewFromKeys<CreditoMovimentacaoVO>(movCredito, idSelecionado));

                    operacao = movCredito.Operacao;
                }
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }

            return operacao;
        }

        /// <summary>
        /// Opens the inclusion page in a new tab. Example: isDebito true gives the title "Inclusão
        /// Débito" and the query string IsDebito=True (bool.ToString). When PessoaId is null,
        /// String.Format writes an empty PessoaId= value.
        /// </summary>
        private void IncluirCreditoOuDebito(Boolean isDebito)
        {
            string operacao = string.Format("Inclusão {0}", isDebito ? "Débito" : "Crédito");

            PageVO page = Repository.Paginas["~/Operacoes/Financeiro/Credito/FrmInclusaoCredito.aspx"];
            // GridId is the grid client id followed directly by the tab panel client id, because
            // {3} is reused after {4}.
            ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, operacao, Page, String.Format("{0}?IsDebito={1}&PageId={2}&TabId={3}&GridId={4}{3}&PessoaId={5}",
                page.Url, isDebito, page.Id, consulta.TabPanel.ClientID, consulta.GridPanel.ClientID, PessoaId), true);
        }

        /// <summary>
        /// Opens the detail page in Editar or Detalhar mode. The check here only asks whether any
        /// row index is selected. It does not count rows the way GetOperacaoVO and menuImprimir do,
        /// and the key passed on comes from GetSelectedId.
        /// </summary>
        private void EditarOuDetalhar(OperacaoTipoEnum tipoOperacao)
        {
            RowSelectionModel rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

            if (rowSelectionModel == null || rowSelectionModel.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
            }
            else
            {
                // Any value other than Editar is labelled "Detalhar".
                string operacao = tipoOperacao == OperacaoTipoEnum.Editar ? "Editar" : "Detalhar";

                PageVO page = Repository.Paginas["~/Operacoes/Financeiro/Credito/FrmDetalharMovimentacao.aspx"];
                // Operacao={4} formats the enum, so the query string carries its name, for example
                // Operacao=Editar.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, operacao, Page, String.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                    page.Url, consulta.TabPanel.ClientID, consulta.GridPanel.ClientID, consulta.GetSelectedId, tipoOperacao), true);
            }
        }

        /// <summary>
        /// Each menu handler wraps its helper so any exception becomes an application error on the
        /// client instead of a failed direct request.
        /// </summary>
        protected void menuIncluirCredito_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                IncluirCreditoOuDebito(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuIncluirDebito_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                IncluirCreditoOuDebito(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                EditarOuDetalhar(OperacaoTipoEnum.Editar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                EditarOuDetalhar(OperacaoTipoEnum.Detalhar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prints the receipt for one selected movement in a report tab. Errors from this handler
        /// are shown as notifications, not as the application-error dialog the other handlers use.
        /// </summary>
        private void menuImprimir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The record key for the lookup comes from this selection model, while the
                // row-count checks below go through GetSelectedCount.
                RowSelectionModel rowSelectionModel = this.consulta.GridPanel.RowSelecionModel;

                if (this.consulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }
                if (this.consulta.GetSelectedCount > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                CreditoMovimentacaoVW creditoMovimentacao = new CreditoMovimentacaoVW();
                // Loads the movement view by the selected record id and requests only its Id and
                // Empresa.Id, the two values the report parameters need.
                creditoMovimentacao = creditoMovimentacao.GetEntityByCriteria<CreditoMovimentacaoVW>(ExpressionList.New<object>(() => creditoMovimentacao.Id, () => creditoMovimentacao.Empresa.Id), DetachedCriteria.NewFromKeys<CreditoMovimentacaoVW>(creditoMovimentacao, rowSelectionModel.SelectedRecordID));

                // The report definition is fetched from the repository by a fixed numeric key.
                RelatorioVO relatorio = Repository.RelatoriosById[214];

                Dictionary<string, ParameterItem> parametrosRelatorio = new Dictionary<string, ParameterItem>();
                // Both parameters are passed as strings built with FormatInteger from the loaded
                // ids. Their names, cEmpresa and cCreditoMovimentacao, must match the parameters
                // the report expects.
                parametrosRelatorio.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = creditoMovimentacao.Empresa.Id.FormatInteger() });
                parametrosRelatorio.Add("cCreditoMovimentacao", new ParameterItem() { Type = typeof(string).ToString(), Value = creditoMovimentacao.Id.FormatInteger() });

                // The tab is opened on the parent window's tab panel, found through the "parent."
                // prefix. The movement id is added to the tab title.
                ReportUtils.PrintReportTab(Page, "parent." + consulta.TabPanel.ClientID, "Comprovante de Movimentação de Credito - " + creditoMovimentacao.Id.FormatInteger(), relatorio, parametrosRelatorio, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message, null);
            }
        }

        /// <summary>
        /// Runs after the grid has been filled, with the criteria used for that fill. It resolves a
        /// person, computes the opening balance, totals the filtered movements, and writes and
        /// colours the five summary labels.
        /// </summary>
        private void consulta_OnFillDataComplete(DetachedCriteria criteria)
        {
            // The Pessoa filter value is stored in the hidden field first, so a later inclusion
            // tab opens for the same person.
            this.PessoaId = this.consulta.GridPanel.GetFilterValue<Double?>("Pessoa");
            var clienteId = this.consulta.GridPanel.GetFilterValue<Double?>("Cliente");
            if (clienteId.HasValue)
            {
                // Se foi pesquisado cliente, direciona para pessoa pra manter o calculo do saldo
                var cliente = new ClienteVO();
                // Fetches only the client's Pessoa.Id. If no client or no person is found, the
                // null-conditional chain sets PessoaId to null and no opening balance is computed.
                cliente = cliente.GetEntityByCriteria<ClienteVO>(ExpressionList.New<object>(() => cliente.Pessoa.Id), DetachedCriteria.New(() => cliente.Id == clienteId));
                PessoaId = cliente?.Pessoa?.Id;
            }
            PessoaVO pessoaVO = null;
            if (this.PessoaId != null)
            {
                // A PessoaVO is built from the id alone and passed to the balance calls.
                pessoaVO = new PessoaVO();
                pessoaVO.SetEntityId(this.PessoaId);
                pessoaVO.MakeLoaded();
            }
            // For a start day D, balances are taken as of D minus one day, so movements dated on D
            // fall into the period totals instead of the opening balance.
            DateTime dtInicial = this.consulta.GridPanel.GetFilterValue<DateTime>("Data");
            try
            {
                if (pessoaVO != null)
                {
                    Decimal valeCreditoSaldoAnterior = CreditoBusiness.GetSaldo(null, pessoaVO, dtInicial.AddDays(-1));
                    Decimal valeCreditoValeSaldoAnterior = CreditoBusiness.GetSaldoVale(null, pessoaVO, dtInicial.AddDays(-1));

                    // The credit balance and the voucher balance are added into one opening
                    // figure.
                    _saldoAnterior = valeCreditoSaldoAnterior + valeCreditoValeSaldoAnterior;
                }
            }
            catch (Exception ex)
            {
                // On failure the opening balance is zeroed and the error is shown. Execution
                // continues, so the period totals below are still displayed.
                _saldoAnterior = 0M;
                ControlUtils.ShowApplicationError(ex.Message);
            }

            // All four totals use the same criteria as the grid fill, so they follow the same
            // filters.
            Decimal creditoParcial = CreditoBusiness.GetTotalCredito(criteria);
            Decimal debitoParcial = CreditoBusiness.GetTotalDebito(criteria);
            Decimal creditoValeParcial = CreditoBusiness.GetTotalValeCredito(criteria);
            Decimal debitoValeParcial = CreditoBusiness.GetTotalValeDebito(criteria);

            // Example: credit 100, debit 30, voucher credit 20, voucher debit 5 gives a period
            // balance of (100 - 30) + (20 - 5) = 85. The labels then show 120 credit and 35 debit.
            Decimal saldoPeriodo = creditoParcial - debitoParcial + (creditoValeParcial - debitoValeParcial);

            this.lblCredito.Text = FormaterUtils.FormatNumber(creditoParcial + creditoValeParcial, 2, 0, true);
            this.lblDebito.Text = FormaterUtils.FormatNumber(debitoParcial + debitoValeParcial, 2, 0, true);
            this.lblSaldoAnterior.Text = FormaterUtils.FormatNumber(_saldoAnterior, 2, 0, true);
            this.lblSaldoPeriodo.Text = FormaterUtils.FormatNumber(saldoPeriodo, 2, 0, true);
            // Final balance = opening balance + period balance. With an opening balance of -100
            // and the example above, the label shows -15 and is coloured red.
            this.lblSaldo.Text = FormaterUtils.FormatNumber(this._saldoAnterior + saldoPeriodo, 2, 0, true);

            // The sign is read back from the formatted pt-BR label text here and for the opening
            // balance. The final balance below uses the unformatted decimal sum.
            if (this.lblSaldoPeriodo.Text.ToDecimalPTBR() < 0)
            {
                // Each branch removes the opposite class before adding its own, so a label never
                // keeps both red and blue after repeated searches.
                this.lblSaldoPeriodo.RemoveClass("css-class-TextBlue12pxBold");
                this.lblSaldoPeriodo.AddClass("css-class-TextRed12pxBold");
            }
            else
            {
                this.lblSaldoPeriodo.RemoveClass("css-class-TextRed12pxBold");
                this.lblSaldoPeriodo.AddClass("css-class-TextBlue12pxBold");
            }

            if (this.lblSaldoAnterior.Text.ToDecimalPTBR() < 0)
            {
                this.lblSaldoAnterior.RemoveClass("css-class-TextBlue12pxBold");
                this.lblSaldoAnterior.AddClass("css-class-TextRed12pxBold");
            }
            else
            {
                this.lblSaldoAnterior.RemoveClass("css-class-TextRed12pxBold");
                this.lblSaldoAnterior.AddClass("css-class-TextBlue12pxBold");
            }

            if (this._saldoAnterior + saldoPeriodo < 0)
            {
                this.lblSaldo.RemoveClass("css-class-TextBlue12pxBold");
                this.lblSaldo.AddClass("css-class-TextRed12pxBold");
            }
            else
            {
                this.lblSaldo.RemoveClass("css-class-TextRed12pxBold");
                this.lblSaldo.AddClass("css-class-TextBlue12pxBold");
            }
        }

        /// <summary>
        /// Defines the search filters on the movement view. The captions "Cliente", "Pessoa" and
        /// "Data" are the names consulta_OnFillDataComplete reads values back by, so renaming any
        /// of them breaks the person and date lookup there.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {

            CreditoMovimentacaoVW entityInstance = new CreditoMovimentacaoVW();

            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);
            // Empresa is the only filter given non-default values in the fourth, eighth and later
            // arguments.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Empresa, "Empresa", true, null, "Empresa", false, null, true, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Cliente, "Cliente", false, null, "Cliente", false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa", false, null, "Pessoa", false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa.NomeRazao, "Nome/Razão", true, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.CentroCusto, "Centro de Custo", false, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.ValeCredito.IdControle, "Vale Controle", false, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Observacao, "Observação", true, null, null, false, null, false, null, false, null);
            // Data is a greater-or-equal filter that defaults to today. Its value is also the
            // start day for the opening balance.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Data, OperatorEnum.GreaterThanOrEqual, "Data", false, new object[] { DateTime.Now.Date }, "Data", false, null, false);

            // Applied after every filter has been added to the grid.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        /// <summary>
        /// Configures the grid title, entity, ordering and columns. The store does not auto-load,
        /// so nothing is queried until a search is run, and results are paged.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            CreditoMovimentacaoVW entityInstance = new CreditoMovimentacaoVW();

            args.GridPanel.SearchConfig.Title = "Movimentação de Créditos";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // Rows come ordered by Id, which is the order CalcularSaldoAcumulado accumulates in.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;

            // Shows a camera icon only when the movement has a first attachment, and nothing
            // otherwise.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), (x) => x != null)
            });

            // Binds the whole entity so CreditoBusiness.IsDebitoByEntity can choose the red circle
            // (predicate true) or the blue circle (false).
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() }, new ImageRenderer() { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() }, CreditoBusiness.IsDebitoByEntity)
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 70, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Empresa.Id, new ColumnMetaData() { Alignment = Alignment.Right, Header = "Empresa", Width = 70, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, new ColumnMetaData() { Sortable = true, Header = "Pessoa", Width = 70, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cliente.Id, new ColumnMetaData() { Sortable = true, Header = "Cliente", Width = 70, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new ColumnMetaData() { Sortable = true, Header = "Nome/Razão", Width = 300, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Data, new ColumnMetaData() { Sortable = true, Header = "Data", Width = 90, Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Hora, new ColumnMetaData() { Sortable = true, Header = "Hora", Width = 70, Renderer = new TimeRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao, new ColumnMetaData() { Header = "Observação", Width = 300, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CentroCusto.Descricao, new ColumnMetaData() { Sortable = true, Header = "Centro de Custo", Width = 120 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NumeroDocumento, new ColumnMetaData() { Sortable = true, Header = "Nr. Documento", Width = 120 });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ValeCredito.IdControle, new ColumnMetaData() { Sortable = true, Header = "Controle Vale", Width = 110 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Debito, new ColumnMetaData() { Alignment = Alignment.Right, Header = "Débito", Width = 100, Renderer = new CustomTextRenderer() { Color = ColorTranslator.FromHtml("#CC3333"), TextRenderer = new DoubleRenderer() } });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Credito, new ColumnMetaData() { Alignment = Alignment.Right, Width = 100, Header = "Crédito", Renderer = new CustomTextRenderer() { Color = ColorTranslator.FromHtml("#3366CC"), TextRenderer = new DoubleRenderer() } });
            // SaldoAcumulado is computed on the server per returned list, not stored, so sorting
            // by it is disabled. Its colour is chosen by CreditoBusiness.IsDebito: the first
            // (blue) renderer applies when the predicate is true.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.SaldoAcumulado, new ColumnMetaData()
            {
                Alignment = Alignment.Right,
                Sortable = false,
                Width = 100,
                Header = "Saldo",
                Renderer = new ConditionalRenderer(new CustomTextRenderer() { Color = ColorTranslator.FromHtml("#3366CC"), TextRenderer = new DoubleRenderer() }, new CustomTextRenderer() { Color = ColorTranslator.FromHtml("#CC3333"), TextRenderer = new DoubleRenderer() }, CreditoBusiness.IsDebito)
            });
            // Hidden column for the per-row signed amount that CalcularSaldoAcumulado adds up.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Saldo, new ColumnMetaData() { Alignment = Alignment.Right, Width = 100, Header = "Saldo", Hidden = true, Renderer = new DoubleRenderer() });

            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        private void consulta_BeforeFillStore(IList<IEntity> list)
        {
            this.CalcularSaldoAcumulado(list);
        }

        /// <summary>
        /// Writes a running balance into each row, starting from `_saldoAnterior` and following the
        /// list order. Example: opening 50 with row amounts +20 and -30 gives 70 and then 40. An
        /// empty list is left untouched.
        /// </summary>
        private void CalcularSaldoAcumulado(IList<IEntity> movimentacaoList)
        {
            if (movimentacaoList.Count > 0)
            {
                Decimal saldoCreditoSel = 0;

                saldoCreditoSel = _saldoAnterior;

                // The foreach casts each entity to CreditoMovimentacaoVW, so a list holding any
                // other entity type throws InvalidCastException.
                foreach (CreditoMovimentacaoVW creditoMovimentacao in movimentacaoList)
                {
                    saldoCreditoSel += creditoMovimentacao.Saldo;
                    creditoMovimentacao.SaldoAcumulado = saldoCreditoSel;
                }
            }
        }
    }
}
