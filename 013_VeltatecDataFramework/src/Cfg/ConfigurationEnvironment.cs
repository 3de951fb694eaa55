/*
 * Holds the process-wide configurations, indexed both by name and by assembly name, and tracks one
 * current configuration. AddConfiguration registers a configuration, makes it current while its
 * Configure runs, and then restores the previous current one if there was one.
 */
using Veltatec.Data.Framework.Dialect;

namespace Veltatec.Data.Framework.Cfg {
	public static class ConfigurationEnvironment {
		public static Configuration CurrentConfiguration { get; private set; }

		public static UniversalDialect UniversalDialect { get; private set; } = new UniversalDialect();

		public static ConfigurationDictionary Configurations { get; private set; } = new ConfigurationDictionary();

		public static ConfigurationDictionary ConfigurationsByAssembly { get; private set; } = new ConfigurationDictionary();

		/// <summary>
		/// Configure the framework using the <see cref="Configuration"/>
		/// </summary>
		/// <param name="configurationName"></param>
		public static void SetCurrentConfiguration(string configurationName) {
			CurrentConfiguration = Configurations[configurationName];
		}

		/// <summary>
		/// Adds a <see cref="Configuration"/> to the runtime.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		public static void AddConfiguration(Configuration configuration) {
			string tempCurrentConfiguration = null;

			if (CurrentConfiguration != null) {
				tempCurrentConfiguration = CurrentConfiguration.Name;
			}

			// Both dictionaries use Dictionary.Add, so a repeated name or assembly name throws.
			Configurations.Add(configuration.Name, configuration);
			ConfigurationsByAssembly.Add(configuration.Assembly.GetName().Name, configuration);

			// The new configuration is made current before Configure, so it is current while
			// Configure runs.
			SetCurrentConfiguration(configuration.Name);
			configuration.Configure();

			// With no previous current configuration, the new one stays current.
			if (tempCurrentConfiguration != null) {
				SetCurrentConfiguration(tempCurrentConfiguration);
			}
		}

		/// <summary>
		/// Gets the <see cref="Configuration"/> for the specified entity simple name.
		/// </summary>
		/// <param name="simpleName"></param>
		/// <returns></returns>
		public static Configuration FindEntityConfiguration(string simpleName) {
			// Returns the first configuration found whose entity name mappings contain the simple
			// name, or null.
			foreach (Configuration config in ConfigurationsByAssembly.Values) {
				if (config.EntityNameMappings.ContainsKey(simpleName)) {
					return config;
				}
			}

			return null;
		}

		public static void Remove(Configuration configuration) {
			Configurations.Remove(configuration.Name);
			ConfigurationsByAssembly.Remove(configuration.Assembly.GetName().Name);
			// Removing any configuration clears the current one, even when a different
			// configuration was current.
			CurrentConfiguration = null;
		}

		public static void ClearAllConfigurations() {
			if (CurrentConfiguration != null) {
				Remove(CurrentConfiguration);
			}

			Configurations.Clear();
			ConfigurationsByAssembly.Clear();
		}
	}
}
