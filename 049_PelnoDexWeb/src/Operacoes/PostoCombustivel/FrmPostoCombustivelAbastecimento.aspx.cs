/*
 * Lists fuel dispensing records (AbastecimentoVO) in a paged grid hosted by the query control and
 * lets the user open one record in a read-only detail tab. Page_Load connects the query control's
 * grid-preparation events: ConsultaFrmLoad sets the grid's title, sort order, paging and columns,
 * and consulta_PrepareGridFilters limits rows to the logged-in company and adds the user-editable
 * filters. OnInit adds a "Detalhar" action menu item. Clicking it passes the encrypted key of the
 * selected row to the detail page, which opens in a new tab.
 */
namespace PelnoDex.Web.Operacoes.PostoCombustivel
{
    using System;
    using System.Linq.Expressions;

    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Utils;
    using Veltatec.Base.Utils;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.Gui.Enumeradores;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
    using PelnoDex.Web.UI.Rendering;
    using Ext.Net;
    using Veltatec.Data.Framework.Enum;
    using Veltatec.Data.Framework.SqlCommand;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

    public class FrmPostoCombustivelAbastecimento : WPGenerica
    {
        protected BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        protected UcConsulta consulta;
        protected PHidden HiddenPreFilters;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, after the base call, so the setting is in place before the page's
            // controls are initialised in OnInit.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The menu item is built on every request, postbacks included, so its click handler is
            // registered again before the direct event is dispatched.
            var menuDetalhar = new MenuItem
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuDetalhar_DirectClick);
            this.consulta.AddMenuItemAcoes(menuDetalhar);
        }

        // Ação do evento
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var sm = (this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel);

                // SelectedIndex is negative when no row is selected, so the user gets a message
                // and no tab is opened.
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The selected record's ID is encrypted before it goes into the query string; the
                // detail page reads PrimaryKey and decrypts it before loading the record.
                var queryStrings = QueryStringArray.New(
                       QueryString.New("PrimaryKey", sm.SelectedRecordID.Encrypt()),
                       QueryString.New("OperacaoTipo", Gui.Enumeradores.OperacaoTipoEnum.Detalhar.FormatString().Encrypt()));

                // The new tab is added to the query control's own tab panel, found by its client
                // ID, so the detail page appears next to the grid.
                ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Detalhar Atendimento Posto", "~/Operacoes/PostoCombustivel/FrmPostoCombustivelAbastecimentoOperacao.aspx", queryStrings);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Carregamento da página.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Evento</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The query control receives the outer master page, which is the master of this
                // page's master.
                consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                // Page_Load runs on every request, so both handlers are attached each time. The
                // grid callbacks therefore always find them.
                consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.ConsultaFrmLoad);
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                // The page's hidden field is handed to the grid to hold its pre-filters.
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            // The blank instance is the root of the lambda property paths that name the filtered
            // fields; its own values play no part here.
            AbastecimentoVO abast = new AbastecimentoVO();
            EmpresaVO empresalogada = PageUtils.GetEmpresaLogada(this.Page);
            // This pre-filter compares Empresa.Id with the logged-in company's Id, so the grid
            // only offers that company's records.
            consulta.AddPreFilter(() => abast.Empresa.Id, empresalogada.Id, true);
            // InitFilters runs before every AddFilter call on the same entity instance.
            consulta.GridPanel.InitFilters(abast, false);
            consulta.GridPanel.AddFilter(() => abast.Id, "Cód. Abastecim.", true);
            consulta.GridPanel.AddFilter(() => abast.Bico.Tanque.Produto, "Produto");
            consulta.GridPanel.AddFilter(() => abast.Bico.Tanque, "Tanque");
            consulta.GridPanel.AddFilter(() => abast.Bico, "Bico");
            consulta.GridPanel.AddFilter(() => abast.Estado, "Estado");
            // DataHora uses a Between filter whose default value is DateTime.Now.Date, today at
            // midnight in server time. For example, a request at 15:30 starts the filter at 00:00
            // of that day.
            consulta.GridPanel.AddFilter(() => abast.DataHora, OperatorEnum.Between, "Emissão", false, new object[] { DateTime.Now.Date }, "Emissao");
        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            AbastecimentoVO abast = new AbastecimentoVO();
            args.GridPanel.SearchConfig.Title = "Posto Combustível Abastecimento";
            args.GridPanel.SearchConfig.EntityInstance = abast;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            // Sorting by Id in descending order puts the highest code at the top of the first
            // page.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => abast.Id);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.Id, new ColumnMetaData { Width = 100, Header = "Codigo", Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.Bico.Id, new ColumnMetaData { Width = 80, Header = "Bico", Renderer = new TextRenderer() }, null);
            // The Embalagem column shows the packaging's Id, and the next column shows its
            // description.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.AtendimentoItem.ProdutoEmbalagem.Id, new ColumnMetaData { Width = 100, Header = "Embalagem" }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.AtendimentoItem.ProdutoEmbalagem.Descricao, new ColumnMetaData { Width = 250, Header = "Descrição" }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.PrecoUnitario, new ColumnMetaData { Width = 100, Header = "Preço Unit.", Renderer = new DecimalFlexRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.VolumeTotal, new ColumnMetaData { Width = 100, Header = "Volume", Renderer = new DecimalFlexRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.Encerrante, new ColumnMetaData { Width = 100, Header = "Encerrante", Renderer = new DecimalFlexRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.PrecoTotal, new ColumnMetaData { Width = 100, Header = "Preço Total", Renderer = new DecimalFlexRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.Estado, new ColumnMetaData { Width = 100, Header = "Estado", Renderer = new EnumRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => abast.DataHora, new ColumnMetaData { Width = 150, Header = "Data", Renderer = new DateTimeRenderer() }, null);
            // The master page's title is set to the grid title so the two match.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Master Page principal
        /// </summary>       
        public PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            // This replaces the inherited Master with a typed cast. An InvalidCastException is
            // thrown if the page is given any other kind of master.
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

    }
}
