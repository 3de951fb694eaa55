/*
 * Stores a Type on a property, at most one per property.
 */
using System;
namespace Veltatec.Data.Framework.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class UserTypeAttribute : BaseAttribute
	{
		public Type Type { get; set; }
	}
}
