/*
 * Builds a search screen for M110/M510 fiscal adjustment records on top of a shared UcConsulta
 * control, and opens a separate operation page in a tab for row actions. OnInit adds Incluir,
 * Editar and Detalhar items to the control's action menu. Page_Load gives the control its master
 * page and subscribes the handlers that define the grid's filters and columns, which the control
 * invokes itself. Editar and Detalhar read the selected row's record id from the grid's first
 * selection model and pass it encrypted as PrimaryKey, while Incluir opens the operation page with
 * no key.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.EFD;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Util;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.EFD
{
    public class FrmSPEDAjustesM110M510 : WPGenerica
    {
        protected BorderLayout layoutPrincipal1;
        protected PPanel PPanel;
        /// <summary>
        /// Shared search control: the action menu, the grid and the tab container used by every
        /// handler here all belong to it.
        /// </summary>
        protected UcConsulta consulta;
        protected PHidden HiddenPreFilters;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // btnIncluir
            PMenuItem btnIncluir = new PMenuItem { ID = "menuLancarNota", Text = "Incluir", IconCls = "css-class-btnIncluir" };
            // Direct events post back to the server, so these handlers run server-side when the
            // menu item is clicked.
            btnIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;
            consulta.AddMenuItemAcoes(btnIncluir);

            // btnEditar
            PMenuItem btnEditar = new PMenuItem { ID = "btnEditar", Text = "Editar", IconCls = "css-class-btnEditar" };
            btnEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(btnEditar);

            // btnDetalhar
            PMenuItem btnDetalhar = new PMenuItem { ID = "btnDetalhar", Text = "Detalhar", IconCls = "css-class-btnDetalhar" };
            btnDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(btnDetalhar);
        }


        private void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            PageVO pageVO;
            try
            {
                // The operation page's URL is looked up in the registered pages repository by its
                // virtual path; any exception from this lookup or from opening the tab is shown
                // through ShowApplicationError instead of propagating.
                pageVO = Core.Repository.Paginas["~/Operacoes/EFD/FrmSPEDAjustesM110M510Operacao.aspx"];
                // No query string is appended, unlike Editar and Detalhar, so no record key
                // reaches the operation page.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Incluir Ajustes M110/M510", this.Page, pageVO.Url, true);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
            {
                PageVO pageVO;
                RowSelectionModel smod;

                try
                {
                    // The as-cast yields null if the first selection model is not a
                    // RowSelectionModel; reading SelectedIndex then throws, and the catch below
                    // reports it.
                    smod = (consulta.GridPanel.SelectionModel[0] as RowSelectionModel);

                    // A negative index means no row is selected, e.g. -1 shows the message and
                    // returns before any tab opens.
                    if (smod.SelectedIndex < 0)
                    {
                        ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                        return;
                    }

                    pageVO = Core.Repository.Paginas["~/Operacoes/EFD/FrmSPEDAjustesM110M510Operacao.aspx"];
                    // The record id is encrypted before it goes into the URL, giving
                    // "{url}?PrimaryKey={encrypted id}".
                    ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Editar Ajustes M110/M510", this.Page, string.Format("{0}?PrimaryKey={1}", pageVO.Url, EncryptUtils.Encrypt(smod.SelectedRecordID)), true);
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }

            protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
            {
                RowSelectionModel smod;
                QueryStringArray queryString;

                try
                {
                    smod = (consulta.GridPanel.SelectionModel[0] as RowSelectionModel);

                    if (smod.SelectedIndex < 0)
                    {
                        ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                        return;
                    }

                    // Both parameters are encrypted; OperacaoTipo carries the Detalhar value as a
                    // string, which the Editar path never sends.
                    queryString = QueryStringArray.New
                        (
                            QueryString.New("PrimaryKey", EncryptUtils.Encrypt(smod.SelectedRecordID)),
                            QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(OperacaoTipoEnum.Detalhar.FormatString()))
                        );
                    // Here the virtual path is passed straight to AddTab instead of going through
                    // the pages repository.
                    ControlUtils.AddTab(this.Page, consulta.TabPanel.ClientID, null, "Detalhar Ajustes M110/M510", "~/Operacoes/EFD/FrmSPEDAjustesM110M510Operacao.aspx", queryString);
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
                // The control receives the master of this page's master, two levels up, not
                // WMGenericDefault itself.
                consulta.Master = this.Master.Master;
                // The page object is recreated on every request, so re-subscribing in each
                // Page_Load does not stack handlers across postbacks.
                consulta.PrepareGrid += ConsultaFrmLoad;
                
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                // Shares this page's hidden field with the grid.
                consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        void consulta_PrepareGridFilters()
            {
                // A fresh instance only serves as the target of the property lambdas passed to
                // InitFilters and AddFilter.
                var entityInstance = new AjusteFiscalM110M510VO();

                consulta.GridPanel.InitFilters(entityInstance);
                consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
                consulta.GridPanel.AddFilter(() => entityInstance.TipoAjuste, header: "Tipo Ajuste");
                consulta.GridPanel.AddFilter(() => entityInstance.CodigoAjuste, header: "Cód Ajuste");
                consulta.GridPanel.AddFilter(() => entityInstance.NumeroDocumento, header: "Num Doc");                
                consulta.GridPanel.AddFilter(() => entityInstance.DescricaoAjuste, header: "Modelo");
                // The date filter uses the Like operator and is preset to today's date at midnight
                // (DateTime.Now.Date).
                consulta.GridPanel.AddFilter(() => entityInstance.DataAjuste, OperatorEnum.Like, "Data", false, new object[] { DateTime.Now.Date }, "Data");

                // Called after every filter is added, so the per-company control sees the complete
                // filter set.
                EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
            }

            private void ConsultaFrmLoad(ConsultaEventArgs args)
            {
                // Separate instance from the filter handler; it also becomes the search's
                // EntityInstance below.
                var entityInstance = new AjusteFiscalM110M510VO();

                args.GridPanel.SearchConfig.Title = "Nota Fiscal de Água";
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                // With AutoLoad off the store stays empty on render, and with pagination off all
                // matching rows come back in one page.
                args.GridPanel.StorePrimary.AutoLoad = false;
                args.GridPanel.HasPagination = false;
                // Rows are ordered by DataAjuste unless the user sorts a sortable column.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DataAjuste);

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData { Alignment = Alignment.Left, Sortable = true, Header = "Cod", Width = 15, Renderer = new IntegerRenderer() });
                // The nested lambda shows the related company's Id rather than the Empresa object
                // itself.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Empresa.Id, new ColumnMetaData { Alignment = Alignment.Left, Sortable = true, Header = "Empresa", Width = 15, Renderer = new IntegerRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.TipoAjuste, new ColumnMetaData { Width = 20, Header = "Tipo Ajuste", Renderer = new EnumRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CodigoAjuste, new ColumnMetaData { Sortable = true, Header = "Cod Ajuste", Width = 15, Renderer = new TextRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NumeroDocumento, new ColumnMetaData { Sortable = true, Header = "Num Documento", Width = 15, Renderer = new TextRenderer() });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DescricaoAjuste, new ColumnMetaData { Header = "Descrição", Width = 20, Renderer = new TextRenderer() });                
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataAjuste, new ColumnMetaData { Width = 20, Header = "Data", Renderer = new DateRenderer() });


                // Runs after Title is set above, so the master page shows the same title as the
                // search.
                Master.Title = args.GridPanel.SearchConfig.Title;
            }

        /// <summary>
        /// Hides the base Master with a typed version; the cast throws InvalidCastException if the
        /// page runs under any other master type.
        /// </summary>
        public WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }
        
    }
}
