/*
 * Configures a shared accounts-receivable query master page to list card installments, wiring it
 * up in three steps. OnInit sets the master's button targets. Page_Load gives the master a
 * CartaoParcelaReceberVW instance and subscribes four handlers to its events. The master then
 * calls back into PrepareGridFilters, PrepareGrid, FillDataComplete and SetQueryStringDocTipo. The
 * filter and grid handlers cast Master.EntityInstance back to CartaoParcelaReceberVW, so they
 * depend on Page_Load having assigned it. FillDataComplete sums card totals and the totals of
 * three other document types using the same criteria it receives.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cartao
{
    public partial class FrmCartoes : WPGenerica
    {
        /// <summary>
        /// Reassigned from the TabId query-string value on every request; it is null when the
        /// parameter is absent.
        /// </summary>
        public string TabId { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs after the base PreInit and before OnInit, handing the current HTTP context to
            // the grid panel's locking-grid-view setting.
            UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Edit and Detail both open the same card detail page; only Incluir uses a separate
            // insert page.
            Master.BtnEditarTitle = "Editar Cartão";
            Master.BtnEditarUrl = "~/Operacoes/Financeiro/ContasReceber/Cartao/FrmDetalharCartoes.aspx";

            Master.BtnDetalharTitle = "Detalhar Cartão";
            Master.BtnDetalharUrl = "~/Operacoes/Financeiro/ContasReceber/Cartao/FrmDetalharCartoes.aspx";

            Master.BtnIncluirTitle = "Incluir Cartão";
            Master.BtnIncluirUrl = "~/Operacoes/Financeiro/ContasReceber/Cartao/FrmInserirCartoes.aspx";

            Master.BtnBaixarTitle = "Baixar Cartões";
            // Settlement points to the general receivables receipt page rather than a
            // card-specific one.
            Master.BtnBaixarUrl = "~/Operacoes/Financeiro/ContasReceber/FrmContasReceberRecebimento.aspx";
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // A fresh view instance is created on each request. The filter and column lambdas
                // below capture it and are handed over as expressions naming property paths, so
                // its property values are not what the grid shows.
                Master.EntityInstance = new CartaoParcelaReceberVW();
                // Subscriptions run on postbacks as well as the first request, because a new page
                // and master object handle every request and event handlers are not kept between
                // requests.
                Master.PrepareGrid += PrepareGrid;
                Master.FillDataComplete += FillDataComplete;
                Master.PrepareGridFilters += PrepareGridFilters;
                Master.SetQueryStringDocTipo += SetQueryStringDocTipo;

                TabId = Request.QueryString["TabId"];

                // The three labels name the document types whose totals FillDataComplete stores in
                // Documento1, Documento2 and Documento3. They must stay in that order: Duplicata,
                // Boleto, Cheque.
                if (!IsPostBack)
                {
                    Master.Documento1Label = "Duplicata";
                    Master.Documento2Label = "Boleto";
                    Master.Documento3Label = "Cheque";
                }
            }
            catch (Exception ex)
            {
                // A failure here is shown as an application error instead of propagating. If it is
                // thrown before the subscriptions above, the master's handlers for this request
                // stay unhooked.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the {0} placeholder in the master's URL with 4; for example "...?Tipo={0}"
        /// becomes "...?Tipo=4". A URL with no placeholder comes back unchanged, while one
        /// containing {1} or higher makes string.Format throw a FormatException.
        /// </summary>
        private string SetQueryStringDocTipo(string url)
        {
            return string.Format(url, 4);
        }

        /// <summary>
        /// Receives the criteria the master used for the grid and passes that same criteria to
        /// every business total. Each card figure is rounded to two decimals before it is written
        /// to its label.
        /// </summary>
        private void FillDataComplete(DetachedCriteria criteria)
        {
            Master.lblVencidas.SetTextValue(MathUtils.RoundD(ContaReceberCartaoBusiness.GetTotalVencidas(criteria), 2));
            Master.lblVencer.SetTextValue(MathUtils.RoundD(ContaReceberCartaoBusiness.GetTotalAVencer(criteria), 2));
            Master.lblVenceHoje.SetTextValue(MathUtils.RoundD(ContaReceberCartaoBusiness.GetTotalVenceHoje(criteria), 2));
            Master.lblJuros.SetTextValue(MathUtils.RoundD(ContaReceberCartaoBusiness.GetTotalJuros(criteria), 2));
            Master.lblMulta.SetTextValue(MathUtils.RoundD(ContaReceberCartaoBusiness.GetTotalMulta(criteria), 2));
            Master.lblEmitidas.SetTextValue(MathUtils.RoundD(ContaReceberCartaoBusiness.GetTotal(criteria), 2));
            Master.lblRecebido.SetTextValue(MathUtils.RoundD(ContaReceberCartaoBusiness.GetTotalRecebido(criteria), 2));

            // Despite its name, this local holds overdue plus upcoming plus due-today. It is built
            // from the master's Total* properties rather than from the values just written to the
            // labels. Example: 100 + 50 + 25 = 175, plus interest 3.456 and fine 2 gives 180.456,
            // which RoundD stores as 180.46.
            decimal totalVenceHoje = Master.TotalVencidas + Master.TotalVencer + Master.TotalVenceHoje;
            Master.TotalComJuros = MathUtils.RoundD(totalVenceHoje + Master.TotalJuros + Master.TotalMulta, 2);
            // The open amount is defined as equal to the total with interest and fine.
            Master.TotalEmAberto = Master.TotalComJuros;

            // Only the other-document totals are guarded, so the card labels above are already set
            // when a failure occurs here. Documento values assigned before a thrown exception keep
            // their new value, later ones are left unchanged, and the error is only logged.
            try
            {
                // Each document total adds the same five parts that make up TotalComJuros, leaving
                // out the issued and received totals. It is rounded once after summing, whereas
                // the card figures are rounded one by one.
                decimal totalDocumento1 =
                 ContaReceberDuplicataBusiness.GetTotalVencidas(criteria)
               + ContaReceberDuplicataBusiness.GetTotalAVencer(criteria)
               + ContaReceberDuplicataBusiness.GetTotalVenceHoje(criteria)
               + ContaReceberDuplicataBusiness.GetTotalJuros(criteria)
               + ContaReceberDuplicataBusiness.GetTotalMulta(criteria);

                Master.Documento1 = MathUtils.RoundD(totalDocumento1, 2);


                decimal totalDocumento2 =
                   ContaReceberBoletoBusiness.GetTotalVencidas(criteria)
                 + ContaReceberBoletoBusiness.GetTotalAVencer(criteria)
                 + ContaReceberBoletoBusiness.GetTotalVenceHoje(criteria)
                 + ContaReceberBoletoBusiness.GetTotalJuros(criteria)
                 + ContaReceberBoletoBusiness.GetTotalMulta(criteria);

                Master.Documento2 = MathUtils.RoundD(totalDocumento2, 2);


                decimal totalDocumento3 =
                   ContaReceberChequeBusiness.GetTotalVencidas(criteria)
                 + ContaReceberChequeBusiness.GetTotalAVencer(criteria)
                 + ContaReceberChequeBusiness.GetTotalVenceHoje(criteria)
                 + ContaReceberChequeBusiness.GetTotalJuros(criteria)
                 + ContaReceberChequeBusiness.GetTotalMulta(criteria);

                Master.Documento3 = MathUtils.RoundD(totalDocumento3, 2);
            }
            catch (Exception ex)
            {
                LoggerUtils.LogError(GetLogger(), ex.Message);
            }
        }

        /// <summary>
        /// Registers the search filters on the master's grid panel, all as expressions rooted at
        /// the view instance set in Page_Load.
        /// </summary>
        private void PrepareGridFilters()
        {
            var entity = (CartaoParcelaReceberVW)Master.EntityInstance;
            Domain.Entities.Cadastro.Seguranca.UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            // A financial preference for the logged-in company and user decides whether the
            // Cliente filter below must be filled.
            var isFiltroClienteObrigatorio = PreferenciaUsuarioFinanceiroBusiness.IsFiltroClienteObrigatorio(PageUtils.GetEmpresaLogada(Page), usuario);

            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.Id, "Código");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa, "Empresa", filterName: "Empresa");
            // Named with the master's FILTER_SITUACAO constant so the master can refer to this
            // filter. IsConsiderOnFilterAll is switched on only for this filter.
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.Situacao, "Situação", filterName: Master.FILTER_SITUACAO, filterConfig: new FilterConfig() { IsConsiderOnFilterAll = true });
            Master.GridConsulta.GridPanel.AddFilter(() => entity.Convenio, "Convênio");
            // The client lookup page URL comes from hashing ClienteVW's full type name with
            // EncryptMd5 and indexing Core.Repository.PaginasByEntityMd5 by that hash. The
            // required flag comes from the preference read above.
            Master.GridConsulta.GridPanel.AddFilterUrl(() => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente, "Cliente", filterName: "Cliente", required: isFiltroClienteObrigatorio, url: Core.Repository.PaginasByEntityMd5[EncryptUtils.EncryptMd5(typeof(Domain.Entities.Cadastro.Cliente.Views.ClienteVW).FullName)].Url, filterConfig: null);
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, "Nome/Razão");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Regiao, "Região");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Rota, "Rota");
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entity.DocumentoParcelaReceber.Portador, "Portador");

            Master.GridConsulta.GridPanel.AddFilter(() => entity.Venda.Id, "Venda");
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entity.Venda.Atendimento.Comprador, "Comprador");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Id, "Contrato");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.NumeroDocumento, "Nr. Doc.");

            Master.GridConsulta.GridPanel.AddFilter(() => entity.CartaoContratoReceber.NumeroAutorizacao, "Autorização");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.CartaoContratoReceber.NumeroDoc, "NSU/Doc");

            // Date filters use Between so they take a range. Only Vencimento is given the master's
            // FILTER_VENCIMENTO name.
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.DataVencimento, OperatorEnum.Between, "Vencimento", filterName: Master.FILTER_VENCIMENTO);
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.DataEmissao, OperatorEnum.Between, "Emissão");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.DataRecebimento, OperatorEnum.Between, "Recebimento");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.DataCancelamento, OperatorEnum.Between, "Cancelamento");

            Master.GridConsulta.GridPanel.AddFilter(() => entity.DocumentoParcelaReceber.OperacaoRecebimento.FormaPagamento, "Forma Pag");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.RedeCartao, "Rede");
            Master.GridConsulta.GridPanel.AddFilter(() => entity.BandeiraCartao, "Bandeira");
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entity.IsCredito, "É Crédito?");
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entity.IsTEF, "É TEF?");

            // Called last, after every filter has been added, so it receives the panel with its
            // full filter set.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(Master.GridConsulta.GridPanel);

        }

        /// <summary>
        /// Builds the grid's search configuration: default ordering, client-side data loading and
        /// the column list. Every column path is rooted at the same view instance.
        /// </summary>
        private void PrepareGrid(ConsultaEventArgs args)
        {
            var entity = (CartaoParcelaReceberVW)Master.EntityInstance;

            // Rows are ordered by installment due date by default.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(new Expression<Func<object>>[] { () => entity.DocumentoParcelaReceber.DataVencimento });
            args.GridPanel.SearchConfig.Title = "Contas à Receber - Cartões";
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            // Builds a JavaScript arrow-function string that the client evaluates to fetch rows.
            // The ClientID is inserted unquoted, so with ClientID "ctl00_Grid" the text becomes
            // "((options) => getGridDataContasReceber(ctl00_Grid, options))". Row data is then
            // requested from RestUrl.
            args.GridPanel.SearchConfig.GetGridDataFn = "((options) => getGridDataContasReceber(" + args.GridPanel.ClientID + ", options))";
            args.GridPanel.SearchConfig.RestUrl = "/api/ContasReceber/GetCartoesGridData";


            // Narrow, unsortable, headerless icon column; the conditional renderer wraps a
            // camera-icon image renderer keyed to the first attachment.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.DocumentoParcelaReceber.PrimeiroAnexo,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera"))
                }
                );

            // Headerless status column drawn by the client-side function situacaoRenderer. It uses
            // the status Id, while the next column shows the status description.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.DocumentoParcelaReceber.Situacao.Id, new ColumnMetaData
                {
                    Sortable = true,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new CustomFnJavaScriptRenderer("situacaoRenderer")
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.DocumentoParcelaReceber.Situacao.Descricao,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Width = 100,
                    Header = "Situação",
                    Renderer = new TextRenderer()
                }
                );

            // Numeric identifiers use IntegerRenderer with left alignment, which matches the other
            // integer columns.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id,
                new ColumnMetaData()
                {
                    Alignment = Ext.Net.Alignment.Left,
                    Header = "Empresa",
                    Width = 80,
                    Renderer = new IntegerRenderer()
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id,
                new ColumnMetaData()
                {
                    Alignment = Ext.Net.Alignment.Left,
                    Width = 80,
                    Header = "Cliente",
                    Renderer = new IntegerRenderer()
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                new ColumnMetaData()
                {
                    Alignment = Ext.Net.Alignment.Right,
                    Header = "Nome",
                    Width = 300,
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.IsTEF,
                new ColumnMetaData()
                {
                    Header = "TEF",
                    Width = 50,
                    Renderer = new BooleanRendererPtBr(),
                    Alignment = Ext.Net.Alignment.Left
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.IsCredito,
                new ColumnMetaData()
                {
                    Header = "Crédito?",
                    Width = 80,
                    Renderer = new BooleanRendererPtBr(),
                    Alignment = Ext.Net.Alignment.Left
                }
                );

            // Sale number is shown but cannot be sorted.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.Venda.Id,
                new ColumnMetaData()
                {
                    Header = "Venda",
                    Sortable = false,
                    Width = 60,
                    Renderer = new IntegerRenderer(),
                    Alignment = Ext.Net.Alignment.Left
                }
                );

            // Added through AddColumnExtra, like Rede, Bandeira, Aut., NSU/Doc, Hr. Emissão and
            // Portador; the other columns use AddColumn.
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
            () => entity.Venda.Atendimento.Comprador,
            new ColumnMetaData()
            {
                Sortable = false,
                Header = "Comprador",
                Width = 150
            }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.DocumentoParcelaReceber.DocumentoContratoReceber.Id,
                new ColumnMetaData()
                {
                    Header = "Contrato",
                    Width = 80,
                    Renderer = new IntegerRenderer(),
                    Alignment = Ext.Net.Alignment.Left
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
               () => entity.DocumentoParcelaReceber.NumeroDocumento,
               new ColumnMetaData()
               {
                   Header = "Nr. Doc.",
                   Width = 130,
                   Alignment = Ext.Net.Alignment.Left
               }
               );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entity.RedeCartao.Descricao,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Rede",
                    Width = 120,
                    Renderer = new TextRenderer()
                }
            );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entity.BandeiraCartao.Descricao,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Bandeira",
                    Width = 120,
                    Renderer = new TextRenderer()
                }
            );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entity.CartaoContratoReceber.NumeroAutorizacao,
                new ColumnMetaData()
                {
                    Header = "Aut.",
                    Width = 50
                }
                );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entity.CartaoContratoReceber.NumeroDoc,
                new ColumnMetaData()
                {
                    Header = "NSU/Doc",
                    Width = 50
                }
                );

            // Parcela and the next column's QuantidadeParcelas show the installment number beside
            // the contract's installment count.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.DocumentoParcelaReceber.Parcela,
                new ColumnMetaData()
                {
                    Header = "Parcela",
                    Width = 80,
                    Renderer = new IntegerRenderer(),
                    Alignment = Ext.Net.Alignment.Left
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entity.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas,
                new ColumnMetaData()
                {
                    Header = "Qtd",
                    Width = 50,
                    Renderer = new IntegerRenderer(),
                    Alignment = Ext.Net.Alignment.Left
                }
                );



            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
             () => entity.DocumentoParcelaReceber.DataEmissao,
             new ColumnMetaData()
             {
                 Header = "Emissão",
                 Width = 100,
                 Renderer = new DateRenderer(),
                 Alignment = Ext.Net.Alignment.Left
             }
             );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
              () => entity.DocumentoParcelaReceber.HoraEmissao,
              new ColumnMetaData()
              {
                  Sortable = false,
                  Header = "Hr. Emissão",
                  Width = 80,
                  Renderer = new TimeRenderer(),
                  Alignment = Ext.Net.Alignment.Left
              }
              );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
               () => entity.DocumentoParcelaReceber.DataVencimento,
               new ColumnMetaData()
               {
                   Header = "Vencimento",
                   Width = 100,
                   Renderer = new DateRenderer(),
                   Alignment = Ext.Net.Alignment.Left
               }
               );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
               () => entity.DocumentoParcelaReceber.DataRecebimento,
               new ColumnMetaData()
               {
                   Header = "Recebimento",
                   Width = 100,
                   Renderer = new DateRenderer(),
                   Alignment = Ext.Net.Alignment.Left
               }
               );


            // "Valor" shows ValorCapitalTotal and "Recebido" shows ValorLiquidado, both drawn with
            // DoubleRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
               () => entity.DocumentoParcelaReceber.ValorCapitalTotal,
               new ColumnMetaData()
               {
                   Header = "Valor",
                   Width = 100,
                   Renderer = new DoubleRenderer(),
                   Alignment = Ext.Net.Alignment.Left
               }
               );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
               () => entity.DocumentoParcelaReceber.ValorLiquidado,
               new ColumnMetaData()
               {
                   Header = "Recebido",
                   Width = 100,
                   Renderer = new DoubleRenderer(),
                   Alignment = Ext.Net.Alignment.Left
               }
               );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
              () => entity.DocumentoParcelaReceber.Portador.Descricao,
              new ColumnMetaData()
              {
                  Sortable = true,
                  Header = "Portador",
                  Width = 150
              }
              );

            // These three paths are added to ExtraExpressions without a column header. Situacao.Id
            // is listed here as well as being a column, and Liquidado and OperacaoGeradora.Id
            // appear only here.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entity.DocumentoParcelaReceber.OperacaoGeradora.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entity.DocumentoParcelaReceber.Situacao.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entity.DocumentoParcelaReceber.Situacao.Liquidado);

        }

        /// <summary>
        /// Uses the runtime type from GetType(), which can be a class derived from FrmCartoes, as
        /// the logger name.
        /// </summary>
        private log4net.ILog GetLogger()
        {
            return LoggerUtils.GetLogger(GetType());
        }

        /// <summary>
        /// Hides the base Master with a strongly typed view. Every access casts again, and it
        /// throws InvalidCastException if the page's master is not a WMContaReceberConsulta.
        /// </summary>
        public new Master.Pages.WMContaReceberConsulta Master => (WMContaReceberConsulta)base.Master;
    }
}
