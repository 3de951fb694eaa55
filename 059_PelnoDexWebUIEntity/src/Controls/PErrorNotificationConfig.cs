/*
 * Builds an Ext.Net notification configuration preset for error messages. The constructor sets
 * width, title, icon, a close button and a 3000 ms hide delay. The Html setter wraps the given
 * content in a container div and an icon div. The alignment and hide helpers change the
 * configuration before Init passes it to Notification.Show, so every setting must be made before
 * Init.
 */
using Ext.Net;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PErrorNotificationConfig runat=\"server\" />"), Meta]
    public class PErrorNotificationConfig : NotificationConfig
    {
        /// <summary>
        /// CSS class names read only when Html is set, so changing them afterwards does not rewrite
        /// HTML already stored.
        /// </summary>
        private string innerClass = "css-class-notification";
        private string innerIconClass = "css-class-iconErrorUc";

        public override string Html {
            set {
                // For example, setting Html to "Erro" with the default classes stores <div
                // class=css-class-notification><div class=css-class-iconErrorUc></div>Erro</div>.
                base.Html = "<div class=" + innerClass + "><div class=" + innerIconClass + "></div>" + value + "</div>";
            }
            get {
                return base.Html;
            }
        }

        public string InnerClass {
            set {
                innerClass = value;
            }
            get {
                return innerClass;
            }
        }

        public string InnerIconClass {
            set {
                innerIconClass = value;
            }
            get {
                return innerIconClass;
            }
        }

        public PErrorNotificationConfig()
            : base()
        {
            BringToFront = true;
            Closable = true;
            BringToFront = true;
            Closable = true;
            this.Width = 300;
            this.IconCls = "css-class-icon-atention";
            this.Title = "Atenção";
            this.CloseVisible = true;
            this.HideDelay = 3000;
        }

        public void AutoHideWithClose(int timeOut){
            this.AutoHide = false;
            // Turns off the built-in auto hide and hides the item timeOut milliseconds after
            // activation instead; the doubled braces keep the script braces literal in
            // String.Format.
            this.Listeners.Activate.Handler = String.Format("setTimeout(function(){{ item.hide();}},{0});", timeOut);
        }

        public void Hide()
        {
            // Overwrites the same activate handler as AutoHideWithClose, so whichever is called
            // last wins.
            this.Listeners.Activate.Handler = "item.hide();"; 
        }

        /// <summary>
        /// Cria o alinhamento em relação a um controle
        /// 
        /// @type Ext.Net.AnchorPoint
        /// </summary>
        /// <param name="elementAnchor">Ponto referente ao posicionamento no notificação</param>
        /// <param name="targertAnchor">Ponto referente ao posicionamento no elemento corrente</param>
        /// <param name="offsetX">Posicionamento na horizontal em px</param>
        /// <param name="offsetY">Posicionamento vertical em px</param>
        public void ControlAlign(AnchorPoint elementAnchor, AnchorPoint targertAnchor, int offsetX, int offsetY)
        {
            // Replaces any alignment set by an earlier call.
            this.AlignCfg = new NotificationAlignConfig()
            {
                ElementAnchor = elementAnchor,
                TargetAnchor = targertAnchor,
                OffsetX = offsetX,
                OffsetY = offsetY
            };
        }


        public void Init() {
            Notification.Show(this);
        }
    }
}
