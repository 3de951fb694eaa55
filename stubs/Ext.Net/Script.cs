// Stand-in for Ext.NET 1.x script helpers: JSON, the request-wide X/ExtNet helpers, script functions and
// config items. Client script queued during a request is kept in the request's items and written by the
// page's ResourceManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json;

namespace Ext.Net
{
    public static class JSON
    {
        public static List<JsonConverter> AltConverters { get; } = new List<JsonConverter>();

        public static string Serialize(object o) => JsonConvert.SerializeObject(o);

        public static string Serialize(object o, List<JsonConverter> converters) => JsonConvert.SerializeObject(o, converters.ToArray());

        public static object Deserialize(string json) => JsonConvert.DeserializeObject(json);

        public static T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>A client-side function, kept as its body.</summary>
    public class JFunction
    {
        public JFunction() { }

        public JFunction(string handler)
        {
            Handler = handler;
        }

        public string Handler { get; set; }
        public string Fn { get; set; }

        public string ToScript() => !string.IsNullOrEmpty(Fn) ? Fn : "function(){" + Handler + "}";
    }

    /// <summary>A custom config option of a control: a name and a raw script value or a quoted value.</summary>
    public class ConfigItem
    {
        public ConfigItem() { }

        public ConfigItem(string name, string value) : this(name, value, ParameterMode.Value) { }

        public ConfigItem(string name, string value, ParameterMode mode)
        {
            Name = name;
            Value = value;
            Mode = mode;
        }

        public string Name { get; set; }
        public string Value { get; set; }
        public ParameterMode Mode { get; set; }
    }

    /// <summary>The per-request script queue and helpers (also reached as ExtNet).</summary>
    public static class X
    {
        private const string ScriptsKey = "Ext.Net.Scripts";

        /// <summary>True on a post back (a direct event or method reaches the server by one).</summary>
        public static bool IsAjaxRequest => HttpContext.Current?.Request.HttpMethod == "POST";

        /// <summary>The scripts queued in this request, in order.</summary>
        public static List<string> Scripts
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                {
                    return fallback;
                }
                if (!(context.Items[ScriptsKey] is List<string> list))
                {
                    context.Items[ScriptsKey] = list = new List<string>();
                }
                return list;
            }
        }
        private static readonly List<string> fallback = new List<string>();

        public static void AddScript(string script)
        {
            Scripts.Add(script);
        }

        public static void Call(string name, params object[] args)
        {
            AddScript(name + "(" + string.Join(",", args.Select(a => JSON.Serialize(a))) + ");");
        }

        public static MessageBox Msg => new MessageBox();

        public static ResourceManager ResourceManager => ResourceManager.GetInstance();
    }

    public static class ExtNet
    {
        public static bool IsAjaxRequest => X.IsAjaxRequest;

        public static void AddScript(string script) => X.AddScript(script);

        public static void Call(string name, params object[] args) => X.Call(name, args);

        public static MessageBox Msg => X.Msg;

        public static ResourceManager ResourceManager => X.ResourceManager;
    }

    /// <summary>The answer of a direct method: a script to run.</summary>
    public class DirectResponse
    {
        public DirectResponse() { }

        public DirectResponse(string script)
        {
            Script = script;
        }

        public string Script { get; set; }
        public bool Success { get; set; } = true;
        public string ErrorMessage { get; set; }
    }
}

namespace Ext.Net
{
    /// <summary>The base of the JSON converters a control's data is written with.</summary>
    public abstract class ExtJsonConverter : Newtonsoft.Json.JsonConverter { }
}
