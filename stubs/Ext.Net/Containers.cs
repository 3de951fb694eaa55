// Stand-in for Ext.NET 1.x containers: panels, windows, tabs, toolbars and portals; their items, bars and
// content controls render inside them as child tags.
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Ext.Net
{
    /// <summary>
    /// Layout, LayoutConfig, Defaults, LabelAlign and ActiveIndex are only stored; the items render
    /// one after another as child tags, while Ext.NET lays them out in the browser by these
    /// settings.
    /// </summary>
    public class ContainerBase : Component
    {
        public ItemsCollection<Component> Items => items ?? (items = new ItemsCollection<Component>(this));
        private ItemsCollection<Component> items;

        /// <summary>The layout by name ("FitLayout", "Form", ...) or one of the layout items.</summary>
        public string Layout { get; set; }

        /// <summary>The layout's configs; markup may also give the layout itself here (a BorderLayout).</summary>
        public ItemsCollection<object> LayoutConfig { get; } = new ItemsCollection<object>();

        /// <summary>Config options applied to every item.</summary>
        public ParameterCollection Defaults { get; } = new ParameterCollection();

        public LabelAlign LabelAlign { get; set; }

        /// <summary>The index of the item shown by a card layout.</summary>
        public int ActiveIndex { get; set; }

        public void Add(Component item)
        {
            Items.Add(item);
        }

        public void InsertTo(int index, Component item)
        {
            Items.Insert(index, item);
        }

        public void RemoveAll()
        {
            Items.Clear();
            AddScript("{0}.removeAll();", ClientID);
        }

        public void DoLayout()
        {
            AddScript("{0}.doLayout();", ClientID);
        }
    }

    public class Container : ContainerBase { }

    public class LayoutConfig { }

    public class HBoxLayoutConfig : LayoutConfig
    {
        public string DefaultMargins { get; set; }
    }

    /// <summary>Where a panel loads its body from.</summary>
    public class LoadConfig
    {
        public LoadConfig() { }

        public LoadConfig(string url, LoadMode mode)
        {
            Url = url;
            Mode = mode;
        }

        public LoadConfig(string url, LoadMode mode, bool noCache) : this(url, mode)
        {
            NoCache = noCache;
        }

        public string Url { get; set; }
        public LoadMode Mode { get; set; }
        public bool ShowMask { get; set; }
        public string MaskMsg { get; set; }
        public bool NoCache { get; set; }
        public string Cls { get; set; }
        public ParameterCollection Params { get; } = new ParameterCollection();
        public ParameterCollection ConfigOptions { get; } = new ParameterCollection();
    }

    public class PanelBase : ContainerBase
    {
        public PanelBase() { }

        public PanelBase(string title)
        {
            Title = title;
        }

        public virtual string Title { get; set; }
        public Icon Icon { get; set; }
        public string BodyStyle { get; set; }
        public string BodyCssClass { get; set; }
        public bool Closable { get; set; }
        public bool Collapsible { get; set; }
        public bool Collapsed { get; set; }
        public bool Unstyled { get; set; }
        public bool Header { get; set; } = true;
        public bool Frame { get; set; }

        public LoadConfig AutoLoad { get; set; } = new LoadConfig();

        public ItemsCollection<Toolbar> TopBar => topBar ?? (topBar = new ItemsCollection<Toolbar>(this));
        private ItemsCollection<Toolbar> topBar;

        public ItemsCollection<Toolbar> BottomBar => bottomBar ?? (bottomBar = new ItemsCollection<Toolbar>(this));
        private ItemsCollection<Toolbar> bottomBar;

        public ItemsCollection<Toolbar> FooterBar => footerBar ?? (footerBar = new ItemsCollection<Toolbar>(this));
        private ItemsCollection<Toolbar> footerBar;

        public ItemsCollection<Tool> Tools { get; } = new ItemsCollection<Tool>();

        public void SetTitle(string title)
        {
            Title = title;
            AddScript("{0}.setTitle({1});", ClientID, JSON.Serialize(title));
        }

        public void Collapse()
        {
            Collapsed = true;
            AddScript("{0}.collapse();", ClientID);
        }

        public void ClearContent()
        {
            AddScript("{0}.clearContent();", ClientID);
        }

        public void LoadContent()
        {
            LoadContent(AutoLoad);
        }

        /// <summary>
        /// Only Url and Mode reach the client script; NoCache, ShowMask, MaskMsg, Params and
        /// ConfigOptions are dropped, while Ext.NET sends the whole load config.
        /// </summary>
        public void LoadContent(LoadConfig config)
        {
            AutoLoad = config;
            AddScript("{0}.load({1});", ClientID, JSON.Serialize(new { url = config.Url, mode = config.Mode.ToString().ToLower() }));
        }

        public virtual void Reload()
        {
            AddScript("{0}.reload();", ClientID);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Title))
            {
                writer.RenderBeginTag(HtmlTextWriterTag.H3);
                writer.WriteEncodedText(Title);
                writer.RenderEndTag();
            }
            // Only IFrame mode shows the AutoLoad page, as an iframe; with Merge or Frame nothing
            // is loaded, whereas Ext.NET fetches the Url into the panel body.
            if (!string.IsNullOrEmpty(AutoLoad?.Url) && AutoLoad.Mode == LoadMode.IFrame)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(AutoLoad.Url));
                writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
                writer.RenderEndTag();
            }
            base.RenderContents(writer);
        }
    }

    public class Panel : PanelBase
    {
        public Panel() { }

        public Panel(string title) : base(title) { }

        public Panel(string title, Icon icon) : base(title)
        {
            Icon = icon;
        }
    }

    /// <summary>
    /// Modal, Maximizable, Minimizable, Maximized and Resizable are only stored; the window renders
    /// in the page flow like a panel, not as the floating window Ext.NET shows.
    /// </summary>
    public class Window : PanelBase
    {
        public bool Modal { get; set; }
        public bool Maximizable { get; set; }
        public bool Minimizable { get; set; }
        public bool Maximized { get; set; }
        public bool Resizable { get; set; } = true;
    }

    public class TabPanel : PanelBase
    {
        public Component ActiveTab
        {
            get => ActiveTabIndex >= 0 && ActiveTabIndex < Items.Count ? Items[ActiveTabIndex] : null;
            set => ActiveTabIndex = Items.IndexOf(value);
        }

        public int ActiveTabIndex { get; set; }
        public bool DeferredRender { get; set; } = true;
        public bool EnableTabScroll { get; set; }
        public bool LayoutOnTabChange { get; set; }
        public bool Plain { get; set; }
        public TabPosition TabPosition { get; set; }

        public void SetActiveTab(int index)
        {
            ActiveTabIndex = index;
            AddScript("{0}.setActiveTab({1});", ClientID, index);
        }

        public void SetActiveTab(Component tab)
        {
            ActiveTab = tab;
            AddScript("{0}.setActiveTab({1});", ClientID, tab.ClientID);
        }

        public void Activate(Component tab) => SetActiveTab(tab);

        public void HideTabStripItem(Component tab)
        {
            AddScript("{0}.hideTabStripItem({1});", ClientID, tab.ClientID);
        }

        public void HideTabStripItems(params int[] indexes)
        {
            foreach (int i in indexes)
            {
                AddScript("{0}.hideTabStripItem({1});", ClientID, i);
            }
        }

        public void UnhideTabStripItem(Component tab)
        {
            AddScript("{0}.unhideTabStripItem({1});", ClientID, tab.ClientID);
        }
    }

    public class FieldSet : PanelBase
    {
        public FieldSet() : base() { }

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Fieldset;
    }

    public class Viewport : ContainerBase { }

    public class Toolbar : ContainerBase { }

    public class ToolbarFill : Component
    {
        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Span;
    }

    /// <summary>A text shown in a toolbar.</summary>
    public class ToolbarTextItem : Label { }

    public class PagingToolbar : Toolbar
    {
        public int PageSize { get; set; } = 20;
        public bool DisplayInfo { get; set; }
        public string DisplayMsg { get; set; }
        public string EmptyMsg { get; set; }
        public bool HideRefresh { get; set; }
        public string StoreID { get; set; }
    }

    public class StatusBar : Toolbar
    {
        public string Text { get; set; }
    }

    public class Tool
    {
        public ToolType Type { get; set; }
        public string Handler { get; set; }
        public string Qtip { get; set; }
    }

    public class ToolTip : Component
    {
        public string Target { get; set; }
        public string Delegate { get; set; }
        public int DismissDelay { get; set; }
        public bool TrackMouse { get; set; }
        public string Title { get; set; }
    }

    public class Portal : PanelBase { }

    public class PortalColumn : ContainerBase { }

    public class Portlet : Panel { }

    /// <summary>A calendar event.</summary>
    public class Event
    {
        public int EventId { get; set; }
        public int CalendarId { get; set; }
        public string Title { get; set; }
        public string Notes { get; set; }
        public string Location { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool? IsAllDay { get; set; }
    }

    public class EventCollection : List<Event> { }

    public class CalendarPanel : PanelBase { }
}
