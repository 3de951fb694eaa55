  /*
   * Shows cheque installments payable in the accounts-payable query grid of the master page, and
   * adds a receipt-printing action to it. OnInit sets the master's button titles and target pages
   * and hooks OnAddAcao, which puts an "Imprimir Recibo" item in the grid's action menu. Page_Load
   * gives the master a ChequeParcelaPagarVW instance and subscribes the callbacks.
   * PrepareGridFilters and PrepareGrid declare filters and columns as property paths rooted at
   * that instance. AlterCriteriaAfterQuery adds a subselect for the invoice-number filter, and
   * FillDataComplete fills the master's totals from the query criteria.
   */
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.WebControls;
  using Ext.Net;
  using PelnoDex.Web.UI.Utils;
  using PelnoDex.Web.UI.Entity.Controls;
  using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
  using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
  using Veltatec.Data.Framework.Manager;
  using Veltatec.Data.Framework.Criteria;
  using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
  using Veltatec.Data.Framework.Filtering;
  using PelnoDex.Web.UI.Rendering;
  using PelnoDex.Web.UI.Entity.Rendering;
  using Veltatec.Data.Framework.Enum;
  using System.Web.UI.HtmlControls;
  using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
  using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
  using PelnoDex.Web.UI.Entity.Controls.Utils;
  using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasPagar;
  using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
  using PelnoDex.Web.Util;
  using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
  using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque;
  using PelnoDex.Domain.Entities.Cadastro.Tabelas;
  using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
  using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
  using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque
{
  public class FrmCheques : PelnoDex.Web.Gui.Web.Pages.WPGenerica
  {
      protected override void OnPreInit(EventArgs e)
      {
          base.OnPreInit(e);
          // Runs in PreInit, which ASP.NET raises before Init, so the grid setting is in place
          // before OnInit configures the master.
          PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(this.Context);
      }


      #region Overrides of WPGenerica

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      Master.BtnDetalharTitle = "Detalhar Cheques";
      // Detail and edit both open the same FrmDetalharCheques page; only the titles differ.
      Master.BtnDetalharUrl = "~/Operacoes/Financeiro/ContasPagar/Cheque/FrmDetalharCheques.aspx";
      Master.BtnEditarTitle = "Editar Cheques";
      Master.BtnEditarUrl = "~/Operacoes/Financeiro/ContasPagar/Cheque/FrmDetalharCheques.aspx";
      Master.BtnIncluirTitle = "Incluir Cheques";
      Master.BtnIncluirUrl = "~/Operacoes/Financeiro/ContasPagar/Cheque/FrmInserirCheques.aspx";
      Master.BtnBaixarTitle = "Baixar Cheques";
      Master.BtnBaixarUrl = "~/Operacoes/Financeiro/ContasPagar/FrmContasPagarPagamento.aspx";
      // The new menu item is added only when the master raises OnAddAcao; the handler itself
      // creates no grid.
      Master.OnAddAcao += Master_OnAddAcao;
    }

    private void Master_OnAddAcao()
    {
      var menuImprimirRecibo = new PMenuItem()
      {
        ID = "menuImprimirRecibo",
        Text = "Imprimir Recibo",
        IconCls = "css-class-icon-print"
      };
      menuImprimirRecibo.DirectEvents.Click.Event += menuImprimirRecibo_DirectClick;
      Master.GridConsulta.AddMenuItemAcoes(menuImprimirRecibo);
    }

    private void menuImprimirRecibo_DirectClick(object sender, DirectEventArgs e)
    {
      try
      {
        DocumentoParcelaPagarVW documentoParcelaPagar = new DocumentoParcelaPagarVW();

        // Zero selected rows and several selected rows are both rejected. The thrown message
        // reaches the user through the catch below.
        if (this.Master.GridConsulta.GetSelectedCount != 1)
        {
          throw new Exception("É necessário selecionar uma linha do grid.");
        }

        // The list gives, as property paths, the row Id, the payment operation Id and its company
        // Id that GetSelectedEntity should fill on the returned entity.
        documentoParcelaPagar = this.Master.GridConsulta.GetSelectedEntity<DocumentoParcelaPagarVW>(new List<System.Linq.Expressions.Expression<Func<object>>>
        {
          () => documentoParcelaPagar.Id,
          () => documentoParcelaPagar.DocumentoPagamento.Operacao.Id,
          () => documentoParcelaPagar.DocumentoPagamento.Operacao.Empresa.Id
        });

        // A receipt is printed only when the parcel has a DocumentoPagamento. Otherwise the "not
        // paid" exception is shown through the same catch as the selection error.
        if (documentoParcelaPagar.DocumentoPagamento != null)
          ContasPagarReportUtils.PrintContasPagarReciboUnicoTab(this.Page, this.Master.GridConsulta.TabPanel.ClientID, documentoParcelaPagar);
        else
          throw new Exception("Esta parcela não foi paga.");
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    protected override void Page_Load(object sender, EventArgs e)
    {
      // The base load runs first. Failures while wiring the handlers are shown as an application
      // error, not raised further.
      base.Page_Load(sender, e);
      try
      {
        // PrepareGridFilters and PrepareGrid cast this instance back to ChequeParcelaPagarVW, so
        // it must keep this type.
        Master.EntityInstance = new ChequeParcelaPagarVW();

        Master.PrepareGrid += PrepareGrid;
        Master.FillDataComplete += FillDataComplete;
        Master.PrepareGridFilters += PrepareGridFilters;
        // This callback is attached to the grid panel itself rather than to the master, and it
        // receives the outer query, which the NumeroNF subselect needs.
        Master.GridConsulta.GridPanel.AlterCriteriaAfterQuery += AlterCriteriaAfterQuery;
        Master.SetQueryStringDocTipo += SetQueryStringDocTipo;
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }

    }

    private string SetQueryStringDocTipo(string url)
    {
      // Fills placeholder {0} of the URL with 3; for example "Page.aspx?tipo={0}" becomes
      // "Page.aspx?tipo=3".
      return string.Format(url, 3);
    }

    private void FillDataComplete(DetachedCriteria criteria)
    {

      // Every total below takes the same criteria passed in, so each figure covers the same
      // filtered set of rows.
      Master.TotalVencidas = ContaPagarChequeBusiness.GetTotalVencidas(criteria);
      Master.TotalVencer = ContaPagarChequeBusiness.GetTotalAVencer(criteria);
      Master.TotalVenceHoje = ContaPagarChequeBusiness.GetTotalVenceHoje(criteria);

      Master.TotalJuros = ContaPagarChequeBusiness.GetTotalJuros(criteria);
      Master.TotalMulta = ContaPagarChequeBusiness.GetTotalMulta(criteria);

      Master.TotalEmitidas = ContaPagarChequeBusiness.GetTotal(criteria);
      Master.TotalRecebidas = ContaPagarChequeBusiness.GetTotalRecebido(criteria);

      //Total = Vencidas + Vencer + Vence Hoje
      Master.Total = Master.TotalVencidas + Master.TotalVencer + Master.TotalVenceHoje;
      // Fines are left out of this sum, and so are the issued and received totals. Example:
      // overdue 100, due later 50 and due today 20 give Total 170; with interest 5, TotalComJuros
      // is 175.
      Master.TotalComJuros = Master.Total + Master.TotalJuros;
    }

    private void PrepareGridFilters()
    {
      // The cast depends on Page_Load having set EntityInstance to a ChequeParcelaPagarVW. The
      // lambdas below use clone only to name property paths.
      ChequeParcelaPagarVW clone = (ChequeParcelaPagarVW)Master.EntityInstance;

      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa, "Empresa", true, null, "Empresa", false, null, true, null, false, null);
      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.Situacao, "Situação", true, null, Master.FILTER_SITUACAO, false, null, false, null, false, null);
      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa, "Pessoa", true, null, null, false, null, false, null, false, null);
      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.CentroCusto, "Centro de Custo", false, null, null, false, null, false, null, false, null);
      Master.GridConsulta.GridPanel.AddFilterExtra(() => clone.DocumentoParcelaPagar.Portador, "Portador", false, null, null, false, false);

      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.DocumentoContratoPagar.Id, "Contrato", true, null, null, false, null, false, null, false, null);
      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.Parcela, "Parcela", true, null, null, false, null, false, null, false, null);
      Master.GridConsulta.GridPanel.AddFilterExtra(() => clone.DocumentoParcelaPagar.Referencia, "Referência", false, null, null, false, false);
      Master.GridConsulta.GridPanel.AddFilterExtra(() => clone.Banco, "Banco", true, null, null, false, false);
      Master.GridConsulta.GridPanel.AddFilterExtra(() => clone.NumeroCheque, "Nr. Cheque", true, null, null, false, false);

      // "NumeroNF" is the key that AlterCriteriaAfterQuery reads back to build its subselect.
      Master.GridConsulta.GridPanel.AddFilterExtraSub(() => clone.DocumentoParcelaPagar.NotaFiscalFornecedorNumero, "Numero NF.", false, null, "NumeroNF", false, false, null, true);

      // Dates filter on a range (Between). The vencimento filter uses the master's
      // FILTER_VENCIMENTO key.
      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.DataVencimento, OperatorEnum.Between, "Vencimento", false, null, Master.FILTER_VENCIMENTO, false, null, false);
      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.DataPagamento, OperatorEnum.Between, "Pagamento", false, null, null, false, null, false);
      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.DataEmissao, OperatorEnum.Between, "Emissão", false, null, null, false, null, false);

      Master.GridConsulta.GridPanel.AddFilter(() => clone.DocumentoParcelaPagar.IsAgendada, "Agendada?", true, null, null, false, null, false, null, false, null);

      //Filtra a Empresa pelo usuario
      EmpresaUtils.ControleGridUsuarioPorEmpresa(Master.GridConsulta.GridPanel);
    }

    /// <summary>
    /// Adds no condition when the NumeroNF filter is empty. When it has a value, the query keeps
    /// rows whose number equals the highest supplier invoice number tied to the parcel's generating
    /// operation.
    /// </summary>
    void AlterCriteriaAfterQuery(IEntityManager em, DetachedCriteria criteria, Veltatec.Data.Framework.SqlCommand.QueryCommand fatherQuery)
    {
      // Used only as the root of property paths on the outer query, not as data.
      var duplicataParcela = new ChequeParcelaPagarVW();

      // Read as a nullable double; an empty filter gives null and skips the whole block.
      var numeroNotaFornecedor = Master.GridConsulta.GridPanel.GetFilterValue<double?>("NumeroNF");

      if (numeroNotaFornecedor.HasValue)
      {
        var notaFiscalFornecedor = new NotaFiscalFornecedorVO();

        // Max makes the subselect return only the largest invoice Numero. Example: if the
        // operation has invoices 10 and 12, a filter of 12 matches and a filter of 10 does not.
        var subQuery = Veltatec.Data.Framework.SqlCommand.QueryCommand.OfSub(em, notaFiscalFornecedor, fatherQuery)
          .Select(() => notaFiscalFornecedor.Numero).Max();

        // Ties the subquery to each outer row through the company Id and the operation Id of the
        // parcel's OperacaoGeradora.
        subQuery.Where(
          DetachedCriteria.New(
                () => subQuery.EqProperty(notaFiscalFornecedor.Operacao.Empresa.Id, fatherQuery, duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Empresa.Id),
                () => subQuery.EqProperty(notaFiscalFornecedor.Operacao.Id, fatherQuery, duplicataParcela.DocumentoParcelaPagar.OperacaoGeradora.Id)
          )
        );

        // Added to the criteria's conjunction, so the invoice condition must hold together with
        // the other grid filters.
        criteria.Conjunction.Add(() => numeroNotaFornecedor.IsValueInSubSelect(subQuery));
      }
    }

    private void PrepareGrid(ConsultaEventArgs args)
    {
      ChequeParcelaPagarVW clone = (ChequeParcelaPagarVW)Master.EntityInstance;

      args.GridPanel.SearchConfig.Title = "Contas à Pagar - Cheques";

      // The camera icon appears only when the parcel has a first attachment; otherwise the cell is
      // empty.
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.PrimeiroAnexo, new ColumnMetaData
      {
        Sortable = false,
        Header = "",
        Fixed = true,
        Width = 25,
        Renderer = new ConditionalRenderer(new ImageRenderer()
        {
          ImageClass = "css-class-icon-Camera",
          Renderer = new EmptyRenderer()
        }, new EmptyRenderer(), x =>  x != null)
      });

      // Bound to the whole parcel object, so the delegate renderer can derive a situation icon
      // from several of its fields.
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar,
          new ColumnMetaData
          {
            Sortable = false,
            Header = "",
            Fixed = true,
            Width = 25,
            Renderer = new DelegateRenderer(ContaPagarDocumentoParcelaRendering.SituacaoRenderer)
          });

      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.Situacao.Descricao, new ColumnMetaData { Sortable = false, Header = "Situação", Width = 100, Lazy = true });
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id, new ColumnMetaData { Alignment = Alignment.Right, Header = "Empresa", Width = 100, Renderer = new IntegerRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.Id, new ColumnMetaData { Alignment = Alignment.Right, Width = 100, Header = "Pessoa", Renderer = new IntegerRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.NomeRazao, new ColumnMetaData { Width = 300, Alignment = Alignment.Left, Header = "Nome" });
      args.GridPanel.SearchConfig.AddColumnExtra(() => clone.DocumentoParcelaPagar.Referencia, new ColumnMetaData { Alignment = Alignment.Left, Header = "Referência", Width = 150, Renderer = new TextRenderer() });
      args.GridPanel.SearchConfig.AddColumnExtra(() => clone.DocumentoParcelaPagar.CentroCusto.Descricao, new ColumnMetaData { Sortable = true, Header = "C.Custo", Width = 150 });
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.DocumentoContratoPagar.Id, new ColumnMetaData { Header = "Contrato", Width = 100, Renderer = new IntegerRenderer(), Alignment = Alignment.Right });
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.Parcela, new ColumnMetaData { Header = "Parcela", Width = 100, Renderer = new IntegerRenderer(), Alignment = Alignment.Right });
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.DocumentoContratoPagar.QuantidadeParcelas, new ColumnMetaData { Header = "Qtd", Width = 60, Renderer = new IntegerRenderer(), Alignment = Alignment.Right });
      args.GridPanel.SearchConfig.AddColumnExtra(() => clone.Banco.Descricao, new ColumnMetaData { Header = "Banco", Width = 300 });
      args.GridPanel.SearchConfig.AddColumnExtra(() => clone.NumeroCheque, new ColumnMetaData { Header = "Nr. Cheque", Width = 150 });
      args.GridPanel.SearchConfig.AddColumnExtra(() => clone.DocumentoParcelaPagar.NotaFiscalFornecedorNumero, new ColumnMetaData { Sortable = false, Header = "Número NF", Width = 150 });
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.DataEmissao, new ColumnMetaData { Header = "Emissão", Width = 100, Renderer = new DateRenderer(), Alignment = Alignment.Right });

      // ContaPagarDocumentoParcelaBusiness.IsVencida decides which of the two CustomTextRenderer
      // instances formats the due date.
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.DataVencimento, new ColumnMetaData { Header = "Vencimento", Width = 100, Renderer = new ConditionalRenderer(new CustomTextRenderer { TextRenderer = new DateRenderer() }, new CustomTextRenderer { TextRenderer = new DateRenderer() }, ContaPagarDocumentoParcelaBusiness.IsVencida), Alignment = Alignment.Right });
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.DataPagamento, new ColumnMetaData { Header = "Pagamento", Width = 100, Renderer = new DateRenderer(), Alignment = Alignment.Right });

      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.ValorCapitalTotal, new ColumnMetaData { Header = "Valor", Width = 100, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });
      args.GridPanel.SearchConfig.AddColumnExtra(() => clone.DocumentoParcelaPagar.ValorLiquidado, new ColumnMetaData { Header = "Pago", Width = 100, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });

      // The predicate unboxes the cell value to bool to decide whether the green check is drawn.
      args.GridPanel.SearchConfig.AddColumnExtra(() => clone.DocumentoParcelaPagar.IsAgendada, new ColumnMetaData { Sortable = false, Header = "Agen.", Fixed = true, Width = 80, Renderer = RendererUtils.GreenCheck(x => (bool)x) });

      // The rateio icon is drawn whenever PossuiRateio is not null, and an empty cell otherwise.
      args.GridPanel.SearchConfig.AddColumn(() => clone.DocumentoParcelaPagar.PossuiRateio, new ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer()
      {
        ImageClass = "css-class-icon-Rateio",
        Renderer = new EmptyRenderer()
      }, new EmptyRenderer(), x => x != null) });

      args.GridPanel.SearchConfig.AddColumnExtra(() => clone.DocumentoParcelaPagar.Portador.Descricao, new ColumnMetaData { Sortable = true, Header = "Portador", Width = 150 });

    }

    #endregion

    #region Propriedades

    /// <summary>
    /// Hides the base Master with a cast, so the page works only under a WMContaPagarConsulta
    /// master. Any other master type throws InvalidCastException on first access.
    /// </summary>
    public new WMContaPagarConsulta Master { get { return (WMContaPagarConsulta)base.Master; } }

    #endregion
  }
}
