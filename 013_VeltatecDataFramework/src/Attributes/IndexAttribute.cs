/*
 * Index settings on one property, inherited: field list, name, uniqueness, clustering, a
 * description, and whether a unique index admits nulls. The class only stores these values.
 */
using System;
namespace Veltatec.Data.Framework.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IndexAttribute : BaseAttribute
    {
        public string Fields { get; set; }        
        public String Name { get; set; }
        public Boolean IsUnique { get; set; }
        public Boolean IsClustered { get; set; }
        public String Description { get; set; }
        public bool UniqueAllowsNull { get; set; }
    }
}
