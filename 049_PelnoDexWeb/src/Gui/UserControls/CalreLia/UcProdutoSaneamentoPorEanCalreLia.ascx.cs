/*
 * Lets the user build a batch of product packagings, ask the business layer for CalreLia tax rules
 * by EAN, and apply them, using two grids: the packagings on the left and the batch items on the
 * right. OnInit wires the grid setup callbacks and the button direct events. On the first request,
 * OnLoad checks the module and then picks a mode: supplier invoice, a key that was already set,
 * the open complete batch, or the start button. The batch key is kept in a hidden control and sent
 * to both grid stores as a custom parameter. Each button handler re-reads the batch from the
 * database by that key, calls one business method and then reloads the grids.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using System.Reflection.Emit;
using System.Data.Sql;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.CalreLia;
using PelnoDex.Business.Integracoes.CalreLia;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.CalreLia.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using PelnoDex.Business.Sistema;

namespace PelnoDex.Web.Gui.UserControls.CalreLia
{
    public partial class UcProdutoSaneamentoPorEanCalreLia : System.Web.UI.UserControl
    {
        /// <summary>
        /// Defaults to Completo. Only NotaFiscalFornecedor changes what OnLoad does: it hides the
        /// product grid and the button column and returns before any batch is loaded, so in that
        /// mode LoadNotaFiscalFornecedorInfo must supply the key.
        /// </summary>
        public CalreLiaTipoOperacaoSaneamentoEnum TipoOperacao { get; set; } = CalreLiaTipoOperacaoSaneamentoEnum.Completo;

        /// <summary>
        /// Name of the store parameter that carries the batch key on each grid request.
        /// LoadNotaFiscalFornecedorInfo writes the same text literally in client script, so the two
        /// must stay equal.
        /// </summary>
        public const string CALRELIA_SANEAMENTO_FISCAL_PARAMETER_KEY = "CalreLiaSaneamentoFiscalPrimaryKey";

        /// <summary>
        /// The batch key lives in a hidden control, so it travels with the page between direct
        /// events. It stays empty until a batch is started, resumed or given. Every handler below
        /// reads it to load the batch again.
        /// </summary>
        public string CalreLiaSaneamentoFiscalPrimaryKey
        {
            get
            {
                // OnLoad and the items grid filter setup test this getter's result for emptiness
                // to decide whether a batch is known.
                return this.hiddenCalreLiaSaneamentoFiscalPrimaryKey.StatelessValue.FormatString();
            }
            set
            {
                this.hiddenCalreLiaSaneamentoFiscalPrimaryKey.StatelessValue = value;
            }

        }

        /// <summary>
        /// Runs on every request, first load and postbacks alike, so the direct event and grid
        /// callbacks are attached again each time the control is rebuilt.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The grid control calls these two handlers to build its filter list and its columns.
            // Each grid also gets its own hidden control to hold its pre-filters.
            this.ucConsultaProdutos.PrepareGridFilters += this.ucConsultaProdutos_PrepareGridFilters;
            this.ucConsultaProdutos.PrepareGrid += this.ucConsultaProdutos_PrepareGrid;
            this.ucConsultaProdutos.GridPanel.HiddenPreFilters = this.hiddenUcConsultaProdutosPreFilters;

            // The product grid is shown without its strip, with a fixed column layout and a
            // one-pixel border. The items grid below gets the same settings, except the border
            // width.
            this.ucConsultaProdutos.IsHideStrip = true;
            this.ucConsultaProdutos.IsNotCostumizableGrid = true;
            this.ucConsultaProdutos.GridPanel.Border = true;
            this.ucConsultaProdutos.GridPanel.BorderWidth = 1;

            this.ucConsultaSaneamentoItems.PrepareGridFilters += this.ucConsultaSaneamentoItems_PrepareGridFilters;
            this.ucConsultaSaneamentoItems.PrepareGrid += this.ucConsultaSaneamentoItems_PrepareGrid;
            this.ucConsultaSaneamentoItems.GridPanel.HiddenPreFilters = this.hiddenUcConsultaSaneamentoItemsPreFilters;
            this.ucConsultaSaneamentoItems.IsHideStrip = true;
            this.ucConsultaSaneamentoItems.IsNotCostumizableGrid = true;
            this.ucConsultaSaneamentoItems.GridPanel.Border = true;

            // Ext.Net direct events run these handlers on the server without a full page reload.
            // Their UI changes go back to the browser as script, which is why the handlers show
            // and hide panels through methods instead of re-rendering the page.
            this.btnAdicionar.DirectEvents.Click.Event += this.btnAdicionar_Click;
            this.btnAdicionarTodos.DirectEvents.Click.Event += this.btnAdicionarTodos_Click;
            this.btnRemover.DirectEvents.Click.Event += this.btnRemover_Click;
            this.btnRemoverTodos.DirectEvents.Click.Event += this.btnRemoverTodos_Click;
            this.btnBuscarRegras.DirectEvents.Click.Event += this.btnBuscarRegras_Click;
            this.btnSanear.DirectEvents.Click.Event += this.btnSanear_Click;

            // The start button is wired with DirectClick rather than DirectEvents.Click.Event, but
            // it likewise runs a server handler.
            this.buttonIniciarSaneamento.DirectClick += this.buttonIniciarSaneamento_Click;
        }

        /// <summary>
        /// The module check runs on every request, postbacks included. When the company lacks the
        /// module, the exception panel is shown and nothing else on the page is set up.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                if(!ModuloBusiness.HasModuloCalreLia(empresa))
                {
                    this.MostrarExcecao(new Exception("Módulo não ativado."));
                    return;
                }

                // Only the first request picks a mode, checked in this order: supplier invoice, a
                // key set beforehand, the open complete batch, and finally the start button.
                // Postbacks keep whatever panels and key that choice left behind.
                if (!IsPostBack)
                {
                    if(this.TipoOperacao == CalreLiaTipoOperacaoSaneamentoEnum.NotaFiscalFornecedor)
                    {
                        this.btnFechar.Visible = true;
                        // The close handler hides the container two levels above the main panel,
                        // so this mode expects the control to be hosted inside such nested
                        // containers. The script is appended to any existing handler.
                        this.btnFechar.Listeners.Click.Handler += this.panelPrincipal.ClientID + ".ownerCt.ownerCt.hide();";

                        this.panelLeft.Hidden = true;
                        this.panelButtons.Hidden = true;

                        // Hiding alone does not free the space. The left column gets a near-zero
                        // share and the button column a width of 0, so the right column with share
                        // 1 fills the whole width.
                        this.panelLeft.ColumnWidth = 0.0001;
                        this.panelButtons.Width = 0;
                        this.panelRight.ColumnWidth = 1;

                        // Returns without loading a batch. The key arrives later through
                        // LoadNotaFiscalFornecedorInfo.
                        return;
                    }

                    // The key is a public property, so a host can set it before load. A key set
                    // that way wins over looking up an open batch.
                    if (!StringUtils.IsEmpty(this.CalreLiaSaneamentoFiscalPrimaryKey))
                    {
                        this.CarregarNovoSaneamento(this.CalreLiaSaneamentoFiscalPrimaryKey);
                        return;
                    }

                    var calreliaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

                    // A null result means there is no open complete batch, and the user is offered
                    // the start button instead.
                    var calreliaSaneamentoFiscal = calreliaSaneamentoBusiness.GetSaneamentoCompletoAberto();
                    if (calreliaSaneamentoFiscal != null)
                    {
                        this.CarregarNovoSaneamento(calreliaSaneamentoFiscal.PrimaryKey);
                        return;
                    }

                    this.MostrarButtonIniciarSaneamento();
                }
            }
            catch(Exception exception)
            {
                // Any failure during load, including the module lookup, replaces the whole UI with
                // the message panel.
                this.MostrarExcecao(exception);
            }
        }

        /// <summary>
        /// Switches to the working view. The north region holds both the start and exception
        /// panels, so it is hidden as well. The client script re-lays out the owning container only
        /// if one exists, because a standalone panel has no ownerCt.
        /// </summary>
        private void MostrarPaineisSaneamento()
        {
            this.panelIniciarSaneamento.Hide();
            this.panelExcecao.Hide();

            this.panelNorth.Hide();
            this.panelPrincipal.Show();
            ControlUtils.Call(@"if (" + this.panelPrincipal.ClientID + @".ownerCt) " + this.panelPrincipal.ClientID + @".ownerCt.doLayout();");
        }


        /// <summary>
        /// Shows the start panel and hides the main panel. The exception panel is left as it was.
        /// </summary>
        private void MostrarButtonIniciarSaneamento()
        {
            this.panelNorth.Show();
            this.panelIniciarSaneamento.Show();
            this.panelPrincipal.Hide();
        }

        /// <summary>
        /// Only the exception's Message text reaches the user. The north region is shown with the
        /// exception panel in place of the start panel.
        /// </summary>
        private void MostrarExcecao(Exception exception)
        {
            this.labelExcecao.Text = exception.Message;

            this.panelNorth.Show();
            this.panelIniciarSaneamento.Hide();
            this.panelExcecao.Show();
            this.panelPrincipal.Hide();
        }

        /// <summary>
        /// Creates and saves a new batch for the logged company and user. The caller uses only the
        /// PrimaryKey of the returned object.
        /// </summary>
        private CalreLiaSaneamentoFiscalVO IniciarNovoSaneamento()
        {
            var empresa = PageUtils.GetEmpresaLogada(this.Page);
            var usuario = PageUtils.GetUsuarioLogado(this.Page);
            var calreliaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

            return calreliaSaneamentoBusiness.CreateAndSaveSaneamentoFiscal();
        }

        /// <summary>
        /// The empty VO is filled from the key only so that its Id can be read for the title. No
        /// database read happens here.
        /// </summary>
        private void CarregarNovoSaneamento(string calreliaSaneamentoFiscalPrimaryKey)
        {
            var calreliaSaneamentoFiscal = new CalreLiaSaneamentoFiscalVO();
            calreliaSaneamentoFiscal.SetPrimaryKey(calreliaSaneamentoFiscalPrimaryKey);

            this.CalreLiaSaneamentoFiscalPrimaryKey = calreliaSaneamentoFiscalPrimaryKey;

            // The key is added as a custom parameter on each grid's store, and the primary store
            // parameters are replaced so that later requests carry it. Both grids need this for
            // their REST calls to see the batch.
            this.ucConsultaProdutos.GridPanel.CustomParameters.Add(new Ext.Net.Parameter(CALRELIA_SANEAMENTO_FISCAL_PARAMETER_KEY, this.CalreLiaSaneamentoFiscalPrimaryKey, Ext.Net.ParameterMode.Value));
            this.ucConsultaProdutos.GridPanel.ReplaceStorePrimaryCustomParameters();

            this.ucConsultaSaneamentoItems.GridPanel.CustomParameters.Add(new Ext.Net.Parameter(CALRELIA_SANEAMENTO_FISCAL_PARAMETER_KEY, this.CalreLiaSaneamentoFiscalPrimaryKey, Ext.Net.ParameterMode.Value));
            this.ucConsultaSaneamentoItems.GridPanel.ReplaceStorePrimaryCustomParameters();

            // The Id is formatted with no decimals. For example, Id 37 gives "Informações -
            // Saneamento: 37".
            this.panelInformacoes.Title = $"Informações - Saneamento: {calreliaSaneamentoFiscal.Id:0}";

            this.MostrarPaineisSaneamento();

            // Only the items grid is reloaded here, and the reload script goes through
            // CallOnReadyEnd instead of running immediately.
            ControlUtils.CallOnReadyEnd(ExtHelper.ReloadGrid(this.ucConsultaSaneamentoItems.GridPanel));
        }

        /// <summary>
        /// Creates the batch and then loads it by its new key. If either step fails, an application
        /// error dialog is shown and the start panel stays in place.
        /// </summary>
        private void buttonIniciarSaneamento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var calreliaSaneamentoFiscal = this.IniciarNovoSaneamento();

                this.CarregarNovoSaneamento(calreliaSaneamentoFiscal.PrimaryKey);
            }
            catch(Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        /// <summary>
        /// Adds the packagings selected in the left grid to the batch. With no selection it throws
        /// before any database work, and the catch shows the message.
        /// </summary>
        private void btnAdicionar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (this.ucConsultaProdutos.GridPanel.RowSelecionModel.SelectedRows.Count == 0)
                    throw new InvalidOperationException("É necessário selecionar pelo menos uma linha no grid.");

                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var calreliaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

                // The batch is read again from the database on every click, using the key from the
                // hidden control, so no batch object is kept between requests.
                var calreliaSaneamentoFiscal = calreliaSaneamentoBusiness.GetSaneamentoFromBd(this.CalreLiaSaneamentoFiscalPrimaryKey);

                // The record ids of the product grid are packaging keys. This query is deferred:
                // it is evaluated only when the business method enumerates it.
                var produtoEmbalagemPrimaryKeyList = from x in this.ucConsultaProdutos.GridPanel.RowSelecionModel.SelectedRows select x.RecordID;

                calreliaSaneamentoBusiness.AdicionarSaneamentoFiscalItemSelecionadoList(calreliaSaneamentoFiscal, produtoEmbalagemPrimaryKeyList);

                // Both grids are reloaded so each one shows the change. The product selection is
                // then cleared so its record ids are not sent again on the next click.
                this.ucConsultaProdutos.ReloadGrid();

                this.ucConsultaSaneamentoItems.ReloadGrid();
                this.ucConsultaProdutos.GridPanel.ClearSelectionModel();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        /// <summary>
        /// Asks the business layer to add every packaging to the batch. The grid selection is not
        /// read at all.
        /// </summary>
        private void btnAdicionarTodos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var calreliaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

                var calreliaSaneamentoFiscal = calreliaSaneamentoBusiness.GetSaneamentoFromBd(this.CalreLiaSaneamentoFiscalPrimaryKey);

                calreliaSaneamentoBusiness.AdicionarSaneamentoFiscalItemProdutosEmbalagensAll(calreliaSaneamentoFiscal);

                this.ucConsultaProdutos.ReloadGrid();

                this.ucConsultaSaneamentoItems.ReloadGrid();
                this.ucConsultaProdutos.GridPanel.ClearSelectionModel();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        /// <summary>
        /// Removes the selected batch items. Afterwards both grids are reloaded and the product
        /// grid's selection is cleared.
        /// </summary>
        private void btnRemover_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var calreliaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

                var calreliaSaneamentoFiscal = calreliaSaneamentoBusiness.GetSaneamentoFromBd(this.CalreLiaSaneamentoFiscalPrimaryKey);

                // The record ids here are batch item keys, not packaging keys, because this grid
                // is bound to CalreLiaSaneamentoFiscalItemVO. An empty selection is passed through
                // as is, with no guard like the one on add.
                var saneamentoFiscalItemPrimaryKeyList = from x in this.ucConsultaSaneamentoItems.GridPanel.RowSelecionModel.SelectedRows select x.RecordID;

                calreliaSaneamentoBusiness.RemoveSaneamentoItemPedentesFromSelecionadoList(calreliaSaneamentoFiscal, saneamentoFiscalItemPrimaryKeyList);

                this.ucConsultaProdutos.ReloadGrid();

                this.ucConsultaSaneamentoItems.ReloadGrid();
                this.ucConsultaProdutos.GridPanel.ClearSelectionModel();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        /// <summary>
        /// Passes only the batch to RemoveAllSaneamentoItemPendentes. No selection is read, and
        /// both grids are reloaded afterwards.
        /// </summary>
        private void btnRemoverTodos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var calreliaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

                var calreliaSaneamentoFiscal = calreliaSaneamentoBusiness.GetSaneamentoFromBd(this.CalreLiaSaneamentoFiscalPrimaryKey);

                calreliaSaneamentoBusiness.RemoveAllSaneamentoItemPendentes(calreliaSaneamentoFiscal);

                this.ucConsultaProdutos.ReloadGrid();

                this.ucConsultaSaneamentoItems.ReloadGrid();
                this.ucConsultaProdutos.GridPanel.ClearSelectionModel();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        /// <summary>
        /// Asks the business layer to update the remaining items' rules by EAN for this batch. Only
        /// the items grid is reloaded afterwards.
        /// </summary>
        private void btnBuscarRegras_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var calreliaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

                var calreliaSaneamentoFiscal = calreliaSaneamentoBusiness.GetSaneamentoFromBd(this.CalreLiaSaneamentoFiscalPrimaryKey);
                calreliaSaneamentoBusiness.UpdateRegrasCalreLiaRestantesPorEanFromApi(calreliaSaneamentoFiscal);

                this.ucConsultaSaneamentoItems.ReloadGrid();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        /// <summary>
        /// Runs the EAN-based apply step on the re-read batch. Only the items grid is reloaded; the
        /// product grid keeps its current page.
        /// </summary>
        private void btnSanear_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var calreliaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

                var calreliaSaneamentoFiscal = calreliaSaneamentoBusiness.GetSaneamentoFromBd(this.CalreLiaSaneamentoFiscalPrimaryKey);
                calreliaSaneamentoBusiness.ExecuteSaneamentoPorEan(calreliaSaneamentoFiscal);

                this.ucConsultaSaneamentoItems.ReloadGrid();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        /// <summary>
        /// entityInstance is never filled. It serves only as the root of the lambdas that name
        /// property paths for the filters.
        /// </summary>
        private void ucConsultaProdutos_PrepareGridFilters()
        {
            ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();

            this.ucConsultaProdutos.GridPanel.InitFilters(entityInstance);

            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto, "Produto");
            // The packaging Id filter uses exact match, while Descrição and EAN below use
            // contains. The filters without an operator use the grid's default.
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Id, Veltatec.Data.Framework.Enum.OperatorEnum.Igual, "Embalagem");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Descricao, Veltatec.Data.Framework.Enum.OperatorEnum.Contendo, "Descrição");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Ean, Veltatec.Data.Framework.Enum.OperatorEnum.Contendo, "EAN");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.ProdutoUnidade, "Unidade");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.RegraTributaria, "Regra Tr.");

            // These paths go through Produto and RegraTributaria, so users can filter packagings
            // by product classification and by the current rule's CSTs.
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto.Marca, "Marca");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto.Grupo, "Grupo");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto.SubGrupo, "SubGrupo");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto.Secao, "Seção");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto.Familia, "Família");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto.Linha, "Linha");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto.Modelo, "Modelo");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto.Cor, "Cor");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.Produto.NCM, "NCM");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.RegraTributaria.CstIcmsSaida, "CST ICMS");
            this.ucConsultaProdutos.GridPanel.AddFilter(() => entityInstance.RegraTributaria.CstPisSaida, "CST PIS/COFINS");

        }

        /// <summary>
        /// Sets up the product grid: ordered by packaging Id, 100 rows per page, and no automatic
        /// load, so rows appear only after an explicit reload. Any error shows only its message.
        /// </summary>
        private void ucConsultaProdutos_PrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();

                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();

                args.GridPanel.StorePrimary.AutoLoad = false;
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                // Turns on the multi-row selection that btnAdicionar_Click reads.
                args.GridPanel.SetMultiSelection(null, null, null);

                args.GridPanel.SearchConfig.UseClientSideRenderer = true;
                args.GridPanel.SearchConfig.RestUrl = @"api/CalreLiaSaneamento/GetProdutoEmbalagensNaoSaneados";
                // Builds a JavaScript arrow function as text. For a grid whose client id is G it
                // becomes "((options) => ucProdutoSaneamentoPorEanCalreLia_GetGridData(G,
                // options))", so that client function must exist on the page.
                args.GridPanel.SearchConfig.GetGridDataFn = "((options) => ucProdutoSaneamentoPorEanCalreLia_GetGridData(" + args.GridPanel.ClientID + ", options))";

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData() { Header = "Embalagem", Width = 90 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Produto.Id, new ColumnMetaData() { Header = "Produto", Width = 60 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Ean, new ColumnMetaData() { Header = "Ean", Width = 110 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Descricao, new ColumnMetaData() { Header = "Descrição", Width = 300 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoUnidade.Sigla, new ColumnMetaData() { Header = "UN", Width = 40 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributaria.Id, new ColumnMetaData() { Header = "Regra", Width = 50 });
                // The CalreLia-module columns show the rule currently on the packaging, so it can
                // be compared with the rule that the items grid shows from the service.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.Id, new ColumnMetaData() { Header = "Regra IM.", Width = 70 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.CalreLiaRegraTributaria.Id, new ColumnMetaData() { Header = "CalreLia", Width = 70 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Produto.NCM.Id, new ColumnMetaData() { Header = "NCM", Width = 70 });
                // EX is read from the product and shown through TextRenderer.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Produto.ExTipi, new ColumnMetaData()
                {
                    Width = 40,
                    Header = "EX",
                    Renderer = new TextRenderer()
                });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Produto.Cest.Id, new ColumnMetaData()
                {
                    Width = 70,
                    Header = "CEST"
                });
                // From here on the tax columns come from RegraTributariaModuloCalreLia rather than
                // RegraTributaria, and only these columns are marked sortable.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.CstIcmsSaida.Id, new ColumnMetaData() { Sortable = true, Header = "CST ICMS", Width = 70 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.AliquotaIcmsSaida, new ColumnMetaData() { Sortable = true, Header = "ICMS(%)", Width = 80, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.AliquotaReducaoIcmsSaida, new ColumnMetaData() { Sortable = true, Header = "Red ICMS(%)", Width = 80, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.AliquotaIcmsStSaida, new ColumnMetaData() { Sortable = true, Header = "ICMS ST(%)", Width = 80, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.MvaSaida, new ColumnMetaData() { Sortable = true, Header = "MVA(%)", Width = 60, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.CstPisSaida.Id, new ColumnMetaData() { Sortable = true, Header = "CST PIS", Width = 80 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.AliquotaPisSaida, new ColumnMetaData() { Sortable = true, Header = "PIS(%)", Width = 70, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.CstCofinsSaida.Id, new ColumnMetaData() { Sortable = true, Header = "CST COFINS", Width = 80 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.AliquotaCofinsSaida, new ColumnMetaData() { Sortable = true, Header = "COFINS(%)", Width = 70, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.CstIpiSaida.Id, new ColumnMetaData() { Sortable = true, Header = "CST IPI", Width = 80 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributariaModuloCalreLia.AliquotaIpiSaida, new ColumnMetaData() { Sortable = true, Header = "IPI(%)", Width = 70, Renderer = new DoubleRenderer() });
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }

        }


        /// <summary>
        /// Builds the items grid filters. The company and batch pre-filters need a batch object, so
        /// when the key is empty or no batch is found, a VO built from a fixed key takes its place.
        /// </summary>
        private void ucConsultaSaneamentoItems_PrepareGridFilters()
        {
            // The company here comes from GetEmpresaVWLogada and is cast to EmpresaVO, unlike the
            // other handlers, which call GetEmpresaLogada.
            var empresa = (EmpresaVO)PageUtils.GetEmpresaVWLogada(this.Page);
            var usuario = PageUtils.GetUsuarioLogado(this.Page);

            CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal;
            var calreliaSaneaentoFiscalBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

            if (StringUtils.IsEmpty(this.CalreLiaSaneamentoFiscalPrimaryKey))
            {
                calreliaSaneamentoFiscal = new CalreLiaSaneamentoFiscalVO();
                calreliaSaneamentoFiscal.SetPrimaryKey("0|0|");
            }
            else
            {
                calreliaSaneamentoFiscal = calreliaSaneaentoFiscalBusiness.GetSaneamentoFromBd(this.CalreLiaSaneamentoFiscalPrimaryKey);
                if (calreliaSaneamentoFiscal == null)
                {
                    calreliaSaneamentoFiscal = new CalreLiaSaneamentoFiscalVO();
                    calreliaSaneamentoFiscal.SetPrimaryKey("0|0|");
                }
            }

            CalreLiaSaneamentoFiscalItemVO entityInstance = new CalreLiaSaneamentoFiscalItemVO();

            this.ucConsultaSaneamentoItems.GridPanel.InitFilters(entityInstance);
            // The two pre-filters limit rows to the batch's company and batch Id. They are added
            // through the control's AddPreFilter rather than the grid's AddFilter.
            this.ucConsultaSaneamentoItems.AddPreFilter(() => entityInstance.CalreLiaSaneamentoFiscal.Empresa.Id, calreliaSaneamentoFiscal.Empresa.Id);
            this.ucConsultaSaneamentoItems.AddPreFilter(() => entityInstance.CalreLiaSaneamentoFiscal.Id, calreliaSaneamentoFiscal.Id);
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto, "Produto");

            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem, "Embalagem", true);
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Descricao, Veltatec.Data.Framework.Enum.OperatorEnum.Contendo, "Descrição");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Ean, Veltatec.Data.Framework.Enum.OperatorEnum.Contendo, "EAN");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.ProdutoUnidade, "Unidade");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.RegraTributaria, "Regra Tr.");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.RegraTributariaModuloCalreLia, "Regra IM.");
            // This filter matches the CalreLia rule by its Id, while the two CST filters at the
            // end read fields of that same rule.
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.CalreLiaRegraTributaria.Id, "CalreLia");


            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Marca, "Marca");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Grupo, "Grupo");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.SubGrupo, "SubGrupo");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Secao, "Seção");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Familia, "Família");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Linha, "Linha");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Modelo, "Modelo");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Cor, "Cor");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.NCM, "NCM");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.CalreLiaRegraTributaria.CstIcms, "CST ICMS");
            this.ucConsultaSaneamentoItems.GridPanel.AddFilter(() => entityInstance.CalreLiaRegraTributaria.CstPisCofinsSaida, "CST PIS/COF.");

        }

        /// <summary>
        /// Sets up the items grid the same way as the product grid, but for item VOs ordered by
        /// packaging Id. Both grids call the same client function; they differ only in grid client
        /// id and RestUrl.
        /// </summary>
        private void ucConsultaSaneamentoItems_PrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                CalreLiaSaneamentoFiscalItemVO entityInstance = new CalreLiaSaneamentoFiscalItemVO();

                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.ProdutoEmbalagem.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();

                args.GridPanel.StorePrimary.AutoLoad = false;
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                args.GridPanel.SetMultiSelection(null, null, null);

                args.GridPanel.SearchConfig.UseClientSideRenderer = true;
                args.GridPanel.SearchConfig.RestUrl = @"api/CalreLiaSaneamento/GetSaneamentoFiscalItems";
                args.GridPanel.SearchConfig.GetGridDataFn = "((options) => ucProdutoSaneamentoPorEanCalreLia_GetGridData(" + args.GridPanel.ClientID + ", options))";

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData() { Header = "Embalagem", Width = 90 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Produto.Id, new ColumnMetaData() { Header = "Produto", Width = 60 });
                // Estado is an enum rendered through EnumRenderer. It is the only column in either
                // grid with that renderer.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Estado, new ColumnMetaData() { Header = "Estado", Width = 112, Renderer = new EnumRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Ean, new ColumnMetaData() { Header = "Ean", Width = 110 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData() { Header = "Descrição", Width = 300 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData() { Header = "UN", Width = 40 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.RegraTributaria.Id, new ColumnMetaData() { Header = "Regra", Width = 50 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id, new ColumnMetaData() { Header = "Regra IM.", Width = 70 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.Id, new ColumnMetaData() { Header = "CalreLia", Width = 70 });
                // Unlike the product grid, NCM, EX and CEST here come from the CalreLia rule, not
                // from the product. PIS and COFINS share a single CST column.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.Ncm, new ColumnMetaData() { Header = "NCM", Width = 70 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.ExcecaoIcms, new ColumnMetaData()
                {
                    Width = 40,
                    Header = "EX",
                    Renderer = new TextRenderer()
                });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.Cest, new ColumnMetaData()
                {
                    Width = 70,
                    Header = "CEST"
                });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.CstIcms, new ColumnMetaData() { Sortable = true, Header = "CST ICMS", Width = 80 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.AliquotaIcms, new ColumnMetaData() { Sortable = true, Header = "ICMS(%)", Width = 70, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.ReducaoIcms, new ColumnMetaData() { Sortable = true, Header = "Red ICMS(%)", Width = 80, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.AliquotaIcmsSt, new ColumnMetaData() { Sortable = true, Header = "ICMS ST(%)", Width = 80, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.Iva, new ColumnMetaData() { Sortable = true, Header = "MVA(%)", Width = 60, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.CstPisCofinsSaida, new ColumnMetaData() { Sortable = true, Header = "CST PIS/COFINS", Width = 120 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.AliquotaPis, new ColumnMetaData() { Sortable = true, Header = "PIS(%)", Width = 70, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.AliquotaCofins, new ColumnMetaData() { Sortable = true, Header = "COFINS(%)", Width = 70, Renderer = new DoubleRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.CstIpiSaida, new ColumnMetaData() { Sortable = true, Header = "CST IPI", Width = 80 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CalreLiaRegraTributaria.AliquotaIpi, new ColumnMetaData() { Sortable = true, Header = "IPI(%)", Width = 70, Renderer = new DoubleRenderer() });
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Entry point for supplier-invoice mode, called by the host with company, user and
        /// invoice. The business layer returns the batch prepared for that invoice. Its key is
        /// stored and pushed into both client stores by script, because CarregarNovoSaneamento is
        /// not used in this mode.
        /// </summary>
        public void LoadNotaFiscalFornecedorInfo(
            EmpresaVO empresa,
            UsuarioVO usuario,
            NotaFiscalFornecedorVO notaFiscalFornecedor
            )
        {
            var calreliaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresa, usuario);

            var calreliaSaneamentoFiscal = calreliaSaneamentoBusiness.GetAndPrepareSaneamentoForNotaFiscalFornecedor(notaFiscalFornecedor);

            // Clears the grid panel's pre-filters before the new key is stored.
            this.ucConsultaSaneamentoItems.GridPanel.ClearPreFilters();

            this.CalreLiaSaneamentoFiscalPrimaryKey = calreliaSaneamentoFiscal.PrimaryKey;
            // Writes the key straight into the client store's customParameters. For a store S and
            // key K the script is "S.customParameters['CalreLiaSaneamentoFiscalPrimaryKey'] =
            // 'K';".
            ControlUtils.Call(this.ucConsultaProdutos.GridPanel.StorePrimary.ClientID + @".customParameters['CalreLiaSaneamentoFiscalPrimaryKey'] = '" + calreliaSaneamentoFiscal.PrimaryKey + @"';");
            ControlUtils.Call(this.ucConsultaSaneamentoItems.GridPanel.StorePrimary.ClientID + @".customParameters['CalreLiaSaneamentoFiscalPrimaryKey'] = '" + calreliaSaneamentoFiscal.PrimaryKey + @"';");
            // Only the items grid is reloaded, because in this mode the product grid is hidden by
            // OnLoad.
            this.ucConsultaSaneamentoItems.ReloadGrid();


        }

    }
}
