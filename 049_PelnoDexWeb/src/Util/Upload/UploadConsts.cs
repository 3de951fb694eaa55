/*
 * Supports the upload page with constants, client scripts and helpers. The constants are control
 * ids and labels for each upload row. The scripts add a mouse-wheel zoom for an image, a
 * multi-file upload with a progress bar per row, and webcam or clipboard capture that yields PNG
 * data URLs. The helpers build the JavaScript FileReference table, pick an icon or MIME type from
 * a file name, stream a download and read an image's width. FileReferenceJs and then
 * AddFileReferences must run before UPLOAD_JS reads the table they build.
 */
namespace PelnoDex.Web.Util.Upload
{
    public class UploadConsts
    {
        public const string STR_VAZIA = "";
        /// <summary>
        /// These are upper-case, so a name must be upper-cased before it is compared with them.
        /// </summary>
        public const string STR_JPEG = ".JPEG";
        public const string STR_JPG = ".JPG";
        public const string STR_GIF = ".GIF";
        public const string STR_PNG = ".PNG";
        public const string STR_BMP = ".BMP";

        public const string STR_UPLOAD_FIELD_EMPTYTEXT = "Selecione um arquivo...";
        public const string STR_UPLOAD_FIELD_FIELDLABEL = "Arquivo";

        /// <summary>
        /// AddFileReferences appends the row index to these id prefixes (fileUpload0,
        /// progressbarUpload0 and so on), so each row's controls must be created with the same
        /// prefix plus index.
        /// </summary>
        public const string STR_FILEUPLOADFIELD_ID = "fileUpload";
        public const string STR_FILEUPLOADFIELD_ICONCLS = "css-class-icon-file";

        public const string STR_PROGRESSBAR_ID = "progressbarUpload";
        public const string STR_PROGRESSBAR_CLS = "css-class-upload-progressbarUpload";

        public const string STR_CHECKBOX_ID = "checkboxUpload";
        public const string STR_CHECKBOX_CLS = "css-class-upload-checkbox-ocr";
        public const string STR_CHECKBOX_FIELDLABEL = "Digitalizar";

        public const string STR_TEXTAREA_ID = "textAreaUpload";
        public const string STR_TEXTAREA_FIELDLABEL = "Comentário";
        public const string STR_TEXTAREA_CLS = "css-class-upload-textAreaUpload";

        /// <summary>
        /// Equals the prefix that toDataURL('image/png') puts in front of the base64 data returned
        /// by WEBCAM_JS and CLIPBOARD_JS.
        /// </summary>
        public const string STR_CABECALHO_BASE64 = "data:image/png;base64,";

        /// <summary>
        /// The arguments are: {0} the element that listens for the wheel, {1} the image that is
        /// resized, and {2} the element that shows the percentage. Each notch up adds 0.1 while the
        /// factor is below 4, and each notch down subtracts 0.1 while it is above 0.2. The width is
        /// read once, at the first zoom, and every size after that is original width times factor,
        /// so a 300 px image at 1.5 becomes 450 px and the label reads "150.0%". Factor and width
        /// live on window and are shared by every copy of this script on a page.
        /// </summary>
        public const string ZOOM_IMAGE_JS = @"

window.widthOriginal = 0;
window.fator = 1.0;

$('#{0}').bind('mousewheel', function (e) {{
    if (e.originalEvent.wheelDelta / 120 > 0) {{
        if (window.fator < 4){{
            setTamanhoImagem(window.fator + 0.1);
        }}
    }}
    else {{
        if (window.fator > 0.2){{
            setTamanhoImagem(window.fator - 0.1);
        }}
    }}
}});

function setTamanhoImagem(fat) {{
    if(window.widthOriginal == 0){{
       window.widthOriginal = $('#{1}').width(); 
    }}
    
    window.fator = fat;
	var novoTam = window.widthOriginal * window.fator;
    $('#{1}').width(novoTam);

    $('#{2}').text(String((window.fator * 100).toFixed(1)) + '%');
}};
";

