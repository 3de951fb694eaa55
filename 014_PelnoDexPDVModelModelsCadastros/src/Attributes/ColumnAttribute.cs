using System;

namespace PelnoDex.PDV.Model.Attributes
{
    /// <summary>
    /// Names the column (CSV header) a model property is read from and written to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
