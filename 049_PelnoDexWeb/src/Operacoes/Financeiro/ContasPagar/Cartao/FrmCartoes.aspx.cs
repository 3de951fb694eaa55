/*
 * Adapts a shared accounts-payable query master page (WMContaPagarConsulta) to card installments
 * (CartaoParcelaPagarVW). OnInit sets the master's button titles and target pages and hooks a
 * receipt-printing menu action. Page_Load gives the master a CartaoParcelaPagarVW instance and
 * subscribes handlers for columns, filters, totals, the query string and criteria changes.
 * PrepareGrid and PrepareGridFilters cast that same instance back, so it must be assigned before
 * the master raises those events. The "NumeroNF" filter registered in PrepareGridFilters is read
 * back in AlterCriteriaAfterQuery, which turns it into a correlated subselect. FillDataComplete
 * then derives the summary totals from the criteria it receives.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Rendering;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.Util;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cartao
{
    public partial class FrmCartoes : WPGenerica
    {
        /// <summary>
        /// Runs in the PreInit stage, before OnInit, so the grid view mode set through
        /// UcGridPanel.SetLockingGridView for the current Context is in place before the master's
        /// controls are initialised.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Detalhar and Editar point to the same page, FrmDetalharCartoes.aspx; only their
            // titles differ.
            Master.BtnDetalharTitle = "Detalhar Cartão";
            Master.BtnDetalharUrl = "~/Operacoes/Financeiro/ContasPagar/Cartao/FrmDetalharCartoes.aspx";
            Master.BtnEditarTitle = "Editar Cartão";
            Master.BtnEditarUrl = "~/Operacoes/Financeiro/ContasPagar/Cartao/FrmDetalharCartoes.aspx";
            Master.BtnIncluirTitle = "Incluir Cartão";
            Master.BtnIncluirUrl = "~/Operacoes/Financeiro/ContasPagar/Cartao/FrmInserirCartoes.aspx";
            Master.BtnBaixarTitle = "Baixar Cartões";
            Master.BtnBaixarUrl = "~/Operacoes/Financeiro/ContasPagar/FrmContasPagarPagamento.aspx";
            // The receipt menu item is not built here; it is created only when the master raises
            // OnAddAcao.
            Master.OnAddAcao += Master_OnAddAcao;
        }

        private void Master_OnAddAcao()
        {
            PMenuItem item = new PMenuItem();
            // This ID is how the item is identified in the actions menu, so it must not clash with
            // other items added to the same grid.
            item.ID = "menuImprimirRecibo";
            item.Text = "Imprimir Recibo";
            item.IconCls = "css-class-icon-print";
            // A DirectEvent click posts back to the server, so the receipt logic below runs
            // server-side with access to the grid's selection.
            item.DirectEvents.Click.Event += menuImprimirRecibo_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(item);
        }

        /// <summary>
        /// Prints a receipt for the single selected installment. Selecting no rows or several rows
        /// raises an error, and so does a row with no DocumentoPagamento. Both failures end in the
        /// catch block and are shown to the user instead of propagating.
        /// </summary>
        private void menuImprimirRecibo_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The new instance gives the lambdas below an object on which to name property
                // paths; the selected row then replaces it.
                DocumentoParcelaPagarVW dpp = new DocumentoParcelaPagarVW();

                // Zero and multiple selections are both rejected, because the receipt is built
                // from exactly one row.
                if (Master.GridConsulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                // Only the three listed paths are requested: the row Id, the payment operation Id
                // and that operation's company Id. These are what the receipt call receives.
                dpp = Master.GridConsulta.GetSelectedEntity <DocumentoParcelaPagarVW>(ExpressionList.New(
                    () => dpp.Id,
                    () => dpp.DocumentoPagamento.Operacao.Id,
                    () => dpp.DocumentoPagamento.Operacao.Empresa.Id));

                // A null DocumentoPagamento is taken to mean the installment has not been paid, so
                // there is nothing to print a receipt for.
                if (dpp.DocumentoPagamento != null)
                {
                    // The report opens in the grid's tab panel, located on the client by its
                    // ClientID.
                    ContasPagarReportUtils.PrintContasPagarReciboUnicoTab(Page, Master.GridConsulta.TabPanel.ClientID, dpp);
                }
                else
                {
                    throw new Exception("Esta parcela não foi paga.");
                }
            }
            catch (Exception ex)
            {
                // Catches every exception, including the two thrown above, and shows only its
                // message text.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Assigned on every load; each handler below casts this object back to
                // CartaoParcelaPagarVW.
                Master.EntityInstance = new CartaoParcelaPagarVW();

                // The handlers are subscribed on each request, so the master's events fire only
                // after Page_Load has run.
                Master.PrepareGrid += PrepareGrid;
                Master.FillDataComplete += FillDataComplete;
                Master.PrepareGridFilters += PrepareGridFilters;
                Master.SetQueryStringDocTipo += SetQueryStringDocTipo;

                // This handler is attached to the grid panel itself rather than to the master, and
                // it runs after the base query criteria exist.
                Master.GridConsulta.GridPanel.AlterCriteriaAfterQuery += AlterCriteriaAfterQuery;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Fills the {0} placeholder in the master's URL with 4. For example, "Page.aspx?tipo={0}"
        /// becomes "Page.aspx?tipo=4". A URL without a placeholder comes back unchanged, and a
        /// placeholder such as {1} throws a FormatException.
        /// </summary>
        private string SetQueryStringDocTipo(string url)
        {
            return string.Format(url, 4);
        }

        private void FillDataComplete(DetachedCriteria criteria)
        {
            // Each total comes from a separate business call that uses the same criteria, so all
            // of them reflect the filters applied to the grid.
            Master.TotalVencidas = ContaPagarCartaoBusiness.GetTotalVencidas(criteria);
            Master.TotalVencer = ContaPagarCartaoBusiness.GetTotalAVencer(criteria);
            Master.TotalVenceHoje = ContaPagarCartaoBusiness.GetTotalVenceHoje(criteria);
            Master.TotalJuros = ContaPagarCartaoBusiness.GetTotalJuros(criteria);
            Master.TotalMulta = ContaPagarCartaoBusiness.GetTotalMulta(criteria);
            Master.TotalEmitidas = ContaPagarCartaoBusiness.GetTotal(criteria);
            Master.TotalRecebidas = ContaPagarCartaoBusiness.GetTotalRecebido(criteria);
            // Total adds only the overdue, coming-due and due-today amounts. For example, 100 +
            // 250 + 50 = 400, and with 30 of interest TotalComJuros is 430. Multa, Emitidas and
            // Recebidas are shown separately and are not summed in.
            Master.Total = Master.TotalVencidas + Master.TotalVencer + Master.TotalVenceHoje;
            Master.TotalComJuros = Master.Total + Master.TotalJuros;
        }

        private void PrepareGridFilters()
        {
            // Throws InvalidCastException if Page_Load has not set EntityInstance to a
            // CartaoParcelaPagarVW.
            CartaoParcelaPagarVW entity = (CartaoParcelaPagarVW)Master.EntityInstance;

            // Each filter is bound to a property path on the shared entity instance, so the values
            // the user enters are applied to those paths in the query criteria.
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa, "Empresa", true, null, "Empresa", false, null, true, null, false, null);
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.Situacao, "Situação", true, null, Master.FILTER_SITUACAO, false, null, false, null, false, null);
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa, "Pessoa", true);
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.CentroCusto, "Centro de Custo");
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entity.DocumentoParcelaPagar.Portador, "Portador");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.DocumentoContratoPagar.Id, "Contrato", true);
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.Parcela, "Parcela", true);
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entity.DocumentoParcelaPagar.Referencia, "Referência");
            // The name "NumeroNF" given here is the key AlterCriteriaAfterQuery uses to read the
            // value, so the two must stay in step.
            Master.GridConsulta.GridPanel.AddFilterExtraSub(() => entity.DocumentoParcelaPagar.NotaFiscalFornecedorNumero, "Numero NF.", false, null, "NumeroNF", false, false, null, true);
            // Date filters use Between, so each takes a start date and an end date.
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.DataVencimento, OperatorEnum.Between, "Vencimento", false, null, Master.FILTER_VENCIMENTO, false, null, false);
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.DataPagamento, OperatorEnum.Between, "Pagamento");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.DataEmissao, OperatorEnum.Between, "Emissão");

            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaPagar.IsAgendada, "Agendada?", true);

            // Called after every filter has been added, so the per-user company control sees the
            // complete filter set.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(Master.GridConsulta.GridPanel);
        }

        /// <summary>
        /// Runs only when the NumeroNF filter has a value. It builds a subquery over supplier
        /// invoices that selects Numero. The subquery is tied to the outer row through the company
        /// Id and operation Id of DocumentoParcelaPagar.OperacaoGeradora, and the filter value must
        /// appear in its results.
        /// </summary>
        private void AlterCriteriaAfterQuery(IEntityManager em, DetachedCriteria criteria, QueryCommand fatherQuery)
        {
            CartaoParcelaPagarVW duplicataParcela = new CartaoParcelaPagarVW();
            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            // Null when the user left the filter empty, and in that case the criteria are left
            // untouched.
            double? numeroNotaFornecedor = Master.GridConsulta.GridPanel.GetFilterValue<double?>("NumeroNF", 0);

            if (numeroNotaFornecedor.HasValue)
            {
                var subQuery = QueryCommand.OfSub(em, notaFiscalFornecedor, fatherQuery)
                            .Select(() => notaFiscalFornecedor.Numero)
                            .Max(1);
                // Both EqProperty conditions correlate the invoice's operation with the outer
                // row's generating operation: the first matches the company Id and the second
                // matches the operation Id.
                subQuery.Where(DetachedCriteria
                                .New(() => subQuery.EqProperty(notaFiscalFornecedor.Operacao, notaFiscalFornecedor.Operacao.Empresa.Id, fatherQuery, ExpressionProcessor.GetFullQualifiedAccessPath(() => duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id), duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Empresa.Id),
                                     () => subQuery.EqProperty(notaFiscalFornecedor.Operacao, notaFiscalFornecedor.Operacao.Id, fatherQuery, ExpressionProcessor.GetFullQualifiedAccessPath(() => duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id), duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id)));

                // Added to the conjunction, so this condition is ANDed with every other active
                // filter.
                criteria.Conjunction.
                    Add(() => numeroNotaFornecedor.IsValueInSubSelect(subQuery));
            }
        }

        /// <summary>
        /// Columns are added to SearchConfig in the order listed, which is the order they appear in
        /// the grid.
        /// </summary>
        private void PrepareGrid(ConsultaEventArgs args)
        {
            CartaoParcelaPagarVW entity = (CartaoParcelaPagarVW)Master.EntityInstance;

            args.GridPanel.SearchConfig.Title = "Contas à Pagar - Cartões";

            // Shows a camera icon when PrimeiroAnexo is not null and an empty cell when it is.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.PrimeiroAnexo, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => (x != null)) });
            // Passes the whole DocumentoParcelaPagar object to SituacaoRenderer, so the status
            // icon can depend on more than one field.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new DelegateRenderer(ContaPagarDocumentoParcelaRendering.SituacaoRenderer) } );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.Situacao.Descricao, new ColumnMetaData() { Sortable = false, Header = "Situação", Width = 100, Lazy = true });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id, new ColumnMetaData() { Alignment = Alignment.Right, Header = "Empresa", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.Id, new ColumnMetaData() { Alignment = Alignment.Right, Width = 100, Header = "Pessoa", Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.NomeRazao, new ColumnMetaData() { Width = 300, Alignment = Alignment.Left, Header = "Nome" });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.Referencia, new ColumnMetaData() { Alignment = Alignment.Left, Header = "Referência", Width = 150, Renderer = new TextRenderer() });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.NotaFiscalFornecedorNumero, new ColumnMetaData() { Sortable = false, Header = "Número NF", Width = 150});
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.CentroCusto.Descricao, new ColumnMetaData() { Sortable = true, Header = "C.Custo", Width = 150 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.DocumentoContratoPagar.Id, new ColumnMetaData() { Header = "Contrato", Width = 100, Renderer = new IntegerRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.Parcela, new ColumnMetaData() { Header = "Parcela", Width = 100, Renderer = new IntegerRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.DocumentoContratoPagar.QuantidadeParcelas, new ColumnMetaData() { Header = "Qtd", Width = 60, Renderer = new IntegerRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.DataEmissao, new ColumnMetaData() { Header = "Emissão", Width = 100, Renderer = new DateRenderer(), Alignment = Alignment.Right });
            // IsVencida picks between the two date renderers for each row.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.DataVencimento, new ColumnMetaData() { Header = "Vencimento", Width = 100, Renderer = new ConditionalRenderer(new CustomTextRenderer() { TextRenderer = new DateRenderer() }, new CustomTextRenderer() { TextRenderer = new DateRenderer() }, PelnoDex.Business.Operacoes.Financeiro.ContasPagar.ContaPagarDocumentoParcelaBusiness.IsVencida), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.DataPagamento, new ColumnMetaData() { Header = "Pagamento", Width = 100, Renderer = new DateRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.ValorCapitalTotal, new ColumnMetaData() { Header = "Valor", Width = 100, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.ValorLiquidado, new ColumnMetaData() { Header = "Pago", Width = 100, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });
            // Shows a green check when IsAgendada is true.
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.IsAgendada, new ColumnMetaData() { Sortable = false, Header = "Agen.", Fixed = true, Width = 25, Renderer = RendererUtils.GreenCheck(x => (bool)x) });
            // Shows the apportionment icon when PossuiRateio is not null; a null value gives an
            // empty cell.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.PossuiRateio, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Rateio", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => (x != null)) });            
            
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entity.DocumentoParcelaPagar.Portador.Descricao, new ColumnMetaData() { Sortable = true, Header = "Portador", Width = 150 });
        }

        /// <summary>
        /// Casts the page's master to WMContaPagarConsulta, so using this page under any other
        /// master throws InvalidCastException at the first access.
        /// </summary>
        public WMContaPagarConsulta Master
        {
            get { return ((WMContaPagarConsulta)base.Master); }
        }
    }
}
