/*
 * Class-level attribute that can repeat and is inherited, holding only a description.
 */
using System;
namespace Veltatec.Data.Framework.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class IndexAllPrimitiveAttribute : BaseAttribute
    {
        public string Description { get; set; }
    }
}
