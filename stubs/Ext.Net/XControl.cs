// Stand-in for Ext.NET 1.x: the base of every control (XControl) and of the visual components (Component).
// A control renders a plain HTML tag; its direct events are raised on a plain post back to the page.
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ext.Net
{
    public class XControl : WebControl, IPostBackEventHandler
    {
        public XControl() : base(HtmlTextWriterTag.Div) { }

        public XControl(HtmlTextWriterTag tag) : base(tag) { }

        public virtual string ClientNSID => ClientID;

        public virtual string InstanceOf => "Ext." + GetType().Name;

        /// <summary>The config options set on this control, as a JS object literal.</summary>
        public virtual string InitialConfig => JSON.Serialize(new Dictionary<string, object> { { "id", ClientID } });

        public List<ConfigItem> CustomConfig { get; set; } = new List<ConfigItem>();

        public bool IsDynamic { get; set; }

        public string UniqueName => UniqueID;

        /// <summary>While suspended, changes made on the server queue no client script.</summary>
        protected bool ScriptingSuspended { get; private set; }

        public void SuspendScripting()
        {
            ScriptingSuspended = true;
        }

        public void ResumeScripting()
        {
            ScriptingSuspended = false;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
            {
                Page.PreLoad += PagePreLoad;
                Page.LoadComplete += PageLoadComplete;
            }
        }

        protected virtual void PagePreLoad(object sender, EventArgs e) { }

        protected virtual void PageLoadComplete(object sender, EventArgs e) { }

        /// <summary>The server-side events of this control, raised by a post back.</summary>
        public ComponentDirectEvents DirectEvents => directEvents ?? (directEvents = CreateDirectEvents());
        private ComponentDirectEvents directEvents;

        protected virtual ComponentDirectEvents CreateDirectEvents() => new ComponentDirectEvents();

        /// <summary>The client-side handlers of this control (kept as script text).</summary>
        public ComponentListeners Listeners { get; } = new ComponentListeners();

        /// <summary>A post back whose argument names a direct event raises that event's server handlers.</summary>
        public virtual void RaisePostBackEvent(string eventArgument)
        {
            DirectEvents.Raise(this, eventArgument);
        }

        /// <summary>The client script that posts the page back raising the named direct event.</summary>
        protected string PostBackScript(string eventName)
        {
            return Page == null ? "" : Page.ClientScript.GetPostBackEventReference(this, eventName);
        }
    }
}
