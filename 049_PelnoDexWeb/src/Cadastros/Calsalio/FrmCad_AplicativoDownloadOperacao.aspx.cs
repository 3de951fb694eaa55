/*
 * Edit page for a downloadable application record that takes filling and saving away from the
 * master and does both by hand. Master_OnFrmLoad turns off automatic fill, marks the save as
 * manual and sets up the category search field. Master_OnManualFillForm then copies the entity
 * into the controls. Master_OnManualSaveEntity validates the category and upload, stores any new
 * file under ~/Aplicativos with a generated name, copies the controls back and saves through the
 * master's entity manager. Every early return skips setting IsOperationOk.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Cadastros.Calsalio;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Calsalio;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace PelnoDex.Web.Cadastros.Calsalio
{
    public partial class FrmCad_AplicativoDownloadOperacao : WPGenerica
    {
        protected PPanel pnlPrincipal;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtAplicativoCategoria;
        protected PTextBox txtAplicativoCategoriaDescricao;
        protected PTextBox txtTitulo;
        protected PTextBox txtVersao;
        protected PTextArea txtDescricao;
        protected FileUploadField txtAplicativoFileUpload;
        protected PCheckBox checkAtivo;

        #region Protected methods
        /// <summary>
        /// Evento chamado quando a página carregado
        /// </summary>
        /// <param name="sender">Objeto sender</param>
        /// <param name="e">Objeto EventArgs que contém os dados do evento</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Master.OnFrmLoad += this.Master_OnFrmLoad;
            this.Master.OnManualFillForm += this.Master_OnManualFillForm;
            this.Master.OnManualSaveEntity += this.Master_OnManualSaveEntity;
        }


        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // With automatic fill of both entity and form off and manual save on, the two manual
            // handlers below are the only place data moves between entity and controls.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            this.Master.BtnConfirmar.BindControl(this.txtAplicativoCategoriaDescricao);

            AplicativoDownloadVO entityInstance = (AplicativoDownloadVO)args.EntityInstance;

            this.txtAplicativoCategoria.SetDataColumn(() => entityInstance.ArquivoCategoria);
            this.txtAplicativoCategoria.DefaultTextControl = this.txtAplicativoCategoriaDescricao;
            this.txtAplicativoCategoria.ConsultaUrl = @"~/Cadastros/Calsalio/FrmCad_AplicativoDownloadCategoria.aspx";

            // The trigger button and special keys in the field both start the lookup through the
            // same shared handlers.
            this.txtAplicativoCategoria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtAplicativoCategoria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // A missing category is caught in Master_OnManualSaveEntity instead, with its own
            // message.
            this.txtAplicativoCategoria.Validate = false;
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            AplicativoDownloadVO arquivo = (AplicativoDownloadVO)args.EntityInstance;

            // SearchEntity is given the stored category, so the field and its description box show
            // it when an existing record is filled in.
            this.txtAplicativoCategoria.SearchEntity(arquivo.ArquivoCategoria);


            this.txtTitulo.SetTextValue(arquivo.Titulo);
            this.txtDescricao.SetTextValue(arquivo.Descricao);
            this.txtVersao.SetTextValue(arquivo.Versao);
            this.checkAtivo.SetValue(arquivo.Ativo);
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                AplicativoDownloadVO arquivo = (AplicativoDownloadVO)args.EntityInstance;

                AplicativoDownloadCategoriaVO arquivoCategoria = this.txtAplicativoCategoria.GetEntity<AplicativoDownloadCategoriaVO>();


                // Returning here means Save is never called and IsOperationOk stays unset.
                if (arquivoCategoria == null)
                {
                    ControlUtils.ShowApplicationError("É necessário selecionar uma categoria.");
                    return;
                }

                if (this.txtAplicativoFileUpload.HasFile)
                {
                    try
                    {
                        // CreateDirectory does nothing when ~/Aplicativos already exists, which is
                        // why it can run on every upload.
                        Directory.CreateDirectory(this.Server.MapPath(@"~/Aplicativos"));

                        // The extension is checked before the old file is deleted, so a rejected
                        // upload leaves the current stored file in place.
                        if (!ExtensaoPermitida(Path.GetExtension(this.txtAplicativoFileUpload.PostedFile.FileName)))
                        {
                            ControlUtils.ShowApplicationError("Tipo de arquivo não permitido.");
                            return;
                        }

                        // On replacement, the previously stored file named by arquivo.Path is
                        // removed from ~/Aplicativos.
                        if (!string.IsNullOrEmpty(arquivo.Path))
                        {
                            if (File.Exists(this.Server.MapPath($@"~/{ @"Aplicativos" }/{ arquivo.Path }")))
                                File.Delete(this.Server.MapPath($@"~/{ @"Aplicativos" }/{ arquivo.Path }"));
                        }

                        string extensaoArquivo = Path.GetExtension(this.txtAplicativoFileUpload.PostedFile.FileName);

                        string nomeAplicativo = this.txtAplicativoFileUpload.PostedFile.FileName;

                        // The stored name is the MD5 of the client file name plus a new GUID,
                        // followed by the original extension. For setup.exe it is the hash text
                        // plus .exe, and two uploads of the same name get different names. The
                        // client name itself never becomes a path.
                        nomeAplicativo = EncryptUtils.EncryptMd5(nomeAplicativo + Guid.NewGuid().ToString()) + extensaoArquivo;

                        string pathAplicativo = this.Server.MapPath($@"~/{ @"Aplicativos" }/{ nomeAplicativo }");

                        this.txtAplicativoFileUpload.PostedFile.SaveAs(pathAplicativo);

                        // Only the file name is kept; paths are rebuilt from ~/Aplicativos, as in
                        // the deletion above.
                        arquivo.Path = Path.GetFileName(pathAplicativo);
                    }
                    catch
                    {
                        // Any failure inside the upload block ends here with one generic message
                        // and no save.
                        ControlUtils.ShowApplicationError("Não foi possível salvar o aplicativo.");
                        return;
                    }
                }
                else
                {
                    // Without an upload, only an edit may continue, and it keeps the existing
                    // file; a new record must include a file.
                    if (this.Master.OperacaoTipoEnum == OperacaoTipoEnum.Incluir)
                    {
                        ControlUtils.ShowApplicationError("É necessário selecionar um aplicativo.");
                        return;
                    }
                }

                // Data is reset to the current time on every save, including edits without a new
                // file.
                arquivo.Data = DateTime.Now;
                arquivo.Ativo = this.checkAtivo.Checked;
                arquivo.ArquivoCategoria = arquivoCategoria;
                // Tamanho changes only with a new upload, so an edit without one keeps the stored
                // size in bytes.
                if (this.txtAplicativoFileUpload.HasFile)
                    arquivo.Tamanho = this.txtAplicativoFileUpload.PostedFile.ContentLength;
                arquivo.Versao = this.txtVersao.Text;
                arquivo.Titulo = this.txtTitulo.Text;
                arquivo.Descricao = this.txtDescricao.Text;


                args.EntityManager.Save(arquivo);

                // IsOperationOk is set only after Save returns, so the master sees success only
                // when the entity was saved.
                args.IsOperationOk = true;
            }
            catch
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Accepts an extension unless it is in the blocked list, compared in lower case, or has a
        /// character other than a letter or digit after its leading dot. For example, .zip passes,
        /// .ASPX becomes .aspx and fails, and .tar-gz fails on the hyphen. An empty extension, from
        /// a file with none, passes.
        /// </summary>
        private static bool ExtensaoPermitida(string extensao)
        {
            string[] bloqueadas = { ".aspx", ".ascx", ".ashx", ".asmx", ".asax", ".asa", ".asp", ".axd", ".cer", ".cdx", ".config", ".cshtml", ".vbhtml", ".master", ".svc", ".soap", ".rem", ".shtml", ".shtm", ".stm", ".xamlx", ".idc", ".php", ".cs", ".vb" };
            if (string.IsNullOrEmpty(extensao))
                return true;
            for (int i = 1; i < extensao.Length; i++)
                if (!char.IsLetterOrDigit(extensao[i]))
                    return false;
            return Array.IndexOf(bloqueadas, extensao.ToLowerInvariant()) < 0;
        }

        /// <summary>
        /// Propriedade que obtém o master page.
        /// </summary>
        public WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }
    }
}
