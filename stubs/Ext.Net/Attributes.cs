// Stand-in for Ext.NET 1.x: the attributes the project puts on its members (markers read by no one here but
// DirectMethod, which ResourceManager uses to find the methods a post back may call).
using System;

namespace Ext.Net
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigOptionAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class MetaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class DirectEventUpdateAttribute : Attribute
    {
        public string MethodName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class DirectMethodAttribute : Attribute
    {
        /// <summary>The client namespace the method is called under.</summary>
        public string Namespace { get; set; }

        public bool ShowMask { get; set; }
    }
}
