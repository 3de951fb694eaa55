/*
 * Search page for ClienteRotaSequenciaOrdemVO records. On each load it reads the TabId query
 * value, sets the operation page URL and attaches the filter and grid setup handlers. Users can
 * filter by Id and Descricao. The grid is ordered by Id, shows 100 rows per page and has two
 * columns. Errors in either handler go to ShowApplicationError instead of propagating.
 */
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Framework.SqlCommand;
using System;
using PelnoDex.Web.Gui.Master.Pages;

namespace PelnoDex.Web.Cadastros.Cliente.Tabelas
{
    public class FrmCad_ClienteRotaSequenciaOrdem : WPCadastro
    {
        public string TabPanelId { get; set; }
      
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // TabPanelId is null when the query string has no TabId. It is not read anywhere else
            // in this class.
            this.TabPanelId = Page.Request.QueryString["TabId"];
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRotaSequenciaOrdemOperacao.aspx";
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += new System.Action(PrepareGridFiltersAfterXml);
            Master.CadastroConsulta.AferPrepareGrid += new ConsultaEventHandler(AfterPrepareGrid);
        }


        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                ClienteRotaSequenciaOrdemVO entityInstance = new ClienteRotaSequenciaOrdemVO();

                // InitFilters must run on the entity instance before the AddFilter calls that
                // follow.
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);                
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");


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
                ClienteRotaSequenciaOrdemVO entityInstance = new ClienteRotaSequenciaOrdemVO();

                Master.Master.Title = "Consulta de Ordem de Sequência de Rota de Cliente";
                // Ordering is by Id only. Example: records 3, 1 and 2 are listed as 1, 2, 3.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                // Pages hold 100 rows, set explicitly here.
                args.GridPanel.PageSize = 100;

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Header = "Código", Width = 20 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData() { Header = "Descrição", Width = 50 });


            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }

        }



    }




}
