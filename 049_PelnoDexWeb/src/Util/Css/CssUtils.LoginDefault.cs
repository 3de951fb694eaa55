/*
 * Produces theme style sheets as strings and links a mobile style sheet into a page. Login and
 * Default build their CSS on each read by splicing the color strings HeaderColor and
 * MenuHoverActiveColor into fixed literals, so they follow whatever those fields hold at that
 * moment. AddChildPagesCssMobile works on a page instead of returning text: it writes the title
 * from the assembly version and adds a link element for a fixed style sheet file to the page head.
 * Nothing is cached.
 */
using PelnoDex.Common.Sistema;
using System.Web.UI;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System.Web.UI.HtmlControls;
using System;
using System.Reflection;
using Ext.Net;

namespace PelnoDex.Web.Util.Css
{
    public partial class CssUtils
    {
        public static string Login
        {
            // In the slide area, #css-class-next and #css-class-prev sit 5% from the sides with
            // z-index 110000, above the controller strip at 100000, so the arrows stay clickable
            // over it. The controller links use text-indent -5000px to move their text out of
            // sight, so only the background image shows. The active dot class uses
            // controllerHover.png with !important, so it outranks the plain link rule's
            // background.
            get
            {
                var result = @"
            body
        {
            font-family: Segoe UI, Trebuchet MS, Arial, sans-serif;
            font-size: 12px;
            margin: 0;
            padding: 0;
            overflow-y: hidden;
            overflow-x: hidden;
        }

        /* ============================================================
         *
         * SLIDE
         *
         * ============================================================*/

        .col1 li a {
	        background: #fff;
	        width: 32px;
	        height: 23px;
	        float: left;
	        border-radius: 50%;
	        text-align: center;
	        margin:0 15px 0 0;
	        padding-top:6px;
        }
        .col1 li a:hover {
	        background: #f4f4f4;
        }

        .col1 li img {
	        width: 18px;	
        }

        .css-class-slideContent
        {
            width: 100% !important;
            background: url(../Imagens/Login/baseSlide.png) no-repeat center 630px  #fff;
            height: 700px !important;
            border-top: 2px solid " + MenuHoverActiveColor + @";
            padding-bottom:125px;
        }

        .css-class-slideContent div
        {
            width: 1020px;
            position: absolute;
            left: 50% !important;
            margin-left: -510px;
            margin-top:100px;
        }

        #css-class-bgSlide
        {
            width: 100%;
        }

        .css-class-controleSlide
        {
            position: absolute;
            left: 50%;
            z-index: 100000;
            margin-left: -450px;
            padding-top: 10px;
            height: 100px;
            margin-top: -180px;
        }
        .css-class-controleSlide a
        {
            background: url(../Imagens/Login/controller.png) no-repeat;
            width: 40px;
            height: 50px;
            float: left;
            padding: 10px 10px\9;
            text-indent: -5000px;
            margin-left: 20px;
        }

        .css-class-controleSlide a:hover
        {
            background: url(../Imagens/Login/controllerHover.png) no-repeat;
            margin-top: -5px;
        }

        .css-class-controleSlideActive
        {
            background: url(../Imagens/Login/controllerHover.png) no-repeat !important;
            margin-top: -5px;
        }

        #css-class-next
        {
            background: url(../Imagens/Login/next.png) no-repeat;
            width: 100px;
            height: 187px;
            position: absolute;
            right: 5%;
            top: 50%;
            z-index: 110000;
            margin-top: -50px;
        }

        #css-class-prev
        {
            background: url(../Imagens/Login/prev.png) no-repeat;
            width: 100px;
            height: 187px;
            position: absolute;
            left: 5%;
            top: 50%;
            z-index: 110000;
            margin-top: -50px;
        }

        #css-class-next:hover
        {
            background: url(../Imagens/Login/nextHover.png) no-repeat;
            cursor: pointer;
        }

        #css-class-prev:hover
        {
            background: url(../Imagens/Login/prevHover.png) no-repeat;
            cursor: pointer;
        }

        /* ============================================================
         *
         * CABEÇALHO
         *
         * ============================================================*/

        #css-class-header
        {
            width: 1000px !important;
            height: 70px;
            background: " + HeaderColor + @";
            margin: 0 auto;

    
        }


        #css-class-headerContent
        {
            width: 1000px;
            position: relative;
            padding-top: 1}

        #css-class-logo
        {
            position: absolute;
            width: 270px;
            height: 50px;
            background: url(../Imagens/Login/veltatec-top.png) no-repeat;
            margin-top: 10px;
            z-index: 1000;
            margin-left: -10px;
        }

        /* ============================================================
         *
         * RODAPE
         *
         * ============================================================*/

        #css-class-footer
        {
            width: 100%;
            background:" + HeaderColor + @";
            margin: 0 auto;
        }

        #css-class-footerContent
        {
            width: 1000px;
            padding: 5px;
            left: 50%;
            margin: 0 auto;
        }

        .css-class-coluna
        {
            width: 350px;
            float: left;
        }
        .css-class-colunaDireita
        {
            float: right;
            width:200px;
        }
        .css-class-coluna
        {
            color: #fff;
            text-shadow: 1px 1px 1px #000;
        }
        .css-class-coluna span
        {
            color: #fff;
            text-shadow: 1px 1px 1px #000;
            font-size: 25px;
            font-weight: bold;
        }

        .css-class-colunaMargin
        {
            margin-left: 50px;
        }
        #css-class-formPai
        {
            float: right;
            width: 600px;
            padding-top:17px;
        }
        .css-class-linkCinza
        {
            color: #d9c8ae;
            font-size: 11px;
        }
     
        a.css-class-linkCinza:hover, a.css-class-linkCinza:visited
        {
        }

        a.css-class-linkBranco, a.css-class-linkBranco:active
        {
            color: #fff;
            font-size: 11px;
        }
        a.css-class-linkBranco:hover, a.css-class-linkBranco:visited
        {
            text-decoration: underline;
        }
        .css-class-copy
        {
            padding-top: 5px;
            text-shadow: 0 1px 0 " + HeaderColor + @";
            color: #000;
            font-size: 12px;
            font-weight: bold;
            bottom: -60%;
            right: 0;
            clear: both;
        }
        .css-class-bordaRodape
        {
            width: 100%;
            height: 20px;
        }

        /* ============================================================
         *
         * FORM
         *
         * ============================================================*/

        .css-class-lblTitulo
        {
            font-size: 40px;
            color: #fff;
            text-shadow: 1px 1px 1px #000;
            font-weight: bold;
            margin-top: -5px;
            position: absolute;
            margin-left: 200px;
        }

        .css-class-inputSenha
        {
            border: 1px solid " + MenuHoverActiveColor + @" !important;
            width: 150px !important;
            height: 34px !important;
            color: #ccc !important;
            margin-left: 10px !important;
            padding: 0 10px 0 35px !important;
            padding-top: /*\**/ 4px\9 !important;
            padding-bottom: /*\**/ 3px\9 !important;
            height: /*\**/ 24px\9 !important;
            float: right !important;
            font-style: italic !important;
            background: url(../Imagens/Login/bgSenha.jpg) no-repeat 10px #ffffff !important;
        }

        .css-class-inputUsuario
        {
             border: 1px solid " + MenuHoverActiveColor + @" !important;
            width: 150px !important;
            height: 34px !important;
            color: #ccc !important;
            margin-left: 10px !important;
            padding: 0 10px 0 35px !important;
            padding-top: /*\**/ 4px\9 !important;
            padding-bottom: /*\**/ 3px\9 !important;
            height: /*\**/ 24px\9 !important;
            float: right !important;
            font-style: italic !important;
            background: url(../Imagens/Login/bgUsuario.jpg) no-repeat 10px #ffffff !important;
        }

        .css-class-btnEntrar
        {
            border: none !important;
            background: " + MenuHoverActiveColor + @" !important;
            width: 60px !important;
            height: 36px !important;
            float: right !important;
            margin-left: 10px !important;
            color: #fff !important;
        }
        .css-class-btnEntrar:hover
        {
            cursor: pointer;
            -moz-box-shadow: 0 0 5px 0 #fff !important;
            -webkit-box-shadow: 0 0 5px 0 #fff !important;
        }

        .css-class-inputFocus
        {
            border: 1px solid " + MenuHoverActiveColor + @" !important;
            -moz-box-shadow: 0 0 5px 0 #fff !important;
            -webkit-box-shadow: 0 0 5px 0 #fff !important;
        }";

                // Returned as built. Nothing is stored, so two reads with the same colors give
                // equal but separate strings.
                return result;
            }
        }

