/*
 * Adds a download icon to each row of the application-file list grid. When the icon is clicked, it
 * sends that file to the browser after recording who downloaded it. Page_Load hooks the master's
 * after-prepare-grid event to add the icon column, and hooks the grid's Command direct event,
 * passing the row's primary key along. Master_OnCommand loads the record by that key and reads its
 * bytes. It then commits a log row in its own transaction, and only after that writes the bytes as
 * an attachment. Any exception on that path ends as a message box instead of a file.
 */
namespace PelnoDex.Web.Cadastros.Calsalio
{
    using System;
    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Utils;
    using PelnoDex.Business.Cadastros.Calsalio;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Calsalio;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.UI.Utils;
    using System.Linq.Expressions;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using Veltatec.Data.Framework.Filtering;
    using Ext.Net;
    using PelnoDex.Business;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

    public partial class FrmCad_AplicativoDownload : WPCadastro
    {
        #region Protected methods
        /// <summary>
        /// Evento chamado quando a página carregado
        /// </summary>
        /// <param name="sender">Objeto sender</param>
        /// <param name="e">Objeto EventArgs que contém os dados do evento</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.AferPrepareGrid += this.Master_OnAfterPrepareGrid;

            this.Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += Master_OnCommand;
            // IsUpload is set because the handler answers with raw file bytes written to the
            // response, not with a normal direct-event reply.
            this.Master.CadastroConsulta.GridPanel.DirectEvents.Command.IsUpload = true;
            // The key is read on the client from the clicked record's primaryKey field.
            // ParameterMode.Raw makes the value a script expression rather than a literal string,
            // and it arrives as e.ExtraParams["PrimaryKey"].
            this.Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Parameter("PrimaryKey", "record.data.primaryKey", ParameterMode.Raw));

        }

        private void Master_OnAfterPrepareGrid(ConsultaEventArgs args)
        {
            ImageCommandColumn comandosColum = new ImageCommandColumn();
            comandosColum.Align = Alignment.Center;
            comandosColum.Header = "";
            comandosColum.Width = 50;
            comandosColum.Fixed = true;
            comandosColum.Groupable = false;
            comandosColum.Editable = false;
            comandosColum.Sortable = false;
            comandosColum.MenuDisabled = true;
            comandosColum.DataIndex = "PrimaryKey";

            ImageCommand downloadImageCommand = new ImageCommand();
            // Master_OnCommand never checks the command name, so every command raised by this grid
            // takes the download path; this is the only command added here.
            downloadImageCommand.CommandName = "AplicativoDownload";
            downloadImageCommand.IconCls = @"css-class-icon-Download";


            comandosColum.Commands.Add(downloadImageCommand);

            args.GridPanel.ColumnModel.Columns.Add(comandosColum);
        }

        void Master_OnCommand(object sender, DirectEventArgs e)
        {
            try
            {
                var primaryKeys = FormaterUtils.FormatString(e.ExtraParams["PrimaryKey"]);

                AplicativoDownloadVO aplicativo = new AplicativoDownloadVO();
                aplicativo = aplicativo.GetEntityByKeys<AplicativoDownloadVO>(primaryKeys);


                // The file is read before the log is written, so a failure to read it leaves no
                // log row behind.
                var file = AplicativoDownloadBusiness.GetFile(this.Server, aplicativo);

                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        AplicativoDownloadLogVO log = new AplicativoDownloadLogVO();

                        log.Arquivo = aplicativo;
                        log.Data = DateTime.Now;
                        log.Hora = DateTime.Now.TimeOfDay;

                        log.Usuario = this.Page.GetUsuarioLogado();

                        entityManager.Save(log);

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // If saving the log fails, the transaction is rolled back and the
                        // exception rethrown. The outer catch then shows it, and no file is sent.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }



                // Clearing drops any output already buffered, so the response body holds only the
                // file bytes.
                this.Response.Clear();
                this.Response.AddHeader("content-disposition", string.Format("attachment; filename={0}", AplicativoDownloadBusiness.GetFileName(aplicativo)));
                this.Response.BinaryWrite(file);
                this.Response.ContentType = "application/octet-stream";
                this.Response.End();


            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }


        #endregion

        /// <summary>
        /// Propriedade que obtém o master page.
        /// </summary>
        public WMCadastro Master { get { return (WMCadastro)base.Master; } }
    }
}
