// Stand-in for Ext.NET 1.x Component: the common options of the visual controls, rendered as a tag with
// its id, class, style and visibility; the client-side calls (Show, Hide, ...) are queued as script.
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ext.Net
{
    public class Component : XControl
    {
        public Component() { }

        public Component(HtmlTextWriterTag tag) : base(tag) { }

        /// <summary>
        /// Renders the component into a container of the page during a direct event: it is added to
        /// the container's controls and written with the page.
        /// </summary>
        public virtual void Render(Control container)
        {
            container.Controls.Add(this);
        }

        /// <summary>
        /// Renders the component into the form of the page being served (a component made during a
        /// direct event, such as a window, that no container holds).
        /// </summary>
        public virtual void Render()
        {
            var page = (Page)System.Web.HttpContext.Current.Handler;
            Render(page.Form ?? (Control)page);
        }

        /// <summary>
        /// Renders the component into the page's container of the given client id (the form when
        /// none has it).
        /// </summary>
        public virtual void Render(string containerClientID)
        {
            var page = (Page)System.Web.HttpContext.Current.Handler;
            Render(FindByClientID(page, containerClientID) ?? page.Form ?? (Control)page);
        }

        private static Control FindByClientID(Control parent, string clientID)
        {
            foreach (Control child in parent.Controls)
            {
                if (child.ClientID == clientID)
                    return child;
                var found = FindByClientID(child, clientID);
                if (found != null)
                    return found;
            }
            return null;
        }

        public virtual bool Hidden
        {
            get => (bool?)ViewState["Hidden"] ?? false;
            set => ViewState["Hidden"] = value;
        }

        public virtual bool Disabled
        {
            get => (bool?)ViewState["Disabled"] ?? false;
            set => ViewState["Disabled"] = value;
        }

        public virtual string Cls { get; set; }
        public virtual string IconCls { get; set; }
        public virtual string Html { get; set; }
        public virtual string StyleSpec { get; set; }
        public virtual string FieldLabel { get; set; }
        public HideMode HideMode { get; set; }
        public string Margins { get; set; }
        public int Padding { get; set; }
        public bool Border { get; set; } = true;
        public Region Region { get; set; }
        public double ColumnWidth { get; set; }
        public string ItemID { get; set; }
        public string ContextMenuID { get; set; }
        public bool AutoHeight { get; set; }
        public bool AutoScroll { get; set; }
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
        public string RenderTo { get; set; }
        public object Tag { get; set; }
        public string LabelSeparator { get; set; }
        public virtual int LabelWidth { get; set; }
        public bool AutoRender { get; set; } = true;

        /// <summary>The component that holds this one (the nearest Ext.NET parent control).</summary>
        public Component ParentComponent
        {
            get
            {
                for (Control c = Parent; c != null; c = c.Parent)
                {
                    if (c is Component component)
                    {
                        return component;
                    }
                }
                return null;
            }
        }

        /// <summary>Plain ASP.NET controls shown inside the component's body.</summary>
        public ItemsCollection<Control> ContentControls => contentControls ?? (contentControls = new ItemsCollection<Control>(this));
        private ItemsCollection<Control> contentControls;

        public ItemsCollection<ToolTip> ToolTips => toolTips ?? (toolTips = new ItemsCollection<ToolTip>(this));
        private ItemsCollection<ToolTip> toolTips;

        public virtual void Show()
        {
            Hidden = false;
            AddScript("{0}.show();", ClientID);
        }

        public virtual void Hide()
        {
            Hidden = true;
            AddScript("{0}.hide();", ClientID);
        }

        public virtual void Enable()
        {
            Disabled = false;
            AddScript("{0}.enable();", ClientID);
        }

        public virtual void Disable()
        {
            Disabled = true;
            AddScript("{0}.disable();", ClientID);
        }

        /// <summary>
        /// Focuses the component in the browser (a queued script, so it may be called before the
        /// page's form exists, as a required field does at its start).
        /// </summary>
        public new virtual void Focus()
        {
            AddScript("{0}.focus();", ClientID);
        }

        public void AddClass(string cls)
        {
            Cls = string.IsNullOrEmpty(Cls) ? cls : Cls + " " + cls;
            AddScript("{0}.addClass({1});", ClientID, JSON.Serialize(cls));
        }

        public void RemoveClass(string cls)
        {
            Cls = Cls == null ? null : string.Join(" ", Array.FindAll(Cls.Split(' '), c => c != cls));
            AddScript("{0}.removeClass({1});", ClientID, JSON.Serialize(cls));
        }

        public void FireEvent(string name)
        {
            AddScript("{0}.fireEvent({1});", ClientID, JSON.Serialize(name));
        }

        public void On(string eventName, string handler)
        {
            Listeners[eventName].Handler += handler;
        }

        public void On(string eventName, JFunction fn)
        {
            Listeners[eventName].Handler += fn?.ToScript();
        }

        /// <summary>Calls a client-side method of this component with the given arguments.</summary>
        public void Call(string name, params object[] args)
        {
            AddScript("{0}.{1}({2});", ClientID, name, string.Join(",", Array.ConvertAll(args, a => JSON.Serialize(a))));
        }

        /// <summary>Sets a client-side property of this component.</summary>
        public void Set(string name, object value)
        {
            AddScript("{0}.{1} = {2};", ClientID, name, JSON.Serialize(value));
        }

        public void Update()
        {
            AddScript("{0}.update({1});", ClientID, JSON.Serialize(Html));
        }

        public void AddTo(Control container)
        {
            if (container is ContainerBase c)
            {
                c.Items.Add(this);
            }
            else
            {
                container.Controls.Add(this);
            }
        }

        protected void AddScript(string format, params object[] args)
        {
            if (!ScriptingSuspended)
            {
                X.AddScript(string.Format(format, args));
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(Cls))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, Cls);
            }
            string style = StyleSpec;
            if (Hidden)
            {
                style = "display:none;" + style;
            }
            if (!string.IsNullOrEmpty(style))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Style, style);
            }
            if (Disabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (Html != null)
            {
                writer.Write(Html);
            }
            base.RenderContents(writer);
        }
    }
}
