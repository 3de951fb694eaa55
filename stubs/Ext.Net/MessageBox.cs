// Stand-in for Ext.NET 1.x message boxes and notifications: showing one queues an alert script
// (and records the message for the request).
using System.Collections.Generic;

namespace Ext.Net
{
    public class MessageBoxButtonConfig
    {
        public string Text { get; set; }
        public string Handler { get; set; }
    }

    public class MessageBoxButtonsConfig
    {
        public MessageBoxButtonConfig Ok { get; set; }
        public MessageBoxButtonConfig Yes { get; set; }
        public MessageBoxButtonConfig No { get; set; }
        public MessageBoxButtonConfig Cancel { get; set; }
    }

    public class MessageBoxConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public MessageBox.Button Buttons { get; set; }
        public MessageBox.Icon Icon { get; set; }
        public MessageBoxButtonsConfig MessageBoxButtonsConfig { get; set; }
        public bool Closable { get; set; } = true;
        public string Cls { get; set; }
        public int MaxWidth { get; set; }
        public string Fn { get; set; }
    }

    public class MessageBox
    {
        public enum Icon { NONE, ERROR, INFO, QUESTION, WARNING }

        public enum Button { OK, OKCANCEL, YESNO, YESNOCANCEL }

        private MessageBoxConfig config = new MessageBoxConfig();

        public MessageBox Configure(MessageBoxConfig config)
        {
            this.config = config;
            return this;
        }

        public MessageBox Alert(string title, string message)
        {
            config = new MessageBoxConfig { Title = title, Message = message, Buttons = Button.OK };
            return this;
        }

        public MessageBox Confirm(string title, string message)
        {
            config = new MessageBoxConfig { Title = title, Message = message, Buttons = Button.YESNO };
            return this;
        }

        /// <summary>
        /// Queues a plain browser alert of the title and message, where Ext.NET opens an Ext
        /// dialog. Buttons, Icon, button handlers and Fn are ignored here, so a Confirm cannot
        /// report the user's choice.
        /// </summary>
        public void Show()
        {
            X.AddScript(ToScript());
        }

        public string ToScript()
        {
            return "alert(" + JSON.Serialize((config.Title ?? "") + "\n" + (config.Message ?? "")) + ");";
        }
    }

    public class NotificationAlignConfig
    {
        public AnchorPoint ElementAnchor { get; set; }
        public AnchorPoint TargetAnchor { get; set; }
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
    }

    /// <summary>A client-side effect, kept as its name.</summary>
    public class Fx { }

    public class SlideIn : Fx
    {
        public AnchorPoint Anchor { get; set; }
    }

    public class SlideOut : Fx
    {
        public AnchorPoint Anchor { get; set; }
    }

    public class NotificationConfig : XControl
    {
        public string Title { get; set; }
        public virtual string Html { get; set; }
        public Icon Icon { get; set; }
        public string IconCls { get; set; }
        public bool AutoHide { get; set; } = true;
        public bool Closable { get; set; } = true;
        public bool CloseVisible { get; set; }
        public bool BringToFront { get; set; }
        public int HideDelay { get; set; }
        public NotificationAlignConfig AlignCfg { get; set; }
        public Fx ShowFx { get; set; }
        public Fx HideFx { get; set; }
    }

    public static class Notification
    {
        /// <summary>
        /// Also queues a browser alert, where Ext.NET shows a notification window. Icon, AutoHide,
        /// HideDelay, AlignCfg and the show and hide effects do nothing here.
        /// </summary>
        public static void Show(NotificationConfig config)
        {
            X.AddScript("alert(" + JSON.Serialize((config.Title ?? "") + "\n" + (config.Html ?? "")) + ");");
        }
    }
}
