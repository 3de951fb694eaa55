/*
 * Shows a paged grid of UploadVO records tied to one backup, listed from highest Id down. The
 * wiring matches the backup log page. Page_Load stores the PrimaryKey query value in PrimaryKey
 * and attaches gridBackup_FrmLoad to PrepareGrid and gridBackup_PrepareGridFilters to
 * PrepareGridFilters. The filter handler fills a BackupVO from that key for the Backup filter and
 * adds filters for date, destination, file name and state. The load handler defines seven columns.
 */
using System;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.Servicos.Backup
{
    public partial class FrmUploadDetalhar : WPGenerica
    {
        /// <summary>
        /// Filled in Page_Load from the query value after FormatString and Decrypt, and read later
        /// by gridBackup_PrepareGridFilters as the key for FillEntity.
        /// </summary>
        public string PrimaryKey { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Assigned on every request, postbacks included, before the grid handlers are
            // attached.
            PrimaryKey = EncryptUtils.Decrypt(
                    FormaterUtils.FormatString(
                        Request.QueryString["PrimaryKey"]));

            // Master.Master is the master page's own master, obtained through the typed Master
            // property below.
            gridUpload.Master = Master.Master;
            // These handlers are attached on each request regardless of IsPostBack, because the
            // page object does not survive between requests.
            gridUpload.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates
                    .ConsultaEventHandler(gridBackup_FrmLoad);
            gridUpload.PrepareGridFilters += new Action(gridBackup_PrepareGridFilters);

            if (!IsPostBack)
            {
                // The Voltar click handler is only appended on the initial, non-postback request.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            }
        }

        /// <summary>
        /// Errors anywhere in the block are caught and their message is passed to
        /// ShowApplicationError; if filling the backup fails, none of the six filters after it are
        /// added.
        /// </summary>
        private void gridBackup_PrepareGridFilters()
        {
            try
            {
                UploadVO entityInstance = new UploadVO();

                gridUpload.GridPanel.InitFilters(entityInstance);

                BackupVO backup = new BackupVO();

                // FillEntity takes the decrypted key and the members Id, Pastas, DataHora,
                // Usuario.Id and Estado; its result replaces the empty BackupVO.
                backup = EntityUtils.FillEntity(backup, this.PrimaryKey,
                    ExpressionList.New<object>(() => backup.Id,
                        () => backup.Pastas, () => backup.DataHora, () => backup.Usuario.Id,
                        () => backup.Estado
                    ));

                gridUpload.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                // The filled backup is placed as the only entry of the values array for the Backup
                // filter.
                gridUpload.GridPanel.AddFilter(() => entityInstance.Backup, "Backup", true, new object[] { backup }, "Backup");
                gridUpload.GridPanel.AddFilter(() => entityInstance.DataHora, "Data");
                gridUpload.GridPanel.AddFilter(() => entityInstance.Destino, "Destino");
                gridUpload.GridPanel.AddFilter(() => entityInstance.NomeDoArquivo, "Nome do Arquivo");
                gridUpload.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Handles PrepareGrid with a fresh UploadVO that serves as both the search instance and
        /// the EntityType, and pages results 100 at a time.
        /// </summary>
        private void gridBackup_FrmLoad(ConsultaEventArgs args)
        {
            UploadVO entityInstance = new UploadVO();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.HasPagination = true;
            args.GridPanel.PageSize = 100;

            // OrderByDesc lists the highest Id first: uploads with Id 5, 6 and 7 appear as 7, 6,
            // 5, whereas the backup log page sorts ascending.
            args.GridPanel.SearchConfig.Order
                = OrderByDesc.NewList(() => entityInstance.Id);

            // All seven columns set Sortable = false, leaving the descending Id order as the only
            // ordering configured here.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,

                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Código",
                    Fixed = true,
                    Width = 70,
                    Alignment = Ext.Net.Alignment.Stretch,
                    Renderer = new TextRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Backup.Id,

                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Backup",
                    Fixed = true,
                    Width = 70,
                    Alignment = Ext.Net.Alignment.Stretch,
                    Renderer = new TextRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHora,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Data/Hora",
                    Fixed = true,
                    Width = 150,
                    Alignment = Ext.Net.Alignment.Stretch,
                    Renderer = new TextRenderer()
                });

            // Destino and Estado are the two columns drawn with EnumRenderer; the others use
            // TextRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Destino,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Destino",
                    Fixed = true,
                    Width = 100,
                    Alignment = Ext.Net.Alignment.Stretch,
                    Renderer = new PelnoDex.Web.UI.Rendering.EnumRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NomeDoArquivo,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Nome do Arquivo",
                    Fixed = true,
                    Width = 200,
                    Alignment = Ext.Net.Alignment.Stretch,
                    Renderer = new TextRenderer()
                });

            // Observação gets a column but no filter in gridBackup_PrepareGridFilters, and it is
            // the only column here with no Fixed flag.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Observação",
                    Width = 30,
                    Alignment = Ext.Net.Alignment.Stretch,
                    Renderer = new TextRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Estado",
                    Fixed = true,
                    Width = 100,
                    Alignment = Ext.Net.Alignment.Stretch,
                    Renderer = new EnumRenderer()
                });
        }

        /// <summary>
        /// Hides Page.Master with a cast to WMGenericDefault; any other master type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
    }
}
