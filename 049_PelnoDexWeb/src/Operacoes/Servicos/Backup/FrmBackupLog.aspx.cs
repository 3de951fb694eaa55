/*
 * Shows a paged grid of BackupLogVO records tied to one backup, whose key comes from the
 * PrimaryKey query value. Page_Load stores that key in PrimaryKey. It then attaches
 * gridBackupLog_FrmLoad to the grid's PrepareGrid event and gridBackupLog_PrepareGridFilters to
 * its PrepareGridFilters event. The filter handler turns the key into a filled BackupVO and hands
 * it to the Backup filter. The load handler sets the entity type, paging of 100, ascending Id
 * order and four columns.
 */
using System;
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
    public partial class FrmBackupLog : WPGenerica
    {
        /// <summary>
        /// Holds the query value after FormatString and Decrypt; gridBackupLog_PrepareGridFilters
        /// passes it to EntityUtils.FillEntity, so it is assigned in Page_Load before either grid
        /// handler is attached.
        /// </summary>
        public string PrimaryKey { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // This runs on every request, postbacks included, so PrimaryKey is set again whenever
            // the page object is rebuilt.
            PrimaryKey = EncryptUtils.Decrypt(
                    FormaterUtils.FormatString(
                        Request.QueryString["PrimaryKey"]));

            // The grid receives the master page's own master, reached through the typed Master
            // property at the end of the class, not this page's direct master.
            gridBackupLog.Master = Master.Master;
            // Both subscriptions sit outside the IsPostBack check because a new page object is
            // created per request, so each handler is attached once on every request, postbacks
            // included.
            gridBackupLog.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates
                    .ConsultaEventHandler(gridBackupLog_FrmLoad);
            gridBackupLog.PrepareGridFilters += new Action(gridBackupLog_PrepareGridFilters);

            if (!IsPostBack)
            {
                // The Voltar button's click handler is appended only on the first request;
                // postbacks skip it.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            }
        }

        /// <summary>
        /// Any exception from InitFilters, FillEntity or AddFilter is caught and only its message
        /// is shown; since the backup is filled before the first AddFilter, a failure there leaves
        /// none of the four filters added.
        /// </summary>
        private void gridBackupLog_PrepareGridFilters()
        {
            try
            {
                BackupLogVO entityInstance = new BackupLogVO();
                gridBackupLog.GridPanel.InitFilters(entityInstance);

                BackupVO backup = new BackupVO();

                // FillEntity gets the decrypted key plus the members Id, Pastas, DataHora,
                // Usuario.Id and Estado, and its return value replaces the empty BackupVO created
                // just above.
                backup = EntityUtils.FillEntity(backup, this.PrimaryKey,
                    ExpressionList
                        .New<object>(() => backup.Id,
                        () => backup.Pastas, () => backup.DataHora, () => backup.Usuario.Id,
                        () => backup.Estado
                    ));

                gridBackupLog.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                // The filled backup is the single element of the values array given to the Backup
                // filter.
                gridBackupLog.GridPanel.AddFilter(() => entityInstance.Backup, "Backup", true, new object[] { backup }, "Backup");
                gridBackupLog.GridPanel.AddFilter(() => entityInstance.DataHora, "Data");
                gridBackupLog.GridPanel.AddFilter(() => entityInstance.Observacao, "Observação");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs when the grid raises PrepareGrid; a fresh BackupLogVO is both the search instance
        /// and the source of EntityType, so columns and filters refer to the same type.
        /// </summary>
        private void gridBackupLog_FrmLoad(ConsultaEventArgs args)
        {
            BackupLogVO entityInstance = new BackupLogVO();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.HasPagination = true;
            args.GridPanel.PageSize = 100;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            // Every column sets Sortable = false, so the ascending Id order set above is the only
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

            // This column reads the nested Backup.Id rather than the Backup object itself.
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

            // Unlike the other three columns, Observação sets no Fixed flag and is given a width
            // of 30.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Observação",
                    Width = 30,
                    Alignment = Ext.Net.Alignment.Stretch,
                    Renderer = new TextRenderer()
                });
        }

        /// <summary>
        /// Hides Page.Master behind a typed cast; if the page's master is not a WMGenericDefault,
        /// the cast throws InvalidCastException.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
    }
}
