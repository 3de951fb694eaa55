/*
 * Holds the mobile login style sheet and the theme colors that all CssUtils style sheets draw on.
 * Each derived color keeps the hue of PrimaryColor and sets its own fixed saturation and
 * brightness through HSBColor, then becomes an HTML color string through ColorUtils.ToHtml. The
 * color strings are computed once, when the class is first used. The style sheet properties
 * rebuild their text from those strings on every read.
 */
using Veltatec.Common.Utils;
using System;
using System.Drawing;

namespace PelnoDex.Web.Util.Css
{
    public partial class CssUtils
    {
        /// <summary>
        /// Mobile login CSS, rebuilt on each read. The body background uses MenuHoverActiveColor
        /// and the Enter button background uses HeaderColor.
        /// </summary>
        public static string LoginMobile
        {
            get
            {
                // In .input-background-usuario and .input-background-senha, the first border
                // carries !important, so it beats the later border: none and the inputs keep a
                // one-pixel border. .veltatec-logo is centered by negative margins of half its
                // size: 168 wide and 50 high give -84 and -25. The logo, icon, copy text and .fx
                // start hidden with display:none, so they appear only if something overrides that.
                return @"
                    body {
                        background: " + MenuHoverActiveColor + @" !important;
                        font-family: Segoe UI; 
                    }
                    #corpo{
                        position:absolute;
                        bottom:20px;
                        top:20px;
                        left:20px;
                        right:20px;
                        min-height:510px;
                        min-width: 200px;
                        padding-bottom:150px;
                    }
                    
                    .veltatec-logo {
                        position:absolute;
                        margin-top:-25px;
                        top:50%;
                        left:50%;
                        margin-left:-84px;
                        width:168px;
                        height:50px;
                        display:none;
                    }
                    .icon-logo {
                        position:absolute;
                        top:60%;
                        left:50%;
                        margin-top:20px;
                        margin-left:-50px;
                        width:100px;
                        height:100px;
                        display:none;
                    }
      
                    #centroConteudo{
                        position:absolute;
                        top:35%;
                        width:100%;   
                    }
                    
                    .fx {
                        display:none;    
                    }

                    .inputLogin
                    {   
                        background:#fff;
                        color:#ccc;
                        border:none;
                        margin-left:30px;
                        padding-top:16px;
                        width:80%;
                        height:50px;
                        font-size:20px;
                    }

                    .input-background-usuario {
                        border: 1px solid " + MenuHoverActiveColor + @" !important;
                        border: none;
                        width:100%;
                        color: #999;  
                        height:50px;
                        background: url(../Imagens/Login/bgUsuario.jpg) no-repeat 10px #fff;
                    }

                    .input-background-senha {
                        border: 1px solid " + MenuHoverActiveColor + @" !important;
                        border: none;
                        width:100%;
                        color: #333;  
                        padding-top:20px;
                        height:50px;
                        background: url(../Imagens/Login/bgSenha.jpg) no-repeat 10px #fff;
                    }

                    .btnEntrar
                    {
                        border: 1px solid " + MenuHoverActiveColor + @" !important;
                        background: " + HeaderColor + @" !important;;
                        width: 100%;
                        color: #fff;
                        margin-top:20px;
                        font-size:15px;
                        padding: 18px 0;
   
                    }
                    
                    .btnEntrar:hover, .btnEntrar:active{
                         border: 1px solid " + MenuHoverActiveColor + @" !important;
                        -moz-box-shadow: 0 0 5px 0 #fff !important;
                        -webkit-box-shadow: 0 0 5px 0 #fff !important;
                    }

                    .copy {
                        text-shadow: 0 1px 0 " + MenuHoverActiveColor + @" !important;
                        color: #fff;
                        position: absolute;
                        margin-top: 200px;
                        right: 0;
                        display:none;    
                        font-family: Segoe UI;     
                    }

                    .css-class-inputFocus
                    {
                        border: 1px solid " + MenuHoverActiveColor + @" !important;
                        -moz-box-shadow: 0 0 5px 0 #fff !important;
                        -webkit-box-shadow: 0 0 5px 0 #fff !important;
                        color:#000; 
                    }



                    .list-item {
                        font:normal 11px tahoma, arial, helvetica, sans-serif;
                        padding:3px 10px 3px 10px;
                        border:1px solid #fff;
                        border-bottom:1px solid #eeeeee;
                        white-space:normal;
                        color:#555;
                    }
        
                    .list-item h3 {
                        display:block;
                        font:inherit;
                        font-weight:bold;
                        color:#222;
                    }

                ";
            }
        }

        ///Change Theme
        public static Color PrimaryColor = ColorTranslator.FromHtml("#262B40"); //cor primaria (LOGO)
        public static Color SecondaryColor = ColorTranslator.FromHtml("#478BC7"); //cor secundária
        public static Color AccentColor = ColorTranslator.FromHtml("#09D3D3"); //cor de destaque

        # region Colors

        /// <summary>
        /// Static fields in one file are set in text order, so PrimaryColor is ready before these
        /// lines read it. Moving PrimaryColor below them, or into another part of the partial
        /// class, would leave the order undefined.
        /// </summary>
        public static String HeaderColor = ColorUtils.ToHtml(PrimaryColor);

        /// <summary>
        /// These strings keep the values computed at class initialization. Assigning a new
        /// PrimaryColor later does not update them.
        /// </summary>
        public static String MenuHoverActiveColor = ColorUtils.ToHtml(new HSBColor( PrimaryColor.GetHue(), 40, 25).Color); //COR PRIMARIA LIGHT
        public static String TabColor = ColorUtils.ToHtml(new HSBColor(PrimaryColor.GetHue(), 42, 40).Color);
        /// <summary>
        /// Uses the same hue, saturation and brightness as TabColor, so both give the same color
        /// until one of them is changed.
        /// </summary>
        public static String TabInternalColor = ColorUtils.ToHtml(new HSBColor(PrimaryColor.GetHue(), 42, 40).Color);
        /// <summary>
        /// High brightness and low saturation give a very pale tint of the primary hue for selected
        /// grid rows.
        /// </summary>
        public static String GridRowSelectedColor = ColorUtils.ToHtml(new HSBColor(PrimaryColor.GetHue(), 30, 98).Color); //COR PRIMARIA ULTRA LIGHT
        public static String GridRowHoverColor = ColorUtils.ToHtml(new HSBColor(PrimaryColor.GetHue(), 41, 81).Color); //COR PRIMARIA MT LIGHT
        /// <summary>
        /// Saturation 0 removes the hue, so this is a near-white gray whatever PrimaryColor is.
        /// </summary>
        public static String WriteColor = ColorUtils.ToHtml(new HSBColor(PrimaryColor.GetHue(), 0, 99).Color);

        #endregion

        /// <summary>
        /// Holds a bare declaration with no selector, so it only works where declarations are taken
        /// directly, such as an inline style attribute.
        /// </summary>
        public static string STYLE_IMAGE_CAPTCH = @"
            margin-top: -3px !important;
        ";
    }
}
