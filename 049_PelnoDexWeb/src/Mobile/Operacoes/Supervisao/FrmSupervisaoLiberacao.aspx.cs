/*
 * Mobile page that lists supervisor release requests in a grid and lets the user answer the
 * selected one. OnInit creates the answering control, shares the hidden key field with it, and
 * adds a "Responder" action. Both that action and the grid's row selection are routed to
 * menuResponder_DirectClick. Page_Load then attaches the grid setup callback (ConsultaFrmLoad),
 * the filter callback that adds a prefilter on Respondida, and the hidden prefilter fields. The
 * answer handler hands the selected request to the control, but only when it has not been answered
 * yet.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Mobile.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;

namespace PelnoDex.Web.Mobile.Operacoes.Supervisao
{
    public class FrmSupervisaoLiberacao : WPGenerica
    {
        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        /// <summary>
        /// Created in code during OnInit rather than declared in markup, and added to the page's
        /// controls there.
        /// </summary>
        protected UcSupervisorOperacaoLiberacao OperacaoLiberacaoControl
        {
            get;
            set;

        }

        protected UI.Entity.Controls.Grids.UcConsulta consulta;
        protected PHidden HiddenLiberacaoKey;
        protected PHidden HiddenPreFilters;
        protected PHidden HiddenPreFiltersControleLiberacao;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var menuResponder = new PMenuItem
            {
                ID = "btnResponder",
                Text = "Responder",
                IconCls = "css-class-btnIncluir"
            };

            // Must be created here because Page_Load, which runs after OnInit, dereferences its
            // GridPanel.
            OperacaoLiberacaoControl = new UcSupervisorOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "SupervisorOperacaoLiberacao";

            menuResponder.DirectEvents.Click.Event += menuResponder_DirectClick;

            consulta.AddMenuItemAcoes(menuResponder);

            // Both the page and the control use the same hidden field for the release key.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = this.HiddenLiberacaoKey;
            // Selecting a row runs the same handler as the "Responder" menu item.
            consulta.GridPanel.RowSelect += menuResponder_DirectClick;

            this.Controls.Add(OperacaoLiberacaoControl);
        }



        protected void menuResponder_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The grid's data controls are prepared before the selection is read;
                // consulta_OnRowSelect does the same.
                consulta.GridPanel.PrepareDataControls();
                var sm = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                // A negative SelectedIndex means no row is selected, so the user is told to pick
                // one and nothing else happens.
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }
                var operacaoLiberacao = consulta.GetSelectedEntity<SupervisorOperacaoLiberacaoVO>();
                // Answered requests are rejected with a message; only unanswered ones reach
                // VerificarLiberacoes.
                if (!operacaoLiberacao.Respondida)
                {
                    OperacaoLiberacaoControl.VerificarLiberacoes(consulta.GetSelectedEntity<SupervisorOperacaoLiberacaoVO>());
                }
                else
                {
                    ControlUtils.ShowMessageBox("Liberação ja foi respondida.", null);
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user as an application error message instead of
                // propagating.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The grid is attached to the master of this page's master page.
                consulta.Master = Page.Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                // The control's grid gets its own hidden prefilter field, separate from the page
                // grid's HiddenPreFilters.
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenPreFiltersControleLiberacao;
                consulta.PrepareGridFilters += Consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

                ((Ext.Net.RowSelectionModel)consulta.GridPanel.SelectionModel.Primary).DirectEvents.RowSelect.Event += consulta_OnRowSelect;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Filters are initialised from a fresh entity before the Respondida prefilter is added on
        /// that same instance.
        /// </summary>
        private void Consulta_PrepareGridFilters()
        {
            var entityInstance = new SupervisorOperacaoLiberacaoVO();
            consulta.GridPanel.InitFilters(entityInstance);
            consulta.GridPanel.AddPreFilter(() => entityInstance.Respondida, false, true);
        }

        /// <summary>
        /// Re-reads the selected request by its primary key, then loads every item whose parent Id
        /// matches. It joins the item descriptions with newlines; for items "A" and "B" the text is
        /// "A\nB\n".
        /// </summary>
        private void consulta_OnRowSelect(object sender, Ext.Net.DirectEventArgs e)
        {
            consulta.GridPanel.PrepareDataControls();
            var liberacoes = "";
            var entityLiberacao = consulta.GetSelectedEntity<SupervisorOperacaoLiberacaoVO>();
            var operacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            entityLiberacao = EntityUtils.GetEntityByKeys<SupervisorOperacaoLiberacaoVO>(entityLiberacao, entityLiberacao.PrimaryKey);
            var itens = EntityUtils.GetAll<SupervisorOperacaoLiberacaoItemVO>(operacaoLiberacaoItem, () => operacaoLiberacaoItem.SupervisorOperacaoLiberacao.Id == entityLiberacao.Id);

            foreach (var operacaoItem in itens)
            {
                liberacoes += string.Format("{0}\n", operacaoItem.Descricao);
            }
        }

        private void OperacaoLiberacaoFinalizada()
        {
            // Reloads the grid so its rows reflect the current data.
            consulta.ReloadGrid();
        }

        /// <summary>
        /// Configures the grid when it is prepared, using one entity instance as the source for the
        /// entity type, the search config and every column expression.
        /// </summary>
        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {
                consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
                var entityInstance = new SupervisorOperacaoLiberacaoVO();
                args.GridPanel.StorePrimary.AutoLoad = true;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                // Rows are ordered by Id descending, so the highest Id comes first.
                args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Header = "Código", Renderer = new Renderer(format: null) }, null);
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao, new ColumnMetaData { Header = "Observação" }, null);
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.UsuarioRequisitou.Nome, new ColumnMetaData { Header = "Usuário", Renderer = new IntegerRenderer(format: null) }, null);
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Data, new ColumnMetaData { Header = "Data", Renderer = new DateRenderer(format: null) }, null);

                // Liberada and Respondida are added as hidden columns, so they are part of the
                // search config without being displayed.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Liberada, new ColumnMetaData { Hidden = true }, null);
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Respondida, new ColumnMetaData { Hidden = true }, null);

                Master.Title = args.GridPanel.SearchConfig.Title;
            }
            catch
            {
                // The exception is rethrown unchanged to the caller.
                throw;
            }
        }

        /// <summary>
        /// Uses the same lookup as consulta_OnRowSelect, but starts from a primary key string and
        /// returns HTML. Items "A" and "B" give "A&lt;br /&gt;B&lt;br /&gt;"; a request with no
        /// items gives an empty string.
        /// </summary>
        private string gridPanel_ToolTipShow(string primaryKey)
        {
            var liberacoes = "";
            var entityLiberacao = new SupervisorOperacaoLiberacaoVO();
            var operacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            entityLiberacao = EntityUtils.GetEntityByKeys<SupervisorOperacaoLiberacaoVO>(entityLiberacao, primaryKey);
            var itens = EntityUtils.GetAll<SupervisorOperacaoLiberacaoItemVO>(operacaoLiberacaoItem, () => operacaoLiberacaoItem.SupervisorOperacaoLiberacao.Id == entityLiberacao.Id);

            foreach (var operacaoItem in itens)
            {
                liberacoes += string.Format("{0}<br />", operacaoItem.Descricao);
            }
            return liberacoes;
        }


        /// <summary>
        /// Hides the inherited Master with a typed cast; the cast throws if the page's master is
        /// not a WMGenericDefault.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return ((WMGenericDefault)(this.Page.Master)); }
        }

    }
}
