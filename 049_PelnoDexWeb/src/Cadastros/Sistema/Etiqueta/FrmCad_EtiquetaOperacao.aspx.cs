/*
 * Edit page for a label record whose report file is uploaded along with a title and description.
 * On load it subscribes to three master events. The form-load handler turns off automatic filling
 * and asks for a manual save, and the fill handler copies the title and description into the text
 * boxes. The save handler stores the entity and, when a file is posted, writes it under the
 * application's Etiquetas folder and records its file name in Path.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Sistema.Etiqueta;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.IO;

namespace PelnoDex.Web.Cadastros.Sistema.Etiqueta
{
    public class FrmCad_EtiquetaOperacao : WPGenerica
    {
        protected PPanel pnlPrincipal;
        protected Ext.Net.TextField txtTitulo;
        protected Ext.Net.TextArea txtDescricao;
        protected Ext.Net.FileUploadField txtEtiquetaFileUpload;

        public new WMCadastroOperacao Master
        {
            get
            {
                return (WMCadastroOperacao)base.Master;
            }
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // With automatic fill and save turned off, the master relies on the two manual
            // handlers below to move data between the form and the entity.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            EtiquetaVO etiqueta = (EtiquetaVO)args.EntityInstance;
            txtTitulo.Text = etiqueta.Titulo;
            txtDescricao.Text = etiqueta.Descricao;
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                EtiquetaVO etiquetaVO = (EtiquetaVO)args.EntityInstance;

                if (txtEtiquetaFileUpload.HasFile)
                {
                    // Only these two reported content types are accepted. Any other posted file
                    // stops the save with an error and leaves IsOperationOk unset.
                    if (txtEtiquetaFileUpload.PostedFile.ContentType == "application/octet-stream" || txtEtiquetaFileUpload.PostedFile.ContentType == "application/frx")
                    {
                        try
                        {
                            etiquetaVO.Titulo = txtTitulo.Text;
                            etiquetaVO.Descricao = txtDescricao.Text;
                            etiquetaVO.Path = "";
                            // The entity is saved before the file is written because the stored
                            // file name is built from etiquetaVO.Id.
                            args.EntityManager.Save(etiquetaVO);

                            // CreateDirectory does nothing when the folder already exists, so it
                            // can run on every upload.
                            Directory.CreateDirectory(Server.MapPath(string.Format("~/{0}", "Etiquetas")));

                            if (!string.IsNullOrEmpty(etiquetaVO.Path))
                            {
                                if (File.Exists(Server.MapPath(string.Format("~/{0}/{1}", "Etiquetas", etiquetaVO.Path))))
                                {
                                    File.Delete(Server.MapPath(string.Format("~/{0}/{1}", "Etiquetas", etiquetaVO.Path)));
                                }
                            }

                            // The name depends only on the Id, so a later upload for the same
                            // record targets the same path in the Etiquetas folder.
                            String fileName = EncryptUtils.EncryptMd5(FormaterUtils.FormatInteger(etiquetaVO.Id)) + ".frx";
                            String path = Server.MapPath(string.Format("~/{0}/{1}", "Etiquetas", fileName));

                            txtEtiquetaFileUpload.PostedFile.SaveAs(path);

                            etiquetaVO.Path = Path.GetFileName(path);
                            // This second save updates only the Path property, now that the file
                            // is on disk.
                            args.EntityManager.Save(etiquetaVO, () => etiquetaVO.Path);

                            args.IsOperationOk = true;
                        }
                        catch
                        {
                            // Any failure in the save-and-write sequence becomes an application
                            // error and returns without setting IsOperationOk, even if the first
                            // save already completed.
                            ControlUtils.ShowApplicationError("Não foi possível salvar o relatório da etiqueta.");
                            return;
                        }
                    }
                    else
                    {
                        ControlUtils.ShowApplicationError("O arquivo não é um etiqueta.");
                        return;
                    }
                }
                else
                {
                    // A new label needs a file; an edit with no file saves only the title and
                    // description.
                    if (Master.OperacaoTipoEnum == OperacaoTipoEnum.Incluir)
                    {
                        ControlUtils.ShowApplicationError("É necessário selecionar um relatório de etiquetas.");
                        return;
                    }

                    etiquetaVO.Titulo = txtTitulo.Text;
                    etiquetaVO.Descricao = txtDescricao.Text;
                    args.EntityManager.Save(etiquetaVO);

                    args.IsOperationOk = true;
                }
            }

            catch
            {
                // The outer catch rethrows unchanged, so exceptions raised outside the inner block
                // propagate to the caller of the handler.
                throw;
            }
        }
    }
}
