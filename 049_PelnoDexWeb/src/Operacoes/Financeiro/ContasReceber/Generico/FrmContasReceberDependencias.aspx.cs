/*
 * Lists the receivable parcel rows of one generating operation, whose key comes from the query
 * string, in the master page's consultation grid, and shows the sale behind the selected row next
 * to a grid of its attendance items. Page_Load wires the grid-preparation and row-select handlers
 * on every request. When a single row is selected, GridConsultaRowSelect finds the VendaVO whose
 * Operacao matches the row's OperacaoGeradora, fills the sale labels and stores the attendance
 * primary key in hiddenAtendimentoPrimaryKey, then reloads gridProdutos. That hidden field is the
 * state shared with gridProdutos_PrepareGridFilters, which turns it into the item grid's
 * pre-filters.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Business.Operacoes.Financeiro.ContasReceber;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Generico
{
    public partial class FrmContasReceberDependencias : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Filled from the "TabId" query parameter on every load; the shown code only assigns it.
        /// </summary>
        public string TabPanelId { get; set; }

        /// <summary>
        /// Composite key string of the generating operation. gridConsulta_PrepareGridFilters passes
        /// it to OperacaoVO.SetPrimaryKey to obtain both Id and Empresa.Id for the pre-filters. It
        /// is null when the query parameter is absent.
        /// </summary>
        public string OperacaoGeradoraPrimaryKey { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, so it happens before OnInit and Page_Load of this page, after the
            // base PreInit work.
            UcGridPanel.SetLockingGridView( this.Context );
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Adapts the shared master layout: the product panel is shown, the information panel
            // hidden, both grid top bars hidden and the consultation panel bordered.
            this.Master.pnlProduto.Hidden = false;
            this.Master.panelInformacoes.Hidden = true;
            this.Master.GridConsulta.TopBar.Hidden = true;
            this.gridProdutos.TopBar.Hidden = true;
            this.Master.panelConsulta.Border = true;
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // QueryString returns null for a missing parameter, and the cast keeps that null.
                this.OperacaoGeradoraPrimaryKey = ( string )Request.QueryString[ "OperacaoGeradoraPrimaryKey" ];
                this.TabPanelId = Request.QueryString[ "TabId" ];

                // Must be set before the PrepareGrid handlers run, since both grid callbacks cast
                // EntityInstance to DocumentoParcelaReceberVO and use it as the template for
                // column and filter expressions.
                this.Master.EntityInstance = new DocumentoParcelaReceberVO();
                // Handlers are attached again on every request because the page object, with its
                // event subscriptions, is rebuilt per request.
                this.Master.PrepareGrid += this.gridConsulta_FrmLoad;
                this.Master.PrepareGridFilters += this.gridConsulta_PrepareGridFilters;

                // The item grid reuses the outer master of this page's master, and its pre-filters
                // are kept in the gridProdutosHiddenPreFilters hidden field.
                this.gridProdutos.Master = this.Master.Master;
                this.gridProdutos.PrepareGrid += this.gridProdutos_FrmLoad;
                this.gridProdutos.GridPanel.HiddenPreFilters = this.gridProdutosHiddenPreFilters;
                this.gridProdutos.PrepareGridFilters += this.gridProdutos_PrepareGridFilters;

                // Single selection on the grid; GridConsultaRowSelect still checks the selected
                // count itself.
                this.Master.IsMultiSelection = false;
                this.Master.GridConsulta.GridPanel.RowSelecionModel.DirectEvents.RowSelect.Event += this.GridConsultaRowSelect;
                // Client script run before the server row-select event: when the selection model's
                // markedAll flag is set it returns false and cancels the call; otherwise it blocks
                // the screen. {0} is the block script and {1} the selection model's client id;
                // doubled braces are literal braces in String.Format.
                this.Master.GridConsulta.GridPanel.RowSelecionModel.DirectEvents.RowSelect.Before += String.Format( "if ({1}.markedAll) {{ return false; }} else {{ {0} }}", ExtHelper.BlockScreen(), this.Master.GridConsulta.GridPanel.RowSelecionModel.ClientID );
                // Unblocks the screen once the server call completes, pairing with the block in
                // the Before script.
                this.Master.GridConsulta.GridPanel.RowSelecionModel.DirectEvents.RowSelect.Complete += ExtHelper.UnblockScreen();
            }
            catch (Exception ex)
            {
                // Setup errors are shown to the user instead of propagating out of Page_Load.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void GridConsultaRowSelect(Object sender, EventArgs e)
        {
            try
            {
                // Takes the first selection model and expects a RowSelectionModel; the as cast
                // yields null for any other type.
                var rowSelectionModel = this.Master.GridConsulta.GridPanel.SelectionModel[ 0 ] as Ext.Net.RowSelectionModel;

                if (rowSelectionModel.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }
                if (rowSelectionModel.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.", null);
                    return;
                }

                // Only the first selected row is used, which the count checks above keep to
                // exactly one.
                var parcelaSelecionada = this.Master.GetParcelasSelecionadas( null ).First();

                DocumentoParcelaReceberVO parcela = new DocumentoParcelaReceberVO();
                // Loads just OperacaoGeradora.Id and its Empresa.Id for the selected row, matched
                // by its primary key. The new instance only supplies the lambda paths and is then
                // replaced by the query result.
                parcela = EntityUtils.GetEntityByCriteria( 
                                parcela, 
                                ExpressionList.New( 
                                    () => parcela.OperacaoGeradora.Id, 
                                    () => parcela.OperacaoGeradora.Empresa.Id ), 
                                DetachedCriteria.NewFromKeys( 
                                    parcela, 
                                    parcelaSelecionada.PrimaryKey ) );

                VendaVO venda = new VendaVO();
                // Finds the sale whose Operacao Id and company equal the row's generating
                // operation, fetching only the sale id and the attendance id, company, net total
                // and date shown below.
                venda = EntityUtils.GetEntityByCriteria(
                              venda,
                              ExpressionList.New(
                                  () => venda.Id,
                                  () => venda.Atendimento.Id,
                                  () => venda.Atendimento.Empresa.Id,
                                  () => venda.Atendimento.ValorTotalLiquido,
                                  () => venda.Atendimento.DataHora ),
                              DetachedCriteria.New(
                                  () => venda.Operacao.Id == parcela.OperacaoGeradora.Id,
                                  () => venda.Operacao.Empresa.Id == parcela.OperacaoGeradora.Empresa.Id ) );

                // With no linked sale, the labels and hidden key are cleared, so the item grid
                // falls back to its -1 pre-filter on reload.
                if (venda == null)
                {
                    this.lblVenda.SetTextValue("");
                    this.lvlDataVenda.SetTextValue("");
                    this.lvlTotalVenda.SetTextValue("");
                    this.hiddenAtendimentoPrimaryKey.SetValueCall("");
                    ControlUtils.ShowMessageBox("A parcela não está vinculada à nenhuma venda!", null);
                }
                else
                {
                    this.lblVenda.SetTextValue(venda.Id);
                    this.lvlDataVenda.SetTextValue(venda.Atendimento.DataHora.FormatDate());
                    this.lvlTotalVenda.SetTextValue(venda.Atendimento.ValorTotalLiquido);
                    // The stored attendance primary key is read back by
                    // gridProdutos_PrepareGridFilters.
                    this.hiddenAtendimentoPrimaryKey.SetValueCall(venda.Atendimento.PrimaryKey);
                }

                // Reloads in both branches so the item grid matches the key just set or cleared.
                this.gridProdutos.ReloadGrid();
            }
            catch (Exception exc)
            {
                ControlUtils.ShowApplicationError(exc.Message);
            }
        }

        private void gridConsulta_PrepareGridFilters()
        {
            // Relies on Page_Load having set EntityInstance to a DocumentoParcelaReceberVO.
            var entityInstance = (DocumentoParcelaReceberVO)this.Master.EntityInstance;

            UsuarioVO usuarioLogado = this.Page.GetUsuarioLogado();
            OperacaoVO filtroAtendimentoOrigem = new OperacaoVO();
            // SetPrimaryKey splits the query-string key into Id and Empresa.Id used by the two
            // pre-filters.
            filtroAtendimentoOrigem.SetPrimaryKey( OperacaoGeradoraPrimaryKey);

            // Whether the client filter is mandatory comes from the preference for the logged
            // company and user, and is passed as the last AddFilter argument.
            var filtroClienteObrigatorio = PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro.PreferenciaUsuarioFinanceiroBusiness.IsFiltroClienteObrigatorio(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

            this.Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoContratoReceber.Cliente, "Cliente", true, null, "Cliente", filtroClienteObrigatorio);
            // Both Id and company must match, restricting rows to those whose
            // DocumentoRecebimento.Operacao is the generating operation from the query string.
            this.Master.GridConsulta.GridPanel.AddPreFilter( () => entityInstance.DocumentoRecebimento.Operacao.Id, filtroAtendimentoOrigem.Id, true );
            this.Master.GridConsulta.GridPanel.AddPreFilter(() => entityInstance.DocumentoRecebimento.Operacao.Empresa.Id, filtroAtendimentoOrigem.Empresa.Id, true);
        }

        private void gridConsulta_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = (DocumentoParcelaReceberVO)this.Master.EntityInstance;

            // Rows are ordered by DataVencimento; AutoLoad with pagination off loads all matching
            // rows at once.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList( () => entityInstance.DataVencimento );
            args.GridPanel.SearchConfig.Title = "Contas à Receber Dependências";
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;

            //Definiçao do layout do grid
            //-------------------------------------------------------------------------------------
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoReceber.Empresa.Id, new ColumnMetaData { Alignment = Ext.Net.Alignment.Right, Width = 75, Header = "Empresa", Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Tipo, new ColumnMetaData { Sortable = false, Width = 75, Header = "Tipo", Lazy = true, Renderer = new EnumRenderer() });            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoReceber.Cliente.Id, new ColumnMetaData { Alignment = Ext.Net.Alignment.Right, Width = 65, Header = "Cliente", Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, new ColumnMetaData { Width = 290, Alignment = Ext.Net.Alignment.Left, Header = "Nome" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorCapitalTotal, new ColumnMetaData { Header = "Valor", Width = 75, Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEmissao, new ColumnMetaData { Header = "Emissão", Width = 80, Renderer = new DateRenderer(), Alignment = Ext.Net.Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataRecebimento, new ColumnMetaData { Header = "Recebimento", Width = 100, Renderer = new DateRenderer(), Alignment = Ext.Net.Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Situacao.Descricao, new ColumnMetaData { Sortable = false, Header = "Situação", Width = 100, Lazy = true });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NumeroDocumento, new ColumnMetaData { Header = "Nr. Doc.", Width = 130, Alignment = Ext.Net.Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoReceber.Id, new ColumnMetaData { Header = "Contrato", Width = 100, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Parcela, new ColumnMetaData { Header = "Parcela", Width = 100, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoReceber.QuantidadeParcelas, new ColumnMetaData { Header = "Qtd", Width = 60, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Right });
            // ConditionalRenderer uses IsVencida to choose between two renderers; both are
            // DateRenderer-based here.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataVencimento, new ColumnMetaData { Header = "Vencimento", Width = 100, Renderer = new ConditionalRenderer( new CustomTextRenderer { TextRenderer = new DateRenderer() }, new CustomTextRenderer { TextRenderer = new DateRenderer() }, PelnoDex.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.IsVencida ), Alignment = Ext.Net.Alignment.Right });

            // Discount and total additions are added through AddColumnExtra, non-sortable and with
            // no renderer set.
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalDesconto, new ColumnMetaData { Sortable = false, Header = "Desconto", Width = 100 });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.AcrescimosTotais, new ColumnMetaData { Sortable = false, Header = "Acréscimos Totais", Width = 100 });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorLiquidado, new ColumnMetaData { Header = "Recebido", Width = 130, Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Right });
            //-------------------------------------------------------------------------------------

            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Situacao.Id);
            // Situacao Id and Liquidado are fetched without a column of their own.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Situacao.Liquidado);
        }

        private void gridProdutos_PrepareGridFilters()
        {
            // Fresh instance used only as the template for filter expression paths.
            AtendimentoItemVO entityInstance = new AtendimentoItemVO();

            this.gridProdutos.GridPanel.InitFilters(entityInstance);

        
            // StatelessValue is empty until a selected row leads to a sale, and cleared again when
            // a selected row has none.
            if (!StringUtils.IsEmpty(this.hiddenAtendimentoPrimaryKey.StatelessValue.FormatString()))
            {
                AtendimentoVO atendimentoPrimaryKey = new AtendimentoVO();
                // SetPrimaryKey splits the stored attendance key into Id and Empresa.Id for the
                // two pre-filters.
                atendimentoPrimaryKey.SetPrimaryKey(this.hiddenAtendimentoPrimaryKey.StatelessValue.FormatString());

                gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Id, atendimentoPrimaryKey.Id, true);
                gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Empresa.Id, atendimentoPrimaryKey.Empresa.Id, true);
            }
            else
            {
                // Without a stored attendance key the grid is filtered on Id -1 instead of being
                // left unfiltered.
                gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Id, -1, true);
            }
        }

        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new AtendimentoItemVO();

            args.GridPanel.SearchConfig.Title = "";
            // Unlike the consultation grid, whose entity comes from the master, the item grid gets
            // its entity instance and type here.
            args.GridPanel.SearchConfig.EntityInstance = (IEntity)entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            // Items are listed ordered by Id with no pagination, all in one load.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData { Sortable = true, Header = "Emb", Width = 70, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 170, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Sortable = true, Header = "Qtd", Alignment = Ext.Net.Alignment.Right, Width = 55, Renderer = new DecimalFlexRenderer() });
            // Total and sale price use TextRenderer, while quantity uses DecimalFlexRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData { Sortable = true, Alignment = Ext.Net.Alignment.Right, Header = "Total", Width = 70, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVenda, new ColumnMetaData { Sortable = true, Alignment = Ext.Net.Alignment.Right, Header = "Pr. Venda", Width = 100, Renderer = new TextRenderer() });
        }

        /// <summary>
        /// Retorna a máster dos componentes da tela
        /// </summary>
        public new PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages.WMContaReceberConsulta Master
        {
            get
            {
                // Explicit cast, so a page bound to another master type throws
                // InvalidCastException when Master is first read.
                return ( PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages.WMContaReceberConsulta )base.Master;
            }
        }
    }
}
