/*
 * Attaches files, webcam snapshots and clipboard-pasted images to the operation given by the
 * encrypted cOperacao query parameter, and can copy file links from another operation of the
 * logged company. Page_Load first calls UploadSave, which takes over the XMLHttpRequest post
 * marked Upload=true, stores every posted file with its compressed bytes, checksums, thumbnail and
 * optional OCR text, links it through ArquivoOperacaoVO, writes JavaScript for the browser to eval
 * and ends the response. On other requests the page wires its controls, and on first load it
 * injects the client scripts for multi-file upload, camera capture and pasting. The webcam and
 * paste paths share SaveImage. HasImagemPadrao decides whether a new image becomes the operation's
 * default, and each save runs in its own entity-manager transaction.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Web.Util.Upload;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Extensions;
using eDocumentManagement.Web.Tesseract;
using Image = System.Drawing.Image;

namespace PelnoDex.Web.Operacoes.Upload
{
    public partial class FrmUpload : WPGenerica
    {
        #region Load & Initialize
        /// <summary>
        /// Order matters here: the cArquivo key must be in hiddenArquivoPrimaryKey before
        /// UploadSave reads it, and UploadSave must run before any wiring, because an upload post
        /// ends inside it.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // With cArquivo present the page edits one existing file. Adding more upload rows and
            // linking from another operation are disabled, and the decrypted key is kept so that
            // the saves target that file's record.
            if (Request.QueryString["cArquivo"] != null)
            {
                btnAddField.Disabled = true;
                PanelVinculo.Disabled = true;
                hiddenArquivoPrimaryKey.SetValueCall(EncryptUtils.Decrypt(Request.QueryString["cArquivo"]));
            }

            // On an Upload=true request this call ends the response, so nothing below runs for
            // that post.
            UploadSave();

            #region Operacao AutoComplete

            // operacao is only the target of the lambda expressions given to the search field. The
            // pre-filter limits lookups to operations of the company returned by
            // PageUtils.GetEmpresaLogada.
            OperacaoVO operacao = new OperacaoVO();

            txtOperacao.SetDataColumn(() => operacao);
            txtOperacao.AddPreFilter(() => operacao.Empresa.Id, PageUtils.GetEmpresaLogada(Page).Id);
            txtOperacao.AddUniqueKeyExpression(() => operacao.Id);

            txtOperacao.DefaultTextControl = txtOperacaoDescricao;
            txtOperacao.ConsultaUrl = "~/Consultas/Operacao/FrmConsulta_Operacao.aspx";
            // The trigger click and special keys are handled by shared handlers from
            // UserControlsExtension, with ConsultaUrl as the lookup page.
            txtOperacao.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtOperacao.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            #endregion

            #region Controls

            btnAddField.DirectEvents.Click.Event += AddUploadField;
            // This handler runs in the browser only: it shows the video element and starts
            // playback. The server-side BtnAtivarClick_Event is attached further down and enables
            // btnRetirar.
            btnAtivar.Listeners.Click.Handler = "video.hidden = false; video.play();";
            // snapshot() copies the current video frame to the canvas on the client before the
            // direct event below opens WinImage.
            btnRetirar.Listeners.Click.Handler = "snapshot();";
            btnRetirar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnRetirarClick_Event);
            btnUsarImagem.DirectEvents.Click.Event += GetWebcam;
            // ParameterMode.Raw makes the browser evaluate getImageBase64(), so the server
            // receives the PNG data URL kept by the last snapshot and not the literal text.
            btnUsarImagem.DirectEvents.Click.ExtraParams.Add(new Parameter("image", "getImageBase64()", ParameterMode.Raw));
            btnColarLimpar.Listeners.Click.Handler = "clearCanvas()";
            btnColarEnviar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnColarEnviar);
            // Same Raw evaluation: the server gets whatever getRetornoPasteBase64() returns, and
            // that is an empty string after clearCanvas.
            btnColarEnviar.DirectEvents.Click.ExtraParams.Add(new Parameter("imageRetorno", "getRetornoPasteBase64()", ParameterMode.Raw));
            btnCancelar.DirectEvents.Click.Event += BtnCancelarClick_Event;
            // The scripts and the first upload row are emitted only on the first load. This way
            // direct-event postbacks don't register the paste listener again, don't request the
            // camera again and don't add another row.
            if (!IsPostBack)
            {
                // The script below reads the FileReference array on btnUpload's client object.
                // Each entry holds a row's fileUpload, progressbar, checkbox and textarea, filled
                // through UploadConsts here and in AddUploadField.
                ControlUtils.Call(UploadConsts.FileReferenceJs(btnUpload.ClientID));

                // Clicking btnUpload posts one FormData. For each row that has a file, it sends a
                // counter_filename key with the file, a counter_filename_obs key with the comment,
                // and counter_filename_ocr when the checkbox is ticked. For example, a.pdf and
                // b.png become 0_a.pdf and 1_b.png. Rows without a file are skipped, so the
                // counter lines up with i in UploadSave's i + "_" + FileName lookups. The progress
                // handler fills one row's bar at a time, subtracting the bytes already credited
                // (dividendo). When loaded equals total, every row with a file shows Enviado. The
                // response text is eval'd.
                ControlUtils.Call(string.Format(@"
$(document).ready(function() {{             
    $('#{0}').click(function(evt) {{                             
        var xhr = new XMLHttpRequest();
        var data = new FormData();
        var numero = {0}.FileReference.length;
        var j = 0;
        
        for (var i = 0; i < {0}.FileReference.length; i++) {{
            {0}.FileReference[i].progressbar.updateProgress(0, ' ');
        }}

        for (var i = 0; i < {0}.FileReference.length; i++) {{
            file = {0}.FileReference[i].fileUpload.fileInput.dom.files[0];
            if ('undefined' !== typeof file) {{
                var fileName = j + '_' + file.name;
                j++;
                file.name = fileName;
                if({0}.FileReference[i].checkbox.checked){{
                    data.append(fileName + '_ocr', true);
                }}
                    
                data.append(fileName, file);
                data.append(fileName + '_obs', {0}.FileReference[i].textarea.el.dom.value);
            }}
        }}
        control = 0;
        var dividendo = 0;
        fileByControl = {0}.FileReference[control].fileUpload.fileInput.dom.files[0]
        xhr.upload.addEventListener('progress', function(evt) {{
            if (evt.lengthComputable) {{
                var progressLoaded = Math.round(evt.loaded);
                var progressTotal= Math.round(evt.total);
                if ('undefined' !== typeof fileByControl){{
                    var divisor = Math.round(progressLoaded - dividendo);                
                    if(progressLoaded === progressTotal){{

                        for (var j = 0; j < {0}.FileReference.length; j++) {{
                            if({0}.FileReference[j].fileUpload.fileInput.dom.files.length != 0){{
                                {0}.FileReference[j].progressbar.updateProgress(1, 'Enviado');
                            }}
                        }}

                        //{0}.FileReference[control].progressbar.updateProgress(1, ({0}.FileReference[control].fileUpload.fileInput.dom.files[0].size/1048576).toFixed(2)+'Mb');
                    }}else{{
                        if(fileByControl.size >= divisor){{
                            {0}.FileReference[control].progressbar.updateProgress(divisor/{0}.FileReference[control].fileUpload.fileInput.dom.files[0].size, (divisor/1048576).toFixed(2) + 'Mb / ' + ({0}.FileReference[control].fileUpload.fileInput.dom.files[0].size/1048576).toFixed(2)+'Mb');
                        }}else{{
                            {0}.FileReference[control].progressbar.updateProgress(1, ({0}.FileReference[control].fileUpload.fileInput.dom.files[0].size/1048576).toFixed(2)+'Mb');   
                            dividendo = progressLoaded;
                            control += 1;
                            fileByControl = {0}.FileReference[control].fileUpload.fileInput.dom.files[0];
                        }}
                    }}
                }}else {{ 
                    control += 1; 
                    if ('undefined' !== typeof {0}.FileReference[control]){{
                        fileByControl = {0}.FileReference[control].fileUpload.fileInput.dom.files[0];
                    }}
                }}
            }}
        }}, false);
        xhr.open('POST', 'FrmUpload.aspx?Upload=true&cOperacao={1}&cArquivo={2}');
        
        xhr.onreadystatechange = function() {{
            if(xhr.readyState == 4) {{
                eval(xhr.responseText);
            }}
        }};
        
        xhr.send(data);
        evt.preventDefault();
    }});
}});
", btnUpload.ClientID, HttpUtility.JavaScriptStringEncode(Request.QueryString["cOperacao"]), HttpUtility.JavaScriptStringEncode(Request.QueryString["cArquivo"] ?? "")));

                //CONSTRUÇÃO DO VIDEO
                ControlUtils.Call(string.Format(@"

var video = document.getElementById('video');
var canvasPreview = document.getElementById('canvas');

var btnTirar = document.getElementById('{0}');
var btnUsar = document.getElementById('{1}');
var ctxPreview = canvasPreview.getContext('2d');
var localMediaStream = null;

var retornoBase64;

function verificar_GetUserMedia() {{
	return !!(navigator.getUserMedia || navigator.webkitGetUserMedia || navigator.mozGetUserMedia);
}}

var mediaErrorCallback = function(erro) {{
    console.log('Não funciona!', erro);
}};

if (verificar_GetUserMedia()) {{
    var mediaParams = {{video: true, audio: false}};
    var mediaCallback = function(midia_local) {{
        var video = document.querySelector('video');
        video.srcObject = midia_local;
        video.width = 500;
        video.height = 400;
        canvasPreview.width = 500;
        canvasPreview.height = 400;
        localMediaStream = midia_local;
    }};

    if (navigator.webkitGetUserMedia) {{
        navigator.webkitGetUserMedia(mediaParams, mediaCallback, mediaErrorCallback);
    }} else if (navigator.mozGetUserMedia) {{
        navigator.mozGetUserMedia(mediaParams, mediaCallback, mediaErrorCallback);
    }} else if (navigator.getUserMedia) {{
        navigator.getUserMedia(mediaParams, mediaCallback, mediaErrorCallback);
    }}
}} else {{
    alert('O seu navegador não suporta o método getUserMedia');
}}

function snapshot() {{
	if (localMediaStream) {{
	    ctxPreview.drawImage(video, 0, 0, 500, 400);
        var imgcanvas = canvasPreview.toDataURL('image/png');
        retornoBase64 = imgcanvas;
    }}
}}

function getIsAtivo(){{
    if (!localMediaStream) {{
        return false;
    }}
}}

function getImageBase64(){{
    return   retornoBase64;  
}}
video.addEventListener('click', snapshot, false);
", btnRetirar, btnUsarImagem));

                // The paste script draws any image item from the clipboard onto canvas cc at its
                // natural size and keeps its PNG data URL. clearCanvas resets the value to an
                // empty string and the canvas to 100x100, which BtnColarEnviar then reports as no
                // image pasted.
                ControlUtils.Call(string.Format(@"

var canvas = document.getElementById('cc');
var ctx = canvas.getContext('2d');

var retornoPasteBase64;

window.addEventListener('paste', pasteHandler);

function pasteHandler(e){{
	if(e.clipboardData) {{
		var items = e.clipboardData.items;
		if (items){{
			for (var i = 0; i < items.length; i++) {{
				if (items[i].type.indexOf('image') !== -1) {{
					var blob = items[i].getAsFile();
					var URLObj = window.URL || window.webkitURL;
					var source = URLObj.createObjectURL(blob);
					paste_createImage(source);
				}}
			}}
		}}
	}}
}}

function paste_createImage(source){{
	var pastedImage = new Image();
	pastedImage.onload = function() {{

        var width = parseInt(pastedImage.width);
        var height = parseInt(pastedImage.height);

        canvas.height=height;
        canvas.width=width;
        ctx.drawImage(pastedImage, 0, 0);

        retornoPasteBase64 = canvas.toDataURL('image/png');
        
	}}
	pastedImage.src = source;
}}

function clearCanvas(){{
    retornoPasteBase64 = '';
    canvas.height=100;
    canvas.width=100;
    ctx.clearRect(0, 0, canvas.width, canvas.height);
}}

function getRetornoPasteBase64(){{
    return retornoPasteBase64;
}}

"));


                // Renders the first upload row. Later rows come from btnAddField, each taking a
                // new index from GetIndex.
                AddUploadField(null, null);
            }
            #endregion

            btnAtivar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnAtivarClick_Event);
            // getIsAtivo returns false only when no media stream was obtained and otherwise
            // returns nothing, so BtnAtivarClick_Event compares only against the string "false".
            btnAtivar.DirectEvents.Click.ExtraParams.Add(new Parameter("ativo", "getIsAtivo()", ParameterMode.Raw));
            btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            btnVincular.DirectEvents.Click.Event += BtnVincularClick_Event;
            // The result of confirmar is sent as Confirmacao, and BtnVincularClick_Event returns
            // without touching the database unless it is true.
            btnVincular.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", string.Format("confirmar('Deseja realmente vincular os arquivos?')"), ParameterMode.Raw));
        }

        #endregion

        /// <summary>
        /// Copies the file links of the operation typed in txtOperacao to the current operation
        /// (cOperacao) in one transaction. Any exception rolls back the transaction and is shown in
        /// a message box.
        /// </summary>
        private void BtnVincularClick_Event(object sender, DirectEventArgs e)
        {
            bool confirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);

            if (!confirmacao)
            {
                return;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    OperacaoVO operacaoVOCriteria = new OperacaoVO();

                    OperacaoVO operacao = EntityUtils.GetEntityByCriteria(em, operacaoVOCriteria, ExpressionList.New(() => operacaoVOCriteria.Id, () => operacaoVOCriteria.Empresa.Id),
                            DetachedCriteria.New(
                                () => operacaoVOCriteria.Id == txtOperacao.Text.ToDouble(),
                                () => operacaoVOCriteria.Empresa.Id == PageUtils.GetEmpresaLogada(Page).Id
                            )
                            );

                    if (operacao == null)
                    {
                        throw new Exception("Operação Inválida.");
                    }

                    // The target is the current operation, loaded from the decrypted cOperacao
                    // key.
                    OperacaoVO operacaoAtualVO = operacaoVOCriteria.GetEntityByKeys<OperacaoVO>(EncryptUtils.Decrypt(Request.QueryString["cOperacao"]));

                    ArquivoOperacaoVO arquivoOperacaoVOCriteria = new ArquivoOperacaoVO();

                    // Loads every link of the source operation. Only the file id, the operation
                    // and company ids and the file's IsImage are selected, which is what the loop
                    // below reads.
                    var resultados = em.GetAll(arquivoOperacaoVOCriteria, ExpressionList.New(() => arquivoOperacaoVOCriteria.Arquivo.Id, () => arquivoOperacaoVOCriteria.Operacao.Id, () => arquivoOperacaoVOCriteria.Operacao.Empresa.Id, () => arquivoOperacaoVOCriteria.Arquivo.IsImage),
                        DetachedCriteria.New(
                            () => arquivoOperacaoVOCriteria.Operacao.Id == operacao.Id,
                            () => arquivoOperacaoVOCriteria.Operacao.Empresa.Id == operacao.Empresa.Id
                            )
                        );

                    foreach (ArquivoOperacaoVO arquivoOperacao in resultados)
                    {
                        // Looks for a link of the same file already on the current operation. When
                        // one exists the file is skipped, so running the copy twice adds no
                        // duplicates.
                        ArquivoOperacaoVO arquivoOperacaoCriteriaVO = EntityUtils.GetEntityByCriteria(em, arquivoOperacaoVOCriteria, ExpressionList.New(() => arquivoOperacaoVOCriteria.Arquivo.Id),
                        DetachedCriteria.New(
                            () => arquivoOperacaoVOCriteria.Arquivo.Id == arquivoOperacao.Arquivo.Id,
                            () => arquivoOperacaoVOCriteria.Operacao.Id == operacaoAtualVO.Id,
                            () => arquivoOperacaoVOCriteria.Operacao.Empresa.Id == operacaoAtualVO.Empresa.Id)
                        );

                        if (arquivoOperacaoCriteriaVO == null)
                        {
                            // The loaded source link object is reused as the link to save, pointed
                            // at the current operation and given a new modification time.
                            arquivoOperacao.MakeUnloaded();
                            arquivoOperacao.Operacao = operacaoAtualVO;
                            arquivoOperacao.DataModificacao = DateTime.Now;

                            // The copied link is flagged as default only when it is an image and
                            // the current operation has no default image yet.
                            if (!HasImagemPadrao(em, operacaoAtualVO) && arquivoOperacao.Arquivo.IsImage)
                            {
                                arquivoOperacao.IsPadrao = true;
                            }
                            em.Save(arquivoOperacao, () => arquivoOperacao.Operacao);
                        }
                    }
                    
                    // Commits the transaction, alerts success and closes the host window.
                    em.CommitTransaction();
                    ControlUtils.Call("alert('Vínculo Realizado Com Sucesso!');");
                    Close();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowMessageBox(ex);
                }
            }
        }

        /// <summary>
        /// The snapshot was already drawn on the client by the Listeners handler, so the server
        /// only opens WinImage for the comment and the save button.
        /// </summary>
        private void BtnRetirarClick_Event(object sender, DirectEventArgs e)
        {
            WinImage.Show();
        }

        /// <summary>
        /// Clears the comment so the next capture doesn't inherit it, then hides the window.
        /// </summary>
        private void BtnCancelarClick_Event(object sender, DirectEventArgs e)
        {
            txaComentario.Text = "";
            WinImage.Hide();
        }

        /// <summary>
        /// Runs the script from ControlUtils.GetDestroyParentControl, which btnVoltar also uses, to
        /// close the page's host after a save or link.
        /// </summary>
        private static void Close()
        {
            ControlUtils.Call(ControlUtils.GetDestroyParentControl());
        }

        /// <summary>
        /// Expects the PNG data URL produced by snapshot(). Only the exact "data:image/png;base64,"
        /// prefix is removed before decoding, which matches toDataURL('image/png').
        /// </summary>
        private void GetWebcam(object sender, DirectEventArgs e)
        {
            //CONSTRUÇÃO DO RECEBIMENTO E SALVAMENTO DA IMAGEM DE BASE 64 PARA O BANCO
            string base64String = e.ExtraParams["image"];
            base64String = base64String.Replace("data:image/png;base64,", "");
            byte[] imageBytes = Convert.FromBase64String(base64String);

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    SaveImage(em, imageBytes, "webCamCapture.png");
                    em.CommitTransaction();
                    ControlUtils.Call("alert('Arquivo Salvo Com Sucesso!');");
                    Close();
                }
                catch (Exception exc)
                {
                    // The message is JavaScript-string-encoded, so quotes or line breaks in it
                    // don't break the alert call.
                    ControlUtils.Call($"alert('Erro: {HttpUtility.JavaScriptStringEncode(exc.Message)}');");
                }
            }
        }

        /// <summary>
        /// Saves the pasted image. An empty value (no paste yet, or cleared) only alerts and
        /// touches no data.
        /// </summary>
        private void BtnColarEnviar(object sender, DirectEventArgs e)
        {
            string base64String = e.ExtraParams["imageRetorno"];

            if (StringUtils.IsEmpty(base64String))
            {
                ControlUtils.Call($"alert('Nenhuma Imagem Colada');");
            }
            else
            {
                base64String = base64String.Replace("data:image/png;base64,", "");
                byte[] imageBytes = Convert.FromBase64String(base64String);

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        string filename = "ClipboardCapture.png";

                        // The name comes from the description plus .png, for example "nota" gives
                        // "nota.png". The emptiness check trims, but the name uses the untrimmed
                        // text, and a blank description gives ClipboardCapture.png.
                        if (!StringUtils.IsEmpty(txtColarDescricao.Text.Trim()))
                        {
                            filename = txtColarDescricao.Text + ".png";
                        }

                        em.BeginTransaction();
                        SaveImage(em, imageBytes, filename);
                        em.CommitTransaction();

                        // Shows a timed notification instead of closing, so the user can paste and
                        // send further images.
                        ControlUtils.ShowNotification("Arquivo Salvo Com Sucesso!", Ext.Net.Icon.Information, 3500);
                    }
                    catch (Exception exc)
                    {
                        ControlUtils.Call($"alert('Erro: {HttpUtility.JavaScriptStringEncode(exc.Message)}');");
                    }

                    // Runs after success and after failure alike: it clicks btnColarLimpar to
                    // reset the canvas and paste value, unblocks the screen, and then clears the
                    // description.
                    ControlUtils.Call($"document.getElementById('{btnColarLimpar.ClientID}').click(); unblockScreen();");

                    txtColarDescricao.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Stores one image for the current operation in the caller's transaction. When
        /// hiddenArquivoPrimaryKey holds a key, the entity takes that key and is marked loaded, so
        /// the save applies to the file being edited. The link then keeps that pair's stored
        /// IsPadrao.
        /// </summary>
        private void SaveImage(IEntityManager em, byte[] imageBytes, string nomeArquivo)
        {
            ArquivoUploadVO arquivoUploadVO = new ArquivoUploadVO();

            OperacaoVO operacaoVO = new OperacaoVO();
            if (hiddenArquivoPrimaryKey.StatelessValue != null && hiddenArquivoPrimaryKey.StatelessValue.ToString() != "")
            {
                arquivoUploadVO.SetPrimaryKey(hiddenArquivoPrimaryKey.StatelessValue.ToString());
                arquivoUploadVO.MakeLoaded();
            }

            // If the cOperacao key finds no operation, an empty OperacaoVO is used instead of
            // null.
            OperacaoVO operacao = operacaoVO.GetEntityByKeys<OperacaoVO>(EncryptUtils.Decrypt(Request.QueryString["cOperacao"]));

            if (operacao == null)
            {
                operacao = new OperacaoVO();
            }

            arquivoUploadVO.Operacao = operacao;
            // The checksum and size describe the raw bytes. Arquivo then holds the Zip-compressed
            // bytes, and CompressedChecksum is an uppercase MD5 over those compressed bytes.
            arquivoUploadVO.Checksum = EncryptUtils.EncryptMd5(imageBytes).ToUpper();
            arquivoUploadVO.TamanhoArquivo = imageBytes.Length;
            arquivoUploadVO.NomeArquivo = nomeArquivo;
            arquivoUploadVO.Arquivo = imageBytes.Zip();
            arquivoUploadVO.CompressedChecksum = EncryptUtils.EncryptMd5(arquivoUploadVO.Arquivo).ToUpper();
            arquivoUploadVO.DataEnvio = DateTime.Now;

            arquivoUploadVO.IsImage = true;
            arquivoUploadVO.Comentario = txaComentario.Text;

            var thumbStream = new MemoryStream(imageBytes);
            // The thumbnail comes from ImageUtils.ResizeImage with 70, is re-encoded as PNG and
            // compressed the same way as the file.
            Image thumbNail = ImageUtils.ResizeImage(thumbStream, 70);

            MemoryStream ms70 = new MemoryStream();
            thumbNail.Save(ms70, ImageFormat.Png);
            byte[] bytes70 = ms70.ToArray();

            arquivoUploadVO.Miniatura = bytes70.Zip();

            // The file is saved before the link is built so the link can reference it.
            em.Save(arquivoUploadVO);

            //Vincula o arquivo na operacao
            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();

            arquivoOperacao.Arquivo = arquivoUploadVO;
            arquivoOperacao.Operacao = operacao;
            arquivoOperacao.DataModificacao = DateTime.Now;

            // In edit mode the link is marked loaded too, and its IsPadrao is read back from the
            // existing record for the same file, operation and company.
            if (hiddenArquivoPrimaryKey.StatelessValue != null && hiddenArquivoPrimaryKey.StatelessValue.ToString() != "")
            {
                arquivoOperacao.MakeLoaded();
                ArquivoOperacaoVO arquivoOperacaoVO = new ArquivoOperacaoVO();

                arquivoOperacaoVO = EntityUtils.GetEntityByCriteria(em, arquivoOperacaoVO, ExpressionList.New(() => arquivoOperacaoVO.IsPadrao),
                DetachedCriteria.New(
                            () => arquivoOperacaoVO.Arquivo.Id == arquivoOperacao.Arquivo.Id,
                            () => arquivoOperacaoVO.Operacao.Id == arquivoOperacao.Operacao.Id,
                            () => arquivoOperacaoVO.Operacao.Empresa.Id == arquivoOperacao.Operacao.Empresa.Id)
                        );

                arquivoOperacao.IsPadrao = arquivoOperacaoVO.IsPadrao;
            }

            // An image becomes default only if the operation has no default image yet. For
            // example, the first image saved to an operation without one gets IsPadrao true, and
            // later images keep false.
            if (!HasImagemPadrao(em, operacao) && arquivoUploadVO.IsImage)
            {
                arquivoOperacao.IsPadrao = true;
            }
            
            em.Save(arquivoOperacao);
        }

        /// <summary>
        /// Enables btnRetirar only when the client did not report a missing camera stream, and
        /// otherwise shows an error notification.
        /// </summary>
        private void BtnAtivarClick_Event(object sender, DirectEventArgs e)
        {
            string webcamStatus = e.ExtraParams["ativo"];

            if (webcamStatus == "false")
            {
                ControlUtils.ShowNotificationError("WebCam não localizada, ou não ativada!");
                return;
            }
            btnRetirar.Disabled = false;
        }
        
        /// <summary>
        /// Handles the XMLHttpRequest post from the upload script. The client evals the response
        /// body, so every branch clears the response and writes JavaScript, and Response.End stops
        /// the normal page rendering.
        /// </summary>
        private void UploadSave()
        {
            if (Request.QueryString["Upload"] != null)
            {
                if (!(Request.Files.Count > 0))
                {
                    Response.Clear();
                    Response.Write("unblockScreen(); alert('Nenhum arquivo selecionado!');");
                }
                else
                {
                    using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            em.BeginTransaction();
                            // All posted files share one transaction. Each file is saved, linked
                            // and flushed before the next one, and one commit follows the loop.
                            for (int i = 0; i < Request.Files.Count; i++)
                            {
                                ArquivoUploadVO arquivoUploadVO = new ArquivoUploadVO();

                                OperacaoVO operacaoVO = new OperacaoVO();
                                if (hiddenArquivoPrimaryKey.StatelessValue != null && hiddenArquivoPrimaryKey.StatelessValue.ToString() != "")
                                {
                                    arquivoUploadVO.SetPrimaryKey(hiddenArquivoPrimaryKey.StatelessValue.ToString());
                                    arquivoUploadVO.MakeLoaded();
                                }
                                
                                operacaoVO = operacaoVO.GetEntityByKeys<OperacaoVO>(EncryptUtils.Decrypt(Request.QueryString["cOperacao"]));
                                
                                arquivoUploadVO.Operacao = operacaoVO;

                                // The buffer is sized from ContentLength and filled from the
                                // posted stream.
                                byte[] imageBytes = new byte[Request.Files[i].ContentLength];

                                Request.Files[i].InputStream.Read(imageBytes, 0, imageBytes.Length);

                                // The raw checksum and size are taken before Arquivo is replaced
                                // by its compressed form two lines below.
                                arquivoUploadVO.Arquivo = imageBytes;
                                arquivoUploadVO.Checksum = EncryptUtils.EncryptMd5(arquivoUploadVO.Arquivo).ToUpper();
                                arquivoUploadVO.TamanhoArquivo = imageBytes.Length;
                                arquivoUploadVO.Arquivo = arquivoUploadVO.Arquivo.Zip();
                                arquivoUploadVO.CompressedChecksum = EncryptUtils.EncryptMd5(arquivoUploadVO.Arquivo).ToUpper();

                                // The check is case-insensitive through ToUpper and needs the
                                // extension text after the first character, so "scan.png" (index
                                // 4) counts. Files that don't match keep IsImage unset and get no
                                // thumbnail and no OCR.
                                if (Request.Files[i].FileName.ToUpper().IndexOf(".JPEG", StringComparison.Ordinal) > 0 ||
                                    Request.Files[i].FileName.ToUpper().IndexOf(".JPG", StringComparison.Ordinal) > 0 ||
                                    Request.Files[i].FileName.ToUpper().IndexOf(".GIF", StringComparison.Ordinal) > 0 ||
                                    Request.Files[i].FileName.ToUpper().IndexOf(".PNG", StringComparison.Ordinal) > 0 ||
                                    Request.Files[i].FileName.ToUpper().IndexOf(".BMP", StringComparison.Ordinal) > 0)
                                {
                                    arquivoUploadVO.IsImage = true;

                                    Image thumbNail = ImageUtils.ResizeImage(new MemoryStream(imageBytes), 70);

                                    MemoryStream ms70 = new MemoryStream();
                                    thumbNail.Save(ms70, ImageFormat.Png);
                                    var bytes70 = ms70.ToArray();

                                    arquivoUploadVO.Miniatura = bytes70.Zip();

                                    try
                                    {
                                        // OCR runs only when the client sent the _ocr key for this
                                        // file. The key is built the same way as on the client,
                                        // from the index and the posted file name.
                                        if (!(Request.Form[i + "_" + Request.Files[i].FileName + "_ocr"] == null))
                                        {
                                            // Tesseract is looked for under the application's bin
                                            // folder. GetTextFromImage returns an empty string
                                            // when that folder is absent.
                                            string pathApp = Path.Combine(Server.MapPath("~"), "bin");
                                            string textOcr = GetTextFromImage(pathApp, new MemoryStream(imageBytes));
                                            // Line feeds from the OCR text are turned into
                                            // Environment.NewLine.
                                            arquivoUploadVO.OcrTexto = textOcr.Replace("\n", Environment.NewLine);
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // An OCR failure is caught here, so the file is still
                                        // saved and linked without OCR text.
                                        Response.Clear();
                                        Response.Write($"alert('Ocorreu um Erro em ocr: \\n{HttpUtility.JavaScriptStringEncode(exc.Message)}');");
                                    }
                                }


                                // The comment comes from the matching _obs key. The stored name is
                                // cut to 200 characters by StringUtils.StrMax, and commas are
                                // replaced by underscores.
                                arquivoUploadVO.Comentario = Request.Form[i + "_" + Request.Files[i].FileName + "_obs"];
                                arquivoUploadVO.NomeArquivo = StringUtils.StrMax(Request.Files[i].FileName, 200).Replace(",", "_");
                                arquivoUploadVO.DataEnvio = DateTime.Now;

                                em.Save(arquivoUploadVO);

                                //Vincula o arquivo na operacao
                                ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();

                                arquivoOperacao.Arquivo = arquivoUploadVO;
                                arquivoOperacao.Operacao = operacaoVO;
                                arquivoOperacao.DataModificacao = DateTime.Now;

                                if (hiddenArquivoPrimaryKey.StatelessValue != null && hiddenArquivoPrimaryKey.StatelessValue.ToString() != "")
                                {
                                    arquivoOperacao.MakeLoaded();
                                    ArquivoOperacaoVO arquivoOperacaoVO = new ArquivoOperacaoVO();

                                    arquivoOperacaoVO = EntityUtils.GetEntityByCriteria(em, arquivoOperacaoVO, ExpressionList.New(() => arquivoOperacaoVO.IsPadrao),
                                    DetachedCriteria.New(
                                                () => arquivoOperacaoVO.Arquivo.Id == arquivoOperacao.Arquivo.Id,
                                                () => arquivoOperacaoVO.Operacao.Id == arquivoOperacao.Operacao.Id,
                                                () => arquivoOperacaoVO.Operacao.Empresa.Id == arquivoOperacao.Operacao.Empresa.Id)
                                            );

                                    arquivoOperacao.IsPadrao = arquivoOperacaoVO.IsPadrao;
                                }

                                // Same default-image rule as SaveImage, checked per file inside
                                // the shared transaction.
                                if (!HasImagemPadrao(em, operacaoVO) && arquivoUploadVO.IsImage)
                                {
                                    arquivoOperacao.IsPadrao = true;
                                }

                                em.Save(arquivoOperacao);
                                // Pending saves are flushed after every file, before the next
                                // file's HasImagemPadrao query runs.
                                em.FlushTransaction();
                            }

                            em.CommitTransaction();

                            Response.Clear();
                            // On success and on error alike the reply also calls
                            // parentAutoLoadControl.destroy(), closing the host window.
                            Response.Write($"alert('Arquivo(s) enviados com sucesso!');parentAutoLoadControl.destroy();");
                        }
                        catch (Exception ex)
                        {
                            Response.Clear();
                            Response.Write($"alert('Ocorreu um Erro: \\n{HttpUtility.JavaScriptStringEncode(ex.Message)}');parentAutoLoadControl.destroy();");
                        }
                    }
                }

                // Reached for both the no-files reply and the processed upload, so no markup
                // follows the script text.
                Response.End();
                
                
            }
        }

        #region Upload File

        /// <summary>
        /// Public with an event-handler signature so it serves both as btnAddField's direct event
        /// and as the direct call with nulls on first load. The file field, progress bar, OCR
        /// checkbox and comment area of a row share one index, and AddFileReferences then registers
        /// that row for the upload script.
        /// </summary>
        public void AddUploadField(object sender, EventArgs e)
        {
            int index = GetIndex();

            BuildUploadField(index).Render(panelUploadField.ClientID);

            BuildProgressBar(index).Render(panelUploadField.ClientID);
            BuildCheckbox(index).Render(panelUploadField.ClientID);
            BuildTextArea(index).Render(panelUploadField.ClientID);

           
            ControlUtils.Call(UploadConsts.AddFileReferences(btnUpload.ClientID, index));
        }

        /// <summary>
        /// IDs carry the row index, for example fileUpload3, so rendered rows never collide.
        /// </summary>
        private FileUploadField BuildUploadField(int index)
        {
            FileUploadField uploadField = this.X().FileUploadField()
                .ID("fileUpload" + index)
                .EmptyText("Selecione um arquivo...")
                .FieldLabel("Arquivo")
                .ButtonText("")
                .IconCls("css-class-icon-file")
                .Width(405);

            return uploadField;
        }

        private ProgressBar BuildProgressBar(int index)
        {
            ProgressBar progressBar = this.X().ProgressBar()
                .ID("progressbarUpload" + index)
                .Text("")
                .Cls("css-class-upload-progressbarUpload");

            return progressBar;
        }

        private Checkbox BuildCheckbox(int index)
        {
            Checkbox checkBox = this.X().Checkbox()
                .ID("checkboxUpload" + index)
                .FieldLabel("Digitalizar")
                .Cls("css-class-upload-checkbox-ocr");

            return checkBox;
        }

        /// <summary>
        /// Comments are limited to 450 characters on the client.
        /// </summary>
        private TextArea BuildTextArea(int index)
        {
            TextArea textArea = this.X().TextArea()
                .ID("textAreaUpload" + index)
                .FieldLabel("Comentário")
                .Cls("css-class-upload-textAreaUpload")
                .MaxLength(450);

            return textArea;
        }

        /// <summary>
        /// The counter lives in the hidden field so it persists across direct events. If it holds
        /// 2, this returns 3 and stores 3.
        /// </summary>
        private int GetIndex()
        {
            int index = hidden.Text.ToInteger() + 1;
            hidden.Text = index.ToString();

            return index;
        }

        #endregion

        #region Ocr

        /// <summary>
        /// Returns an empty string when the Tesseract-OCR folder is missing under pathServer.
        /// Otherwise it decodes the stream into a Bitmap, disposed afterwards, and runs
        /// TesseractOCR with that folder's tesseract.exe. Despite its name, fileName is the image
        /// stream.
        /// </summary>
        public static string GetTextFromImage(string pathServer, Stream fileName)
        {
            string result = "";
            DirectoryInfo tesseract = new DirectoryInfo(Path.Combine(pathServer, "Tesseract-OCR"));

            if (tesseract.Exists)
            {
                using (Bitmap image = new Bitmap(fileName))
                {
                    TesseractOCR ocr = new TesseractOCR(Path.Combine(tesseract.FullName, "tesseract.exe"));
                    result = ocr.OCRFromBitmap(image);
                }
            }
            return result;
        }

        #endregion

        #region Operacao
        
        /// <summary>
        /// True when the operation, matched by id and company, already has at least one link
        /// flagged IsPadrao whose file is an image. All such links are loaded and counted.
        /// </summary>
        public bool HasImagemPadrao(IEntityManager em, OperacaoVO operacao)
        {
            var imagemPadrao = new ArquivoOperacaoVO();
            return em.GetAll(imagemPadrao, ExpressionList.New(() => imagemPadrao.IsPadrao),
            DetachedCriteria.New(
                                () => imagemPadrao.Operacao.Id == operacao.Id,
                                () => imagemPadrao.Operacao.Empresa.Id == operacao.Empresa.Id,
                                () => imagemPadrao.IsPadrao,
                                () => imagemPadrao.Arquivo.IsImage)).Count > 0;
        }
        #endregion

        /// <summary>
        /// Hides the base Master with a typed view. The cast throws InvalidCastException if the
        /// page runs under a master of another type.
        /// </summary>
        public new WMGenericBase Master => (WMGenericBase)base.Master;

    }
}
