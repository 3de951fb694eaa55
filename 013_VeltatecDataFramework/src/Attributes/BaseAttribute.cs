using Veltatec.Data.Framework.Mapping;
using System;
using System.Reflection;

namespace Veltatec.Data.Framework.Attributes {
	/// <summary>
	/// Class <see cref="BaseAttribute"/> is a base class for all attributes that maps properties into database columns.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public abstract class BaseAttribute : Attribute {
		/// <summary>
		/// Fills the attribute mounting a proper directive for the database engine.
		/// </summary>
		/// <param name="mapping">The <see cref="IMapping"/> for the property/table.</param>
		/// <param name="property">The property.</param>
		public virtual void FillAttribute(IMapping mapping, PropertyInfo property) { }

		/// <summary>
		/// Maps the attribute into the Framework data structure.
		/// </summary>
		/// <param name="mapping">The <see cref="IMapping"/> for the property/table.</param>
		/// <param name="property">The property.</param>
		public virtual void MapAttribute(IMapping mapping, PropertyInfo property) { }		
	}
}
