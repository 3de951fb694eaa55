using System;

namespace Veltatec.NFe.Model.Attributes
{
    /// <summary>
    /// Restrições de um campo do leiaute, lidas por reflexão na validação do modelo.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class XmlFieldAttribute : Attribute
    {
        public XmlFieldAttribute(string name, bool required = false)
        {
            Name = name;
            Required = required;
        }

        public string Name { get; }
        public bool Required { get; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public string Pattern { get; set; }
    }

    /// <summary>
    /// Nome do grupo do leiaute, usado nas mensagens da validação do modelo.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class XmlModelAttribute : Attribute
    {
        public XmlModelAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
