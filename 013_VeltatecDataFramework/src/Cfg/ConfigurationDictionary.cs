using System.Collections.Generic;
using System.Linq;

namespace Veltatec.Data.Framework.Cfg {
	public class ConfigurationDictionary : Dictionary<string, Configuration> {
		/// <summary>
		/// Gets or sets the <see cref="ConfigurationDictionary"/> with the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <value>
		/// The <see cref="Configuration"/>.
		/// </value>
		public new Configuration this[string key] {
			get {
				// A lookup by the library's own assembly name returns the first stored
				// configuration rather than an entry under that key; on an empty dictionary First
				// throws InvalidOperationException.
				if (key == typeof(Configuration).Assembly.GetName().Name) {
					return Values.First();
				}
				return base[key];
			}
			set => base[key] = value;
		}
	}
}
