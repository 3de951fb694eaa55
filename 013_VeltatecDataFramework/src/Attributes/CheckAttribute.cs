using System;

namespace Veltatec.Data.Framework.Attributes {
	/// <summary>
	/// Represents a check constraint for the database.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class CheckAttribute : BaseAttribute {
		/// <summary>
		/// Gets or sets the name for the constraint.
		/// </summary>
		/// <value>
		/// The name for the constraint.
		/// </value>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the SQL body for the constraint.
		/// </summary>
		/// <value>
		/// The SQL body for the constraint.
		/// </value>
		public string Body { get; set; }

		/// <summary>
		/// Gets or sets the description of this constraint, which will be in the database for documenting purposes.
		/// </summary>
		/// <value>
		/// The description.
		/// </value>
		public string Description { get; set; }
	}
}
