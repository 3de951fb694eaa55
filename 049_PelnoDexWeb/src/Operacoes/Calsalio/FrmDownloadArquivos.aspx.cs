/*
 * Lists downloadable files by category and sends a chosen file to the browser, logging each
 * download. On load, the page reads optional tab and grid ids and an encrypted parent-button value
 * from the query string. It then hooks up the grid's setup handler, adds a Download action to the
 * grid menu, and builds one side-menu item per category record. Clicking a category narrows the
 * grid to that category and reloads it. Clicking Download loads the selected record, fetches its
 * bytes, saves a log entry in a transaction, and writes the bytes back as an attachment.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Calsalio;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Calsalio;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmDownloadArquivos : WPGenerica
    {
        #region Properties
        public string TabPanelId { get; set; }

        public string GridPanelId { get; set; }

        public string ParentButton { get; set; }

        /// <summary>
        /// Narrows the inherited Master to its concrete type so it can be handed to GridConsulta;
        /// the cast throws if the page runs under a different master.
        /// </summary>
        public new Gui.Master.Pages.WMGenericDefault Master => (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master;

        #endregion

        #region Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Query parameters are optional; with none, TabPanelId, GridPanelId and
                // ParentButton all stay null.
                if (Request.QueryString.Count > 0)
                {
                    var parameters = Request.QueryString;

                    TabPanelId = parameters["TabId"];
                    GridPanelId = parameters["GridId"];

                    // ParentButton is decrypted only when the key is present, because a missing
                    // key reads as null.
                    if (parameters["ParentButton"] != null)
                        ParentButton = EncryptUtils.Decrypt(parameters["ParentButton"]);
                }

                GridConsulta.Master = Master;
                // GridConsultaFrmLoad supplies the entity type, columns and ordering when the grid
                // raises PrepareGrid.
                GridConsulta.PrepareGrid += new ConsultaEventHandler(GridConsultaFrmLoad);

                GridConsulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                GridConsulta.GridPanel.BtnFilters.Hide();

                PMenuItem menu = new PMenuItem();

                menu.ID = "menuDownload";
                menu.Text = "Download";
                menu.IconCls = "css-class-icon-Download";
                menu.DirectEvents.Click.Event += menuDownload_Click;
                // IsUpload makes the click submit as a form post instead of an AJAX call, which
                // lets menuDownload_Click replace the response with a file stream.
                menu.DirectEvents.Click.IsUpload = true;

                GridConsulta.AddMenuItemAcoes(menu);

                AplicativoDownloadCategoriaVO entityInstance = new AplicativoDownloadCategoriaVO();
                IList<AplicativoDownloadCategoriaVO> lstCategoria = EntityUtils.GetAll(entityInstance);

                // Each category becomes a menu item whose ID is the category Id. FillGrid turns
                // that ID back into an integer, so it must stay numeric.
                foreach (AplicativoDownloadCategoriaVO item in lstCategoria)
                {
                    Ext.Net.MenuItem categoria = new Ext.Net.MenuItem();

                    categoria.ID = Convert.ToString(item.Id);
                    categoria.Text = item.Descricao;
                    categoria.IconCls = "css-class-icon-pasta";
                    categoria.DirectEvents.Click.Event += FillGrid;
                    categoria.Cls = "css-class-categoria";
                    // The screen is blocked on the client-side click and unblocked when the direct
                    // event completes, covering the whole grid reload.
                    categoria.Listeners.Click.Handler = ExtHelper.BlockScreen();
                    categoria.DirectEvents.Click.Complete = ExtHelper.UnblockScreen();

                    panelCategorias.Menu.Items.Add(categoria);
                }

            }
            catch (Exception ex)
            {
                // Setup failures are shown as an application error rather than left unhandled.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuDownload_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selection = GridConsulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                // The selected row's record ID is used directly as the key to load the file
                // entity.
                string id = selection.SelectedRecordID;

                AplicativoDownloadVO entityInstance = new AplicativoDownloadVO();
                entityInstance = (AplicativoDownloadVO)EntityUtils.GetEntityByKeys(entityInstance, id);

                // The bytes are read before the log transaction starts, so a failed read leaves no
                // log entry.
                var file = AplicativoDownloadBusiness.GetFile(Server, entityInstance);

                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // The log is saved in its own transaction. Any failure rolls it back and
                        // rethrows, so the outer catch shows the message and no file is written.
                        manager.BeginTransaction();

                        AplicativoDownloadLogVO entityLog = new AplicativoDownloadLogVO();

                        entityLog.Arquivo = entityInstance;
                        // Date and time are stored in separate fields, each from its own
                        // DateTime.Now read.
                        entityLog.Data = DateTime.Now;
                        entityLog.Hora = DateTime.Now.TimeOfDay;
                        entityLog.Usuario = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(Page);

                        manager.Save(entityLog);

                        manager.CommitTransaction();

                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                // Clearing drops any buffered page output so the response carries only the file
                // bytes, and End stops further page processing.
                Response.Clear();
                Response.AddHeader("content-disposition", string.Format("attachment; filename={0}", AplicativoDownloadBusiness.GetFileName(entityInstance)));
                Response.BinaryWrite(file);
                Response.ContentType = "application/octet-stream";
                Response.End();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void GridConsultaFrmLoad(ConsultaEventArgs args)
        {
            AplicativoDownloadVO entityInstance = new AplicativoDownloadVO();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.Title = "Arquivos para Downloads";
            // With auto-load and pagination off, the grid stays empty until a category is chosen,
            // then shows every matching row at once.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Descricao);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer(null) });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 30, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Versao, new ColumnMetaData { Sortable = true, Header = "Versão", Width = 10, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Data, new ColumnMetaData { Sortable = true, Header = "Data", Width = 30, Renderer = new DateRenderer() });

        }

        private void FillGrid(object sender, Ext.Net.DirectEventArgs e)
        {
            Ext.Net.MenuItem item = (Ext.Net.MenuItem)sender;

            AplicativoDownloadVO entityInstance = new AplicativoDownloadVO();

            // Filters on the clicked item's ID. For example, a menu item with ID "3" limits the
            // grid to files whose ArquivoCategoria.Id is 3.
            GridConsulta.GridPanel.AddPreFilter(() => entityInstance.ArquivoCategoria.Id, item.ID.ToInteger(), true);

            // The reload runs the query with the category pre-filter just added.
            GridConsulta.ReloadGrid();
        }


        #endregion

    }
}