        /// <summary>
        /// {0} is both the send button's id and a JavaScript global whose FileReference array lists
        /// the rows; {1} and {2} fill the cOperacao and cArquivo query values. Each chosen file
        /// goes into one FormData under a counter-prefixed name such as 0_a.png or 1_a.png, plus
        /// name_obs for the comment and name_ocr when the checkbox is ticked. dividendo holds the
        /// bytes counted for earlier files, so loaded minus dividendo is the current file's share;
        /// a 2 MiB file at 1 MiB sent shows 0.5 and "1.00Mb / 2.00Mb". Past that file's size,
        /// control moves to the next row, and when loaded equals total every row with a file shows
        /// Enviado.
        /// </summary>
        public const string UPLOAD_JS = @"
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
";

        /// <summary>
        /// {0} and {1} are the ids of the take and use buttons, and the page must also have
        /// elements with the ids video and canvas. The first available of webkitGetUserMedia,
        /// mozGetUserMedia and getUserMedia requests video only. On success the stream feeds the
        /// video, and both the video and the canvas are set to 500 by 400. Clicking the video draws
        /// the current frame onto the canvas and keeps it as a PNG data URL, which getImageBase64
        /// returns; it is undefined until the first click.
        /// </summary>
        public const string WEBCAM_JS = @"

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
";

        /// <summary>
        /// Needs a canvas with id cc. Each image item in a paste event is loaded from an object
        /// URL, then the canvas is resized to that image, drawn on, and its PNG data URL is kept
        /// for getRetornoPasteBase64. If several images are pasted at once, the last one to load
        /// wins. clearCanvas empties the stored value and shrinks the canvas back to 100 by 100.
        /// </summary>
        public const string CLIPBOARD_JS = @"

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

";

        /// <summary>
        /// Builds one row entry from the fixed id prefixes plus the index. For example, clientID
        /// "btn" and index 2 give btn.FileReference[2] = { fileUpload : fileUpload2, progressbar :
        /// progressbarUpload2, checkbox : checkboxUpload2, textarea: textAreaUpload2 }. The names
        /// on the right must exist as JavaScript variables on the page.
        /// </summary>
        public static string AddFileReferences(string clientID, int index)
        {
            return string.Format("{0}.FileReference[{1}] = {{ fileUpload : {2}{1}, progressbar : {3}{1}, checkbox : {4}{1}, textarea: {5}{1} }};",
                    clientID, index, STR_FILEUPLOADFIELD_ID, STR_PROGRESSBAR_ID, STR_CHECKBOX_ID, STR_TEXTAREA_ID);
        }

        /// <summary>
        /// Creates the empty array, so its script must run before the AddFileReferences lines that
        /// fill it.
        /// </summary>
        public static string FileReferenceJs(string clientID)
        {
            return string.Format("{0}.FileReference = [];", clientID);
        }

        /// <summary>
        /// Compares the end of the upper-cased name, so a.pdf and A.PDF match alike. It returns the
        /// address of an icon image for PDF, DOC, TXT or ZIP, and a blank-file icon otherwise;
        /// a.docx ends in "X" and gets the blank icon. A null name throws at ToUpper.
        /// </summary>
        public static string FileTypeImg(string nome)
        {
            nome = nome.ToUpper();

            if (nome.EndsWith(".PDF"))
            {
                return "https://cdn3.iconfinder.com/data/icons/lexter-flat-colorfull-file-formats/56/pdf-128.png";
            }
            else if (nome.EndsWith(".DOC"))
            {
                return "https://cdn3.iconfinder.com/data/icons/lexter-flat-colorfull-file-formats/56/doc-128.png";
            }
            else if (nome.EndsWith(".TXT"))
            {
                return "https://cdn3.iconfinder.com/data/icons/lexter-flat-colorfull-file-formats/56/txt-128.png";
            }
            else if (nome.EndsWith(".ZIP"))
            {
                return "https://cdn3.iconfinder.com/data/icons/lexter-flat-colorfull-file-formats/56/zip-128.png";
            }
            else
                return "https://cdn3.iconfinder.com/data/icons/lexter-flat-colorfull-file-formats/56/blank-128.png";
        }

