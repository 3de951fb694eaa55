// Stand-in for Ext.NET 1.x menus: a list of items, each rendered as a link that posts back its click
// when it has a server click handler.
using System.Web.UI;

namespace Ext.Net
{
    public class MenuBase : ContainerBase
    {
        public MenuBase() : base() { }

        public int Count => Items.Count;
        public bool EnableScrolling { get; set; }
        public bool MonitorResize { get; set; }
        public ShadowMode Shadow { get; set; }
        public bool AllowOtherMenus { get; set; }

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Ul;
    }

    public class Menu : MenuBase { }

    /// <summary>The menus of a button or menu item; Primary is the one shown.</summary>
    public class MenuCollection : ItemsCollection<MenuBase>
    {
        public MenuCollection(Control owner) : base(owner) { }

        /// <summary>The items of the primary menu (created on first use).</summary>
        public ItemsCollection<Component> Items
        {
            get
            {
                if (Count == 0)
                {
                    Add(new Menu());
                }
                return Primary.Items;
            }
        }
    }

    public class MenuPanel : Panel
    {
        public Menu Menu => menu ?? (menu = CreateMenu());
        private Menu menu;

        private Menu CreateMenu()
        {
            Menu m = new Menu();
            Items.Add(m);
            return m;
        }
    }

    public class BaseMenuItem : Component
    {
        public BaseMenuItem() : base(HtmlTextWriterTag.Li) { }

        public bool HideOnClick { get; set; } = true;
    }

    public class MenuItem : BaseMenuItem
    {
        public MenuItem() { }

        public MenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public Icon Icon { get; set; }
        public string CommandName { get; set; }
        public string Handler { get; set; }

        public MenuCollection Menu => menu ?? (menu = new MenuCollection(this));
        private MenuCollection menu;

        public event ComponentDirectEvent.DirectEventHandler DirectClick
        {
            add => DirectEvents.Click.Event += value;
            remove => DirectEvents.Click.Event -= value;
        }

        /// <summary>
        /// Renders a plain link whose onclick runs the client Click handler and then posts back the
        /// server Click event. Ext.NET instead builds the item in the browser, and here Icon,
        /// Handler and HideOnClick are not used.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            string script = Listeners.Click.Handler;
            if (DirectEvents.Click.HasHandlers)
            {
                script = string.IsNullOrEmpty(script) ? PostBackScript("Click") : script + ";" + PostBackScript("Click");
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
            if (!string.IsNullOrEmpty(script))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, script + ";return false;");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(Text ?? "");
            writer.RenderEndTag();
            base.RenderContents(writer);
        }
    }

    public class ComponentMenuItem : BaseMenuItem
    {
        public ItemsCollection<Component> Component => component ?? (component = new ItemsCollection<Component>(this));
        private ItemsCollection<Component> component;

    }

    public class MenuSeparator : BaseMenuItem { }
}
