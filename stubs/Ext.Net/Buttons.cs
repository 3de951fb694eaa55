// Stand-in for Ext.NET 1.x buttons: a plain button; with a server click handler it posts the page back with
// the event name as argument, and the post back raises that handler.
using System.Web.UI;

namespace Ext.Net
{
    public class ButtonBase : Component
    {
        public ButtonBase() : base(HtmlTextWriterTag.Button) { }

        public virtual string Text { get; set; }
        public Icon Icon { get; set; }
        public bool Flat { get; set; }
        public string CommandName { get; set; }

        /// <summary>The button's menus; Primary is the menu shown by it.</summary>
        public MenuCollection Menu => menu ?? (menu = new MenuCollection(this));
        private MenuCollection menu;

        public event ComponentDirectEvent.DirectEventHandler DirectClick
        {
            add => DirectEvents.Click.Event += value;
            remove => DirectEvents.Click.Event -= value;
        }

        public void FireClick()
        {
            AddScript("{0}.fireEvent('click');", ClientID);
        }

        public void SetEnable(bool enable)
        {
            if (enable) Enable(); else Disable();
        }

        /// <summary>
        /// Renders a plain button element whose onclick does a full page post back for a server
        /// click; Ext.NET builds the button in client script, and its direct event is an AJAX
        /// request that leaves the page loaded.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            // Only the Click listener's Handler is written; its Fn and Delay, the other listeners,
            // Icon and Flat have no effect here, whereas Ext.NET renders them all.
            string script = Listeners.Click.Handler;
            if (DirectEvents.Click.HasHandlers)
            {
                script = string.IsNullOrEmpty(script) ? PostBackScript("Click") : script + ";" + PostBackScript("Click");
            }
            if (!string.IsNullOrEmpty(script))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, script);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text ?? "");
            base.RenderContents(writer);
        }
    }

    public class Button : ButtonBase { }

    public class ImageButton : Button
    {
        public string ImageUrl { get; set; }
        public string DisabledImageUrl { get; set; }
        public string OverImageUrl { get; set; }
        public string PressedImageUrl { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ImageUrl))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(ImageUrl));
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }
            base.RenderContents(writer);
        }
    }

    public class LinkButton : Button { }

    public class SplitButton : Button { }
}
