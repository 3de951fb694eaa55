// Stand-in for Ext.NET 1.x direct events: a server handler bound to a client event, raised here by a plain
// post back whose event argument names the event; its extra parameters are read from the posted form.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace Ext.Net
{
    public enum ParameterMode { Raw, Value }

    public class Parameter
    {
        public Parameter() { }

        public Parameter(string name, string value) : this(name, value, ParameterMode.Value) { }

        public Parameter(string name, string value, ParameterMode mode)
        {
            Name = name;
            Value = value;
            Mode = mode;
        }

        public Parameter(string name, string value, bool encode) : this(name, value, ParameterMode.Value)
        {
            Encode = encode;
        }

        public string Name { get; set; }
        public string Value { get; set; }
        public ParameterMode Mode { get; set; }
        public bool Encode { get; set; }
    }

    public class ParameterCollection : List<Parameter>
    {
        public ParameterCollection() { }

        public ParameterCollection(IEnumerable<Parameter> parameters) : base(parameters) { }

        /// <summary>The value of the named parameter (null when absent).</summary>
        public string this[string name] => Find(p => p.Name == name)?.Value;

        public void Add(string name, string value, string defaultValue)
        {
            Add(new Parameter(name, value ?? defaultValue));
        }

        /// <summary>The parameters as a JS object: Raw values as script, Value values quoted.</summary>
        public string ToJson()
        {
            // The Encode flag is ignored here; in Ext.NET it makes the browser encode the value
            // before sending it.
            return "{" + string.Join(",", this.Select(p => JSON.Serialize(p.Name) + ":" + (p.Mode == ParameterMode.Raw ? p.Value : JSON.Serialize(p.Value)))) + "}";
        }
    }

    /// <summary>The extra parameters as the server sees them: the value of a Value parameter, the posted value of a
    /// Raw one (its script can only run in a browser).</summary>
    public class DirectEventArgs : EventArgs
    {
        public DirectEventArgs(ParameterCollection extraParams)
        {
            NameValueCollection form = HttpContext.Current?.Request.Form;
            ExtraParams = new ParameterCollection();
            foreach (Parameter p in extraParams)
            {
                // A Raw parameter takes the form value posted under its name, since no script
                // runs; in Ext.NET the browser evaluates the Raw expression and sends its result
                // with the request.
                ExtraParams.Add(new Parameter(p.Name, p.Mode == ParameterMode.Value ? p.Value : form?[p.Name]));
            }
        }

        public ParameterCollection ExtraParams { get; }

        /// <summary>Set to false by a handler to report a failure to the client.</summary>
        public bool Success { get; set; } = true;
    }

    public class ComponentDirectEvent
    {
        public delegate void DirectEventHandler(object sender, DirectEventArgs e);

        public event DirectEventHandler Event;

        public ParameterCollection ExtraParams { get; } = new ParameterCollection();

        /// <summary>
        /// Before, Success, Failure, Complete, IsUpload, Confirmation and EventMask are only
        /// stored: no question is asked, no mask is shown and no client handler runs, while Ext.NET
        /// does all of these around the request.
        /// </summary>
        public string Before { get; set; }
        public string Success { get; set; }
        public string Failure { get; set; }
        public string Complete { get; set; }
        public bool IsUpload { get; set; }

        public bool HasHandlers => Event != null;

        public bool HandlerIsNotEmpty => HasHandlers;

        public EventConfirmation Confirmation { get; } = new EventConfirmation();

        public EventMask EventMask { get; } = new EventMask();

        internal void Raise(object sender)
        {
            Event?.Invoke(sender, new DirectEventArgs(ExtraParams));
        }
    }

    /// <summary>A question asked before the event is sent.</summary>
    public class EventConfirmation
    {
        public bool ConfirmRequest { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }

    public class EventMask
    {
        public bool ShowMask { get; set; }
        public string Msg { get; set; }
    }

    /// <summary>The direct events of a component, by client event name.</summary>
    public class ComponentDirectEvents
    {
        private readonly Dictionary<string, ComponentDirectEvent> events = new Dictionary<string, ComponentDirectEvent>(StringComparer.OrdinalIgnoreCase);

        public ComponentDirectEvent this[string name]
        {
            get
            {
                if (!events.TryGetValue(name, out ComponentDirectEvent e))
                {
                    events[name] = e = new ComponentDirectEvent();
                }
                return e;
            }
        }

        public ComponentDirectEvent Click => this["Click"];
        public ComponentDirectEvent TriggerClick => this["TriggerClick"];
        public ComponentDirectEvent SpecialKey => this["SpecialKey"];
        public ComponentDirectEvent RowDblClick => this["RowDblClick"];
        public ComponentDirectEvent Command => this["Command"];
        public ComponentDirectEvent Blur => this["Blur"];
        public ComponentDirectEvent Check => this["Check"];
        public ComponentDirectEvent RowSelect => this["RowSelect"];
        public ComponentDirectEvent Hide => this["Hide"];
        public ComponentDirectEvent CellDblClick => this["CellDblClick"];
        public ComponentDirectEvent Select => this["Select"];
        public ComponentDirectEvent DblClick => this["DblClick"];
        public ComponentDirectEvent Activate => this["Activate"];
        public ComponentDirectEvent RowDeselect => this["RowDeselect"];
        public ComponentDirectEvent BeforeCheckAllClick => this["BeforeCheckAllClick"];
        public ComponentDirectEvent FileSelected => this["FileSelected"];
        public ComponentDirectEvent Drop => this["Drop"];
        public ComponentDirectEvent SelectionChange => this["SelectionChange"];
        public ComponentDirectEvent KeyDown => this["KeyDown"];
        public ComponentDirectEvent Update => this["Update"];
        public ComponentDirectEvent TabChange => this["TabChange"];
        public ComponentDirectEvent RowClick => this["RowClick"];
        public ComponentDirectEvent Deactivate => this["Deactivate"];
        public ComponentDirectEvent Change => this["Change"];

        /// <summary>Raises the named event; false when no such event was bound.</summary>
        public bool Raise(object sender, string name)
        {
            if (name == null || !events.TryGetValue(name, out ComponentDirectEvent e))
            {
                return false;
            }
            e.Raise(sender);
            return true;
        }
    }

    /// <summary>
    /// Listeners are only stored; apart from a button's Click Handler they never reach the page,
    /// while Ext.NET renders every listener into the component's client config.
    /// </summary>
    public class ComponentListener
    {
        public string Handler { get; set; }
        public string Fn { get; set; }
        public int Delay { get; set; }
    }

    /// <summary>The client-side listeners of a component, by client event name.</summary>
    public class ComponentListeners
    {
        private readonly Dictionary<string, ComponentListener> listeners = new Dictionary<string, ComponentListener>(StringComparer.OrdinalIgnoreCase);

        public ComponentListener this[string name]
        {
            get
            {
                if (!listeners.TryGetValue(name, out ComponentListener l))
                {
                    listeners[name] = l = new ComponentListener();
                }
                return l;
            }
        }

        public IEnumerable<KeyValuePair<string, ComponentListener>> All => listeners;

        public ComponentListener Click => this["Click"];
        public ComponentListener Blur => this["Blur"];
        public ComponentListener KeyUp => this["KeyUp"];
        public ComponentListener Check => this["Check"];
        public ComponentListener AfterRender => this["AfterRender"];
        public ComponentListener Change => this["Change"];
        public ComponentListener Show => this["Show"];
        public ComponentListener Load => this["Load"];
        public ComponentListener Activate => this["Activate"];
        public ComponentListener KeyPress => this["KeyPress"];
        public ComponentListener Hide => this["Hide"];
        public ComponentListener TriggerClick => this["TriggerClick"];
        public ComponentListener TabChange => this["TabChange"];
        public ComponentListener Event => this["Event"];
        public ComponentListener AfterCheckAllClick => this["AfterCheckAllClick"];
        public ComponentListener SelectionChange => this["SelectionChange"];
        public ComponentListener Select => this["Select"];
        public ComponentListener BeforeCheckAllClick => this["BeforeCheckAllClick"];
        public ComponentListener AfterLayout => this["AfterLayout"];
        public ComponentListener SpecialKey => this["SpecialKey"];
        public ComponentListener RowSelect => this["RowSelect"];
        public ComponentListener RowDblClick => this["RowDblClick"];
        public ComponentListener Remove => this["Remove"];
        public ComponentListener Refresh => this["Refresh"];
        public ComponentListener KeyDown => this["KeyDown"];
        public ComponentListener Command => this["Command"];
        public ComponentListener CellClick => this["CellClick"];
        public ComponentListener BeforeHide => this["BeforeHide"];
        public ComponentListener AfterEdit => this["AfterEdit"];
        public ComponentListener Add => this["Add"];
        public ComponentListener ViewReady => this["ViewReady"];
        public ComponentListener RowContextMenu => this["RowContextMenu"];
        public ComponentListener RowClick => this["RowClick"];
        public ComponentListener Render => this["Render"];
        public ComponentListener Focus => this["Focus"];
        public ComponentListener Drop => this["Drop"];
        public ComponentListener ContextMenu => this["ContextMenu"];
        public ComponentListener Collapse => this["Collapse"];
        public ComponentListener CellDblClick => this["CellDblClick"];
        public ComponentListener CellContextMenu => this["CellContextMenu"];
        public ComponentListener BeforeShow => this["BeforeShow"];
        public ComponentListener BeforeRender => this["BeforeRender"];
        public ComponentListener BeforeLoad => this["BeforeLoad"];
        public ComponentListener BeforeChange => this["BeforeChange"];
        public ComponentListener BeforeCellSelect => this["BeforeCellSelect"];
    }
}
