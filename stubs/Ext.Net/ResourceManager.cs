// Stand-in for Ext.NET 1.x ResourceManager: one per page; it writes the client script queued during the
// request and runs the page's direct methods: a post back to it whose argument is "DirectMethod:Name" calls
// the page (or user control) method Name marked [DirectMethod], its arguments read from the posted form by
// parameter name.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;

namespace Ext.Net
{
    public enum ScriptMode { Release, Debug }

    public class ResourceManager : Component
    {
        private const string InstanceKey = "Ext.Net.ResourceManager";
        public const string DirectMethodPrefix = "DirectMethod:";

        /// <summary>
        /// ScriptMode is stored only: nothing here reads it, whereas Ext.NET uses it to choose its
        /// debug or release script files.
        /// </summary>
        public ScriptMode ScriptMode { get; set; }

        public SortedList<long, string> ScriptOnReadyBag { get; } = new SortedList<long, string>();

        public SortedList<long, string> ProxyScripts { get; } = new SortedList<long, string>();

        private readonly Dictionary<string, string> scriptBlocks = new Dictionary<string, string>();

        /// <summary>The page's ResourceManager (one made for the request if the page has none).</summary>
        public static ResourceManager GetInstance()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return new ResourceManager();
            }
            if (!(context.Items[InstanceKey] is ResourceManager rm))
            {
                context.Items[InstanceKey] = rm = new ResourceManager();
            }
            return rm;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Context != null)
            {
                Context.Items[InstanceKey] = this;
            }
        }

        public void RegisterClientScriptBlock(string key, string script)
        {
            scriptBlocks[key] = script;
        }

        public string GetIconUrl(Icon icon)
        {
            return "~/icons/" + icon.ToString().ToLowerInvariant() + ".png";
        }

        public override void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument != null && eventArgument.StartsWith(DirectMethodPrefix))
            {
                CallDirectMethod(eventArgument.Substring(DirectMethodPrefix.Length));
                return;
            }
            base.RaisePostBackEvent(eventArgument);
        }

        /// <summary>Calls the [DirectMethod] of the page or of one of its user controls that has this name.</summary>
        public object CallDirectMethod(string name)
        {
            foreach (Control owner in Owners(Page))
            {
                MethodInfo method = owner.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == name && m.GetCustomAttributes(typeof(DirectMethodAttribute), true).Length > 0);
                if (method == null)
                {
                    continue;
                }
                object[] args = method.GetParameters().Select(p => Convert(Page.Request.Form[p.Name], p)).ToArray();
                object result = method.Invoke(method.IsStatic ? null : owner, args);
                if (result is DirectResponse response && !string.IsNullOrEmpty(response.Script))
                {
                    X.AddScript(response.Script);
                }
                return result;
            }
            throw new InvalidOperationException("No direct method " + name);
        }

        private static IEnumerable<Control> Owners(Control root)
        {
            yield return root;
            foreach (Control child in root.Controls)
            {
                foreach (Control c in Owners(child))
                {
                    if (c is UserControl)
                    {
                        yield return c;
                    }
                }
            }
        }

        private static object Convert(string value, ParameterInfo p)
        {
            if (value == null)
            {
                return p.HasDefaultValue ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null);
            }
            if (p.ParameterType == typeof(string))
            {
                return value;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(p.ParameterType);
            return converter.CanConvertFrom(typeof(string)) ? converter.ConvertFromInvariantString(value) : JSON.Deserialize(value);
        }

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Script;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
        }

        /// <summary>
        /// Only the queued scripts are written, all inside this one script element. No Ext JS or
        /// Ext.NET library scripts and no style sheet links are rendered, unlike Ext.NET's
        /// ResourceManager, which also emits those resource includes.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (string script in scriptBlocks.Values.Concat(ProxyScripts.Values).Concat(X.Scripts).Concat(ScriptOnReadyBag.Values))
            {
                writer.WriteLine(script);
            }
        }
    }

    /// <summary>Where the ResourceManager's scripts go in the markup: here it renders nothing itself.</summary>
    public class ResourcePlaceHolder : Component
    {
        protected override void Render(HtmlTextWriter writer) { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public class ScriptResourceAttribute : Attribute
    {
        public ScriptResourceAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