        /// <summary>
        /// Base style sheet for the main pages, built fresh on each read. The body background uses
        /// HeaderColor with !important, so it overrides other body backgrounds. The minimum html
        /// size of 1230x638 forces scroll bars on smaller windows instead of squeezing the layout.
        /// The fonts load from relative URLs, so the .ttf files must sit beside wherever this CSS
        /// is resolved.
        /// </summary>
        public static string Default
        {
            // Only HeaderColor is spliced in, for the body background, so changing
            // MenuHoverActiveColor has no effect on this sheet. In .gradient the plain rgb
            // background comes first and each prefixed gradient follows, so a browser keeps the
            // last declaration it understands. The button classes take their icons from
            // ../Imagens/Cadastros.
            get
            {
                // The x- prefixed rules override Ext.NET's own panel, tab strip and drag-drop
                // classes. Left and right tab strips are stacked vertically by removing the float
                // and hiding the edge item. If Ext.NET renames these classes, the overrides stop
                // matching without any error.
                string result = @"
        @font-face {  
          font-family: Titillium ;  
          src: url('TitilliumText25L004-webfont.ttf');  
        } 

        @font-face {  
          font-family: Droid ;  
          src: url('DroidSans.ttf');  
        } 

        html 
        {
            /*padding-bottom: 1px; /* força barra de rolagem */
            min-height: 638px !important;
            min-width: 1230px !important;
            overflow: auto !important;
        }

        body 
        {
            margin: 0px;
            font-family: Segoe UI, Trebuchet MS, Arial, sans-serif !important;
            font-size: 12px;
            background: " + HeaderColor + @" !important;
        }

        input:focus,
        select:focus,
        textarea:focus,
        button:focus {
            outline: none;
        }

        table.borderSimple {
            width: 100%;
            border: 1px solid #B0C4DE;
        }

        table.borderSimple td {
            width: 100%;
        }

        table.borderBottomSimple {
            width: 100%;
            /*border-bottom-style: solid; 
            border-bottom-width: 1px; 
            border-color: #B0C4DE;*/
        }

        table.borderBottomSimple td {
            width: 100%;
        }

        .paddingSimples {
            padding: 5px;
        }

        .paddingDuplo {
            padding: 10px;
        }

        .paddingTriplo {
            padding: 15px;
        }

        .btnIncluir {
            background-image: url(../Imagens/Cadastros/Incluir.png);
        }

        .btnEditar {
            background-image: url(../Imagens/Cadastros/Editar.png);
        }

        .btnDetalhar {
            background-image: url(../Imagens/Cadastros/Detalhar.png);
        }

        .btnExcluir {
            background-image: url(../Imagens/Cadastros/Excluir.png);
        }

        /*.btnPesquisar {
            background-image: url(../Imagens/Cadastros/Pesquisar.png);
        }*/

        .btnConfirmar {
            background-image: url(../Imagens/Cadastros/Confirmar.png);
        }

        .btnCancelar {
            background-image: url(../Imagens/Cadastros/Cancelar.png);
        }

        .btnSair {
            background-image: url(../Imagens/Cadastros/Sair.png);
        }

        .gradient {
            background: rgb(254,255,255); /* Old browsers */
            background: -moz-linear-gradient(top,  rgba(254,255,255,1) 0%, rgba(210,235,249,1) 100%); /* FF3.6+ */
            background: -webkit-gradient(linear, left top, left bottom, color-stop(0%,rgba(254,255,255,1)), color-stop(100%,rgba(210,235,249,1))); /* Chrome,Safari4+ */
            background: -webkit-linear-gradient(top,  rgba(254,255,255,1) 0%,rgba(210,235,249,1) 100%); /* Chrome10+,Safari5.1+ */
            background: -o-linear-gradient(top,  rgba(254,255,255,1) 0%,rgba(210,235,249,1) 100%); /* Opera 11.10+ */
            background: -ms-linear-gradient(top,  rgba(254,255,255,1) 0%,rgba(210,235,249,1) 100%); /* IE10+ */
            background: linear-gradient(top,  rgba(254,255,255,1) 0%,rgba(210,235,249,1) 100%); /* W3C */
            filter: progid:DXImageTransform.Microsoft.gradient( startColorstr='#feffff', endColorstr='#d2ebf9',GradientType=0 ); /* IE6-9 */
        }

        .mainMenuText {
            color: White;
        }

        .x-dd-drop-nodrop .x-dd-drop-icon {
            background: url(../Imagens/Cadastros/Cancelar.png) no-repeat !important; 
        }

        .x-dd-drop-ok .x-dd-drop-icon {
            background: url(../Imagens/Icons/GreenCheck.png) no-repeat !important;
        }

        ul.x-tab-strip.x-tab-strip-left li {float: none;}
        ul.x-tab-strip.x-tab-strip-left li.x-tab-edge{display: none}
        .x-tab-panel-header.x-tab-panel-header-left,
        .x-tab-panel-header.x-tab-panel-header-right {border-right: none; position: absolute; }
        .x-tab-panel-bwrap.x-tab-panel-bwrap-notop .x-tab-panel-tbar .x-toolbar {border-style:solid solid solid;border-width:1px 1px 1px;}
        .x-tab-panel-bwrap.x-tab-panel-bwrap-notop {background-color: white}
        .x-tab-panel-bwrap.x-tab-panel-bwrap-left {border-left: #99BBE8 1px solid;}
        .x-tab-panel-bwrap.x-tab-panel-bwrap-right {border-right: #99BBE8 1px solid;}
        .x-tab-panel-body.x-tab-panel-body-top .x-tab-panel-noborder {background-color: white;}";

                // The literal starts with a line break and keeps its indentation and the
                // commented-out rules; none of that changes how the CSS applies.
                return result;
            }
        }

        #region AddChildPagesCssMobile
        /// <summary>
        /// Sets the mobile sub-page title to the application name and version, then appends a link
        /// to the version-stamped ChildPages style sheet to the page head.
        /// </summary>
        public static void AddChildPagesCssMobile(Page page)
        {
            // Reads the version of the assembly that contains this code, whichever page calls it.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            page.Title = string.Format(string.Format("{0} - {1}.{2:00}.{3:00}",
                GlobalObjetos.Sistema.ApplicationName,
                version.Minor,
                version.Build,
                version.Revision));

            // The style sheet file name carries a fixed stamp, so browsers fetch a new file only
            // when this literal changes. The file ~/Mobile/Styles/ChildPages.<stamp>.css must
            // exist with exactly this name, or the link points to nothing. The stamp does not
            // follow the assembly version used in the title.
            string cssFileName = String.Format("ChildPages.{0}.css", "1.2025.11.1");
            // The ~/ prefix makes the path relative to the application root rather than to the
            // page, so the same path serves pages in any folder once it is resolved.
            string path = String.Format("~/Mobile/Styles/{0}", cssFileName);

            // A server-side link element; its attributes are written out as they are set below.
            HtmlLink htmlLinkCss = new HtmlLink();

            // The app-relative "~/" path must be turned into a URL the browser can reach before it
            // goes into href, because the raw attribute is written out as given. The third
            // argument is passed empty.
            string urlCss = ControlUtils.ResolveUrl(page, path, string.Empty);
            htmlLinkCss.Attributes["href"] = urlCss;
            // rel="stylesheet" is what makes the browser apply the file; type states that it is
            // CSS.
            htmlLinkCss.Attributes["type"] = "text/css";
            htmlLinkCss.Attributes["rel"] = "stylesheet";
            // page.Header is the server-side head element, so the page needs <head
            // runat="server">; otherwise Header is null and this line throws. Call this before the
            // head is rendered, or the link is not emitted. Each call adds another link, so
            // calling it twice on one page gives a duplicate.
            page.Header.Controls.Add(htmlLinkCss);
        }
        #endregion
    }
}
