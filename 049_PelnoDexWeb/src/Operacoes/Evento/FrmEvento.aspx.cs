/*
 * Shows a searchable grid of EventoVO records and opens FrmEventoOperacao.aspx in a new tab to
 * include, edit or view one record. OnInit adds three action menu items to the consulta control,
 * and Page_Load attaches the handlers that build the grid's columns, ordering and filters. The
 * edit and view handlers read the grid's selected row and pass its encrypted id, the operation
 * type and the tab panel's client id in the query string; include sends no key. Every handler
 * catches exceptions and shows the message through ControlUtils.ShowApplicationError instead of
 * letting them propagate.
 */
using System;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Web.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;
using Ext.Net;
using PelnoDex.Web.Util;
using PelnoDex.Core;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Enumeradores;
using System.Web.UI.WebControls;
using PelnoDex.Domain.Entities.Operacao;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Domain.Entities.Sistema;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Domain.Entities.Operacao.Evento;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

namespace PelnoDex.Web.Operacoes.Evento
{
    public partial class FrmEvento : WPGenerica
    {
        /// <summary>
        /// Hides the inherited Master with a typed cast, so an explicit-cast failure would throw if
        /// the page ran under a different master type; Page_Load reads its Master and
        /// ConsultaFrmLoad sets its Title.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (global::PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The menu items are created on every request during init, so these dynamic controls
            // and their Click handlers exist again when a direct event posts back.
            PMenuItem btnIncluir = new PMenuItem
            {
                ID = "menuIncluir",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir"
            };
            btnIncluir.DirectEvents.Click.Event += this.menuIncluir_DirectClick;
            this.consulta.AddMenuItemAcoes(btnIncluir);


            PMenuItem btnEditar = new PMenuItem
            {
                ID = "btnEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };
            btnEditar.DirectEvents.Click.Event += this.menuEditar_DirectClick;
            this.consulta.AddMenuItemAcoes(btnEditar);


            PMenuItem btnDetalhar = new PMenuItem
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            btnDetalhar.DirectEvents.Click.Event += this.menuDetalhar_DirectClick;
            this.consulta.AddMenuItemAcoes(btnDetalhar);
        }

        protected void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var page = Repository.Paginas["~/Operacoes/Evento/FrmEventoOperacao.aspx"];
                // Include passes no PrimaryKey, only the operation type as an integer and the tab
                // panel's client id, giving a URL like "{page.Url}?OperacaoTipo=n&TabId=id".
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Incluir Evento", this.Page,
                    string.Format("{0}?OperacaoTipo={1}&TabId={2}", page.Url, OperacaoTipoEnum.Incluir.ToInteger(), this.consulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Only the first selection model is used; if it is not a RowSelectionModel, the
                // as-cast yields null and reading SelectedIndex throws, which lands in the catch
                // below.
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // A negative SelectedIndex means no row is selected, so the user is warned and no
                // tab is opened.
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var page = Repository.Paginas["~/Operacoes/Evento/FrmEventoOperacao.aspx"];
                // The selected record id goes through Encrypt before being placed in the query
                // string as PrimaryKey, alongside the Editar operation type.
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Editar Evento", this.Page,
                    string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", page.Url, sm.SelectedRecordID.Encrypt(), OperacaoTipoEnum.Editar.ToInteger(), this.consulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var page = Repository.Paginas["~/Operacoes/Evento/FrmEventoOperacao.aspx"];
                // Same URL shape as editing; only the OperacaoTipo value and the tab title differ.
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Detalhar Evento", this.Page,
                    string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", page.Url, sm.SelectedRecordID.Encrypt(), OperacaoTipoEnum.Detalhar.ToInteger(), this.consulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);
                // The search control is given the master of this page's master, one level above
                // the typed Master property.
                this.consulta.Master = this.Master.Master;

                // ConsultaFrmLoad builds the columns and ordering, consulta_PrepareGridFilters
                // builds the filter fields; both run only when the consulta control raises these
                // events.
                this.consulta.PrepareGrid += this.ConsultaFrmLoad;
                this.consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                // The page's HiddenPreFilter field is handed to the grid as its hidden pre-filter
                // holder.
                this.consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilter;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        void consulta_PrepareGridFilters()
        {
            // A throwaway instance serves only as the target of the lambdas that pick which
            // properties, including nested ones such as Operacao.Empresa, become filters.
            var entityInstance = new EventoVO();
            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            this.consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição", true);
            // The start date is filtered with the Between operator, so it takes a range rather
            // than a single value.
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataInicio, OperatorEnum.Between, "Data");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel); //Controle de filtros por empresa
        }

        void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            // One instance feeds EntityInstance, EntityType and every column lambda, so the
            // columns and the searched type stay consistent.
            var entity = new EventoVO();

            args.GridPanel.SearchConfig.Title = "Eventos";
            args.GridPanel.SearchConfig.EntityInstance = entity;
            args.GridPanel.EntityType = entity.GetType();

            args.GridPanel.StorePrimary.AutoLoad = true;

            // Sorting is descending by Id, so a record with Id 42 is listed before one with Id 7.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entity.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Código", Width = 100, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Operacao.Empresa.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Empresa", Width = 100, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            // Descrição is the only column not marked Fixed.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 40 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DataInicio, new ColumnMetaData { Fixed = true, Width = 100, Header = "Data", Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.HoraInicio, new ColumnMetaData { Fixed = true, Width = 100, Header = "Hora", Renderer = new PelnoDex.Web.UI.Rendering.TimeRenderer() });
            
            // This must run after Title is set above, since it copies "Eventos" into the master
            // page title.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }
    }
}
