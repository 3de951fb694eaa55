/*
 * Shows AtendimentoDesistenciaMotivoVO records in the consulta grid and opens the companion
 * Operacao page to add, edit or view one. OnInit adds three action menu items. Their direct-click
 * handlers build that page's URL and pass it, with the grid's tab panel client ID, to
 * ShowTabCadOperacao. Editar and Detalhar first need a selected row and add its record ID,
 * encrypted, as the PrimaryKey query value. Page_Load gives the grid the master page and
 * subscribes the PrepareGrid and PrepareGridFilters callbacks. Those callbacks set the columns,
 * order and filters, naming each column through a property expression on a fresh VO instance.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Web.Cadastros.CRM.Desistencia
{
    public class FrmCad_AtendimentoDesistenciaMotivo : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region Controls
        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
        #endregion

        #region Methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            // The items are built in OnInit on every request, so each item and its DirectEvents
            // click binding exist again when a click posts back.
            var MenuIncluir = new Ext.Net.MenuItem();
            MenuIncluir.ID = "menuIncluir";
            MenuIncluir.Text = "Incluir";
            MenuIncluir.IconCls = "css-class-btnIncluir";
            MenuIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;
            consulta.AddMenuItemAcoes(MenuIncluir);

            var MenuEditar = new Ext.Net.MenuItem();
            MenuEditar.ID = "btnEditar";
            MenuEditar.Text = "Editar";
            MenuEditar.IconCls = "css-class-btnEditar";
            MenuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(MenuEditar);

            var MenuDetalhar = new Ext.Net.MenuItem();
            MenuDetalhar.ID = "btnDetalhar";
            MenuDetalhar.Text = "Detalhar";
            MenuDetalhar.IconCls = "css-class-btnDetalhar";
            MenuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(MenuDetalhar);
        }

        protected void menuIncluir_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The page is looked up by its app-relative path in Core.Repository.Paginas and
                // its Url is passed with no PrimaryKey. The Operacao page's hidden key then stays
                // empty, so its form opens blank and its save creates a new record.
                var page = Core.Repository.Paginas["~/Cadastros/CRM/Desistencia/FrmCad_AtendimentoDesistenciaMotivoOperacao.aspx"];
                UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                    null,
                    "Incluir",
                    Page,
                    page.Url);
            }
            catch (Exception ex)
            {
                // Only the exception's message reaches the user, through the application error
                // display.
                UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The first selection model is read as a row model. A SelectedIndex below zero
                // means no row is chosen, so the handler shows a message and returns without
                // opening anything.
                var selected = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selected.SelectedIndex < 0)
                {
                    UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var page = Core.Repository.Paginas["~/Cadastros/CRM/Desistencia/FrmCad_AtendimentoDesistenciaMotivoOperacao.aspx"];

                // The record ID is encrypted before it goes into the query string, and the
                // Operacao page decrypts PrimaryKey on its first load. Example: with page Url U
                // and a selected ID that encrypts to E, the URL passed is U?PrimaryKey=E.
                UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                   	null,
                    "Editar",
                    Page,
                    string.Format("{0}?PrimaryKey={1}",
                    page.Url,
                    EncryptUtils.Encrypt(selected.SelectedRecordID)));
            }
            catch (Exception ex)
            {
                UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selected = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selected.SelectedIndex < 0)
                {
                    UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var page = Core.Repository.Paginas["~/Cadastros/CRM/Desistencia/FrmCad_AtendimentoDesistenciaMotivoOperacao.aspx"];

                // The URL is the same as Editar's plus &Detalhar=1. The Operacao page only checks
                // that Detalhar is present, not its value, and then hides Confirmar and Cancelar
                // and disables the description.
                UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                   	null,
                    "Detalhar",
                    Page,
                    string.Format("{0}?PrimaryKey={1}&Detalhar=1",
                    page.Url,
                    EncryptUtils.Encrypt(selected.SelectedRecordID)));
            }
            catch (Exception ex)
            {
                UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // These subscriptions run on every load, postbacks included, so the grid finds its
                // callbacks whenever it raises them.
                consulta.Master = Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
            }
            catch (Exception ex)
            {
                UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The VO instance is used only inside the lambdas given to AddFilter, which pick Id and
        /// Descricao as the filterable properties with the labels shown.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            AtendimentoDesistenciaMotivoVO atendimentoDesistenciaMotivo = new AtendimentoDesistenciaMotivoVO();
            consulta.GridPanel.InitFilters(atendimentoDesistenciaMotivo, false, false, false);
            
            consulta.GridPanel.AddFilter(() => atendimentoDesistenciaMotivo.Id, "Código", true);
            consulta.GridPanel.AddFilter(() => atendimentoDesistenciaMotivo.Descricao, "Descrição", true);
        }

        /// <summary>
        /// Runs when consulta raises PrepareGrid. It sets the title, the entity instance and type,
        /// turns off pagination so every matching row is listed, and orders the rows by Id
        /// descending.
        /// </summary>
        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            AtendimentoDesistenciaMotivoVO atendimentoDesistenciaMotivo = new AtendimentoDesistenciaMotivoVO();

            args.GridPanel.SearchConfig.Title = "Desistência Motivo";
            args.GridPanel.SearchConfig.EntityInstance = atendimentoDesistenciaMotivo;
            args.GridPanel.EntityType = atendimentoDesistenciaMotivo.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => atendimentoDesistenciaMotivo.Id);

            // The Id column is sortable, 15 wide and uses the integer renderer. Descricao below
            // has no width set and uses the text renderer.
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoDesistenciaMotivo.Id,
                new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Sortable = true,
                    Header = "Código",
                    Width = 15,
                    Renderer = new UI.Rendering.IntegerRenderer()
                }, null);

            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoDesistenciaMotivo.Descricao,
                new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Sortable = true,
                    Header = "Descrição",
                    Renderer = new UI.Rendering.TextRenderer()
                }, null);

            // The master page title is copied from the grid title, so both show the same text.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }
        #endregion

        #region Properties
        /// <summary>
        /// This is an explicit cast, so a master page that is not a WMGenericDefault throws
        /// InvalidCastException when this is read, as in Page_Load and ConsultaFrmLoad.
        /// </summary>
        public WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }
        #endregion
    }
}
