/*
 * Describes the table one class maps to: name, schema, type, description texts, and flags for
 * view, write permission and not-definition. Each class can have only one.
 */
using System;
namespace Veltatec.Data.Framework.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TableAttribute : BaseAttribute
    {
        public TableAttribute() { }

        /// <summary>
        /// Sets only Name. Every other property keeps its default until it is assigned by name in
        /// the attribute usage.
        /// </summary>
        public TableAttribute(string name) { Name = name; }

        public Type Type { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Schema { get; set; }

        public string Title { get; set; }

        public string Resource { get; set; }

        public Boolean IsView { get; set; }

        public Boolean AllowWrite { get; set; }

        public Boolean IsNotDefinition { get; set; }
     }
}
