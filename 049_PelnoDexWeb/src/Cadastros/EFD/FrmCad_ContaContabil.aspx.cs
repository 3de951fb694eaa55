/*
 * Configures the search grid for accounting accounts (ContaContabilVO) inside the WMCadastro
 * master. Page_Load points the grid's operation URL at the edit form and subscribes two handlers
 * to events raised by the master's CadastroConsulta control. It also keeps the TabId query value.
 * PrepareGridFiltersAfterXml declares which properties can be filtered on, and AfterPrepareGrid
 * sets the title, ordering, paging and columns. Both handlers catch any exception and pass only
 * its message to ControlUtils.ShowApplicationError, so the exception does not reach the page.
 */
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Web.Cadastros.EFD
{
    public class FrmCad_ContaContabil : WPCadastro
    {
        /// <summary>
        /// Hides the base Master with a typed view; the cast throws InvalidCastException if the
        /// page runs under a master that is not a WMCadastro.
        /// </summary>
        public new Gui.Master.Pages.WMCadastro Master
        {
            get
            {
                return ((Gui.Master.Pages.WMCadastro)base.Master);
            }
        }

        /// <summary>
        /// Holds the TabId query string value, or null when the request has no TabId.
        /// </summary>
        public string TabPanelId { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e); //Sempre a primeira chamada
            
            // App-relative URL of the form the grid opens for record operations; that form's
            // parent-account lookup points back at this page.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/EFD/FrmCad_ContaContabilOperacao.aspx";

            // Handlers are attached on every load, postbacks included, because a page object and
            // its subscriptions last only for one request.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += new System.Action(this.PrepareGridFiltersAfterXml);
            this.Master.CadastroConsulta.AferPrepareGrid += new Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.AfterPrepareGrid);

            TabPanelId = Request.QueryString["TabId"];
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                // A fresh instance whose properties the lambdas below name; InitFilters receives
                // this same instance.
                ContaContabilVO entityInstance = new ContaContabilVO();
                
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false);
                
                // The first three filters pass true as the third argument and the other five pass
                // false, which sets Código, Conta and Nome apart from the rest.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CodigoConta, "Conta", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.NomeConta, "Nome", true);

                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Nivel, "Nível", false);
                // This filter names the whole parent account object, while the grid column in
                // AfterPrepareGrid reads its CodigoConta instead.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ContaContabilPai, "Conta Pai", false);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CodigoContaReferenciado, "Conta Ref.", false);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CodigoNatureza, "Natureza", false);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IndicadorTipoConta, "Tipo", false);
            }
            catch (Exception ex)
            {
                // Only the message is shown; the exception type and stack trace are dropped.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {
                // A separate instance from the one used for filters; it becomes the grid's
                // EntityInstance, and its type becomes EntityType.
                ContaContabilVO entityInstance = new ContaContabilVO();

                // Master.Master is the master page of WMCadastro, so the title is set one level
                // above the typed master.
                Master.Master.Title = "Consulta de Contas Contábeis";
                 
                // Newest Ids come first: with Ids 1 to 250 and 100 rows per page, page one shows
                // 250 down to 151 and page three shows 50 down to 1.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                // Fixed columns get explicit widths; Nome is the only column set with neither
                // Fixed nor Width.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Fixed = true, Header = "Cód.", Width=50 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoConta, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Fixed = true, Header = "Conta", Width = 60});
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NomeConta, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Header = "Nome"});

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Nivel, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Fixed = true, Header = "Nível", Width = 60});
                // The expression goes through ContaContabilPai so the column shows the parent's
                // account code rather than the object itself.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ContaContabilPai.CodigoConta, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Fixed = true, Header = "Conta Pai", Width = 90});
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoContaReferenciado, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Fixed = true, Header = "Conta Ref.", Width = 90});
                // Natureza and Tipo hold enum values and are drawn through EnumRenderer; the edit
                // form fills its combos for these same properties from enums.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoNatureza, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Fixed = true, Header = "Natureza", Width = 150, Renderer = new Web.UI.Rendering.EnumRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IndicadorTipoConta, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Fixed = true, Header = "Tipo", Width = 70, Renderer = new Web.UI.Rendering.EnumRenderer() });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
