/*
 * Lists the attachments of one e-mail in a grid and lets the user download the selected
 * attachment's file. Page_Load decrypts an e-mail key from the query string into a hidden field
 * and subscribes the grid callbacks. The filter callback reads that field to restrict the rows to
 * that e-mail. The download handler reads the same field, plus the logged-in company, to constrain
 * its lookup. OnInit only adds the download item to the grid's actions menu.
 */
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using System;
using System.IO;
using PelnoDex.Business.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data.Framework.SqlCommand;
using System.Data.SqlClient;

namespace PelnoDex.Web.Operacoes.Email
{
    public partial class FrmAnexo : Gui.Web.Pages.WPGenerica
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var menuBtnDownload = new PMenuItem
            {
                ID = "btnDownload",
                Text = "Download Anexo",
                IconCls = "css-class-btnDownload"
            };
            menuBtnDownload.DirectEvents.Click.Event += menuDownload_DirectClick;
            // IsUpload posts the click as a normal form submission, so the handler can write raw
            // file bytes to the response instead of an Ext.Net JSON reply.
            menuBtnDownload.DirectEvents.Click.IsUpload = true;
            this.GridConsultaAnexo.AddMenuItemAcoes(menuBtnDownload);
        }

        private void menuDownload_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Only the first selection model is consulted; a SelectedIndex below zero means no
                // row is chosen, so an error is shown and nothing is queried.
                RowSelectionModel sm = this.GridConsultaAnexo.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid!");
                    return;
                }
                AnexoPorEmailVO t = new AnexoPorEmailVO();
                EmailVW email = new EmailVW();
                email.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenEmailPrimaryKey.StatelessValue));
                // Fetches only PathAnexo for the selected record's key. The added criteria also
                // require the attachment to belong to the e-mail held in the hidden field and to
                // the logged-in company's e-mail.
                AnexoPorEmailVO res = t.GetEntityByCriteria(ExpressionList.New(() => t.EmailAnexo.PathAnexo), DetachedCriteria.NewFromKeys(t, sm.SelectedRecordID)
                    .Add(() => t.EmailEnviado.Id == email.Id, () => t.EmailEnviado.Empresa.Id == PageUtils.GetEmpresaLogada(Page).Id));

                String localPath = res.EmailAnexo.PathAnexo;
                // The stored path is resolved under the application's EmailAnexos folder; for
                // example, "a.pdf" maps to the physical path of ~\EmailAnexos\a.pdf.
                String absPath = Server.MapPath("~\\EmailAnexos\\" + localPath);


                if (File.Exists(absPath))
                {
                    Response.Clear();
                    // The stored path is also used as the file name the browser offers in the
                    // attachment header.
                    Response.AddHeader("content-disposition", String.Format("attachment; filename={0}", localPath));
                    Response.TransmitFile(absPath);
                    Response.ContentType = "application/octet-stream";
                    // Ends the request so that no page markup is appended after the transmitted
                    // file.
                    Response.End();
                }
                else
                {
                    ControlUtils.ShowNotification("O arquivo desse Anexo não existe.");
                    return;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {               
                // The grid receives the master page's own master, not this page's direct master.
                this.GridConsultaAnexo.Master = this.Master.Master;
                this.GridConsultaAnexo.PrepareGrid += GridConsultaAnexoPrepareGrid;
                this.GridConsultaAnexo.PrepareGridFilters += GridConsultaAnexoPrepareGridFilters;
                this.GridConsultaAnexo.GridPanel.HiddenPreFilters = this.HiddenAnexoPreFilters;

                // The key arrives encrypted and is stored decrypted, so later callbacks read the
                // plain key from the hidden field.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(Request.QueryString["EmailPrimaryKey"])))
                    this.hiddenEmailPrimaryKey.SetValueCall(EncryptUtils.Decrypt(FormaterUtils.FormatString(Request.QueryString["EmailPrimaryKey"])));                
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }            
        }

        private void GridConsultaAnexoPrepareGridFilters()
        {
            AnexoPorEmailVO t = new AnexoPorEmailVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenEmailPrimaryKey.StatelessValue)))
            {
                // Existing pre-filters are cleared before the e-mail filter is added. Without a
                // key, neither step happens and the grid stays unfiltered.
                this.HiddenAnexoPreFilters.Value = "";
                EmailVW e = new EmailVW();
                e.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenEmailPrimaryKey.StatelessValue));
                this.GridConsultaAnexo.GridPanel.AddPreFilter(() => t.EmailEnviado.Id, e.Id, true);
            }
        }

        private void GridConsultaAnexoPrepareGrid(ConsultaEventArgs args)
        {
            AnexoPorEmailVO t = new AnexoPorEmailVO();

            args.GridPanel.SearchConfig.Title = "E-mail Anexos";
            args.GridPanel.SearchConfig.EntityInstance = t;
            args.GridPanel.EntityType = t.GetType();
            // AutoLoad makes the store fetch rows when the grid is shown, with no explicit load
            // call.
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Sorting by descending attachment Id lists the highest codes first.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => t.EmailAnexo.Id);

            // The first column binds the whole entity and only shows the attachment icon through
            // the conditional renderer, with a fixed 25-pixel width.
            args.GridPanel.SearchConfig.AddColumn(() => t, new ColumnMetaData
            {
                Lazy = true,
                Sortable = true,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-anexo", Renderer = new EmptyRenderer() }, new EmptyRenderer(), Miniatura)
            });

            args.GridPanel.SearchConfig.AddColumn(() => t.EmailAnexo.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Cod Anexo",
                Width = 20,
                Renderer = new IntegerRenderer()
            });
            args.GridPanel.SearchConfig.AddColumn(() => t.EmailAnexo.NomeAnexo, new ColumnMetaData
            {
                Sortable = true,
                Header = "Nome do Anexo",
                Width = 20,
                Renderer = new TextRenderer()
            });
            args.GridPanel.SearchConfig.AddColumn(() => t.EmailAnexo.PathAnexo, new ColumnMetaData
            {
                Sortable = true,
                Header = "Nome no Disco",
                Width = 20,
                Renderer = new TextRenderer()
            });
        }

        /// <summary>
        /// Returns true for every row, whatever object is passed in.
        /// </summary>
        public bool Miniatura(object emailVW)
        {
            return true;
        }
        /// <summary>
        /// Hides the base Master property with a typed cast; the cast throws if the page runs under
        /// a master of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
    }
}
