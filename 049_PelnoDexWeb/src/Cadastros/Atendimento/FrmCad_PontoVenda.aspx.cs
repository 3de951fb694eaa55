/*
 * Search page for points of sale. Page_Load points the consultation grid at the point-of-sale edit
 * page and subscribes two handlers. One adds the filter fields after the grid's XML setup is done;
 * the other sets the title, entity type, ordering, paging and columns. Each handler builds a fresh
 * PontoVendaVO only so the lambdas can name its properties. Any exception is reported as an
 * application error showing just its message, instead of letting it escape. The TabId query value
 * is kept in TabPanelId.
 */
namespace PelnoDex.Web.Cadastros.Atendimento
{
    using System;
    using System.Linq.Expressions;
    using Business.Preferencias.Usuario.Cadastro;
    using Domain.Entities.Cadastro.Atendimento;
    using Domain.Entities.Cadastro.Produto;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using Gui.Web.Pages;
    using UI.Entity.Controls;
    using UI.Entity.Controls.Grids;
    using UI.Entity.Controls.Grids.Columns;
    using UI.Entity.Controls.Grids.Delegates.Arguments;
    using UI.Entity.Controls.Utils;
    using UI.Utils;

    public class FrmCad_PontoVenda : WPCadastro
    {
        #region Events

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs after base.OnPreInit, in the pre-init stage before the page's controls are
            // built, so the locking grid view is in place for this request.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Ties this consultation to the FrmCad_PontoVendaOperacao edit form.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Atendimento/FrmCad_PontoVendaOperacao.aspx";
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            // Null when the request has no TabId query parameter.
            TabPanelId = Request.QueryString["TabId"];
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                var pontoVenda = new PontoVendaVO();

                Master.CadastroConsulta.GridPanel.InitFilters(pontoVenda);

                Master.CadastroConsulta.GridPanel.AddFilter(() => pontoVenda.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => pontoVenda.Descricao, "Descrição");
                Master.CadastroConsulta.GridPanel.AddFilter(() => pontoVenda.EnderecoIP, "IP");
                // The printer filter targets the ImpressoraComanda reference itself, not its
                // description, and it is the only filter here given the extra false argument.
                Master.CadastroConsulta.GridPanel.AddFilter(() => pontoVenda.ImpressoraComanda, "Impressora", false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var pontoVenda = new PontoVendaVO();

                // Sets the title on the outer master page, one level above the consultation
                // master.
                Master.Master.Title = "Consulta de Pontos de Venda";

                // Results are sorted by Id and paged 100 rows at a time; for example, 250 points
                // of sale give three pages of 100, 100 and 50.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => pontoVenda.Id);
                args.GridPanel.SearchConfig.EntityInstance = pontoVenda;
                args.GridPanel.EntityType = pontoVenda.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                // Adicionando colunas.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pontoVenda.Id, new ColumnMetaData { Header = "Código", Width = 100 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pontoVenda.Descricao, new ColumnMetaData { Header = "Descrição", Width = 350 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pontoVenda.EnderecoIP, new ColumnMetaData { Header = "IP", Width = 120 });
                // Shows the linked printer's Descricao through the nested property path, whereas
                // the filter above works on the reference itself.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pontoVenda.ImpressoraComanda.Descricao, new ColumnMetaData { Header = "Impressora", Width = 180 });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Properties

        public Gui.Master.Pages.WMCadastro Master
        {
            get { return (Gui.Master.Pages.WMCadastro)base.Master; }
        }

        public string TabPanelId { get; set; }

        #endregion
    }
}