        /// <summary>
        /// Needs a current request, because outside one HttpContext.Current is null. Anything
        /// already buffered is cleared, and the attachment disposition makes the browser download
        /// the file instead of showing it.
        /// </summary>
        public static void StreamFileToBrowser(string sFileName, byte[] fileBytes)
        {
            System.Web.HttpContext context = System.Web.HttpContext.Current;

            context.Response.Clear();
            context.Response.ClearHeaders();
            context.Response.ClearContent();

            //  Adiciona cabeçalhos extra, tais como tamanho do ficheiro 
            context.Response.AppendHeader("content-length", fileBytes.Length.ToString());

            context.Response.ContentType = GetMimeTypeByFileName(sFileName);

            context.Response.AppendHeader("content-disposition", "attachment; filename=" + sFileName);

            context.Response.BinaryWrite(fileBytes);
            // Skips the remaining pipeline events, so no page output is appended, without the
            // thread abort that Response.End raises.
            context.ApplicationInstance.CompleteRequest();
        }

        // Verifica qual é o Tipo do Conteúdo com base nas extensões do ficheiro
        public static string GetMimeTypeByFileName(string sFileName)
        {
            /*
             Para que o Browser abra um documento Word e não faça uma cópia não adianta só dizer que o conteúdo é "application/ms-word". 
             O IIS trata os tipos de ficheiros de forma diferente e tem que ser configurado. Existem duas maneiras de o fazer:

             Alterando o Web.Config da aplicação, mas esta alteração só tem efeito na aplicação de origem. Caso se queira que apenas um 
             página .aspx abra um documento temos que adicionar os seguintes tipos no web.config da aplicação:
                <mimeMap fileExtension=".doc" mimeType="application/msword" />
                <mimeMap fileExtension=".dot" mimeType="application/msword" />
             Caso se queira alterar ao nível do IIS deve aceder-se às suas propriedades e na opção de tipos de mime podem adicionar estes mesmos tipos de forma a que toda a applicação que esteja dentro desse IIS seja afectada.
             */

            string mimeType = "application/octet-stream";
            // GetExtension keeps the dot and looks only after the last one. "Relatorio.XLSX" gives
            // ".XLSX", which becomes "xlsx" below, and "a.tar.gz" gives ".gz". A name with no
            // extension, or with an unlisted one such as pdf, keeps application/octet-stream.
            string sExtension = System.IO.Path.GetExtension(sFileName);

            if (!string.IsNullOrEmpty(sExtension))
            {
                sExtension = sExtension.Replace(".", "");

                sExtension = sExtension.ToLower();
                if (sExtension == "xls" || sExtension == "xlsx")
                {
                    mimeType = "application/ms-excel";
                }
                else if (sExtension == "doc" || sExtension == "docx")
                {
                    mimeType = "application/msword";
                }
                else if (sExtension == "ppt" || sExtension == "pptx")
                {
                    mimeType = "application/ms-powerpoint";
                }
                else if (sExtension == "rtf")
                {
                    mimeType = "application/rtf";
                }
                else if (sExtension == "zip")
                {
                    mimeType = "application/zip";
                }
                else if (sExtension == "mp3")
                {
                    mimeType = "audio/mpeg";
                }
                else if (sExtension == "bmp")
                {
                    mimeType = "image/bmp";
                }
                else if (sExtension == "gif")
                {
                    mimeType = "image/gif";
                }
                else if (sExtension == "jpg" || sExtension == "jpeg")
                {
                    mimeType = "image/jpg";
                }
                else if (sExtension == "png")
                {
                    mimeType = "image/png";
                }
                else if (sExtension == "tiff" || sExtension == "tif")
                {
                    mimeType = "image/tiff";
                }
                else if (sExtension == "txt")
                {
                    mimeType = "text/plain";
                }
            }
            return mimeType;
        }

        /// <summary>
        /// Takes raw image bytes rather than base64 text, so a data URL must have
        /// STR_CABECALHO_BASE64 removed and be decoded first. FromStream validates the data and
        /// throws ArgumentException for bytes that are not an image. The width is read while the
        /// stream is still open.
        /// </summary>
        public static int Base64Width(byte[] imageBytes)
        {
            using (var ms = new System.IO.MemoryStream(imageBytes, 0, imageBytes.Length))
            {
                System.Drawing.Image image = System.Drawing.Image.FromStream(ms, true);
                return image.Width;
            }
        }
    }
}
