/*
 * The same index settings, placed on a class instead, and allowed more than once.
 */
using System;
namespace Veltatec.Data.Framework.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class NamedIndexAttribute : IndexAttribute
    {
    }

}
