/*
 * Keeps a process-wide registry of Configuration objects, indexed both by name and by their
 * assembly's simple name, plus one current configuration. AddConfiguration registers a
 * configuration, makes it current while its Configure runs, then restores the previous current
 * one; if none existed, the new one stays current. Entity lookups scan the assembly index.
 */
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Dialect;
using System.Collections.Generic;
using System.Reflection;

namespace Veltatec.Data.Framework.Cfg
{
    public static class ConfigurationEnviroment
    {
        public static UniversalDialect UniversalDialect = new UniversalDialect();

        public static ConfigurationDictionary Configurations = new ConfigurationDictionary();
        public static ConfigurationDictionary ConfigurationsByAssembly = new ConfigurationDictionary();

        public static Configuration CurrentConfiguration { get; private set; }

        public static void SetCurrentConfiguration(string configurationName)
            => CurrentConfiguration = Configurations[configurationName];

        public static void AddConfiguration(Configuration configuration)
        {
            string currentName = null;
            
            if(CurrentConfiguration != null)
                currentName = CurrentConfiguration.Name;

            Configurations.Add(configuration.Name,configuration);
            ConfigurationsByAssembly.Add(configuration.Assembly.GetName().Name, configuration);
            // Configure runs with this configuration current, so code it calls that reads
            // CurrentConfiguration sees the new one.
            SetCurrentConfiguration(configuration.Name);
            configuration.Configure();

            if (currentName != null)
                SetCurrentConfiguration(currentName);
        }

        public static Configuration FindEntityConfiguration(string simpleName)
        {
            foreach (Configuration config in ConfigurationsByAssembly.Values)
            {
                // The first match in the index's enumeration order wins; null is returned when no
                // configuration maps the name.
                if (config.EntityNameMappings.ContainsKey(simpleName))
                    return config;
            }

            return null;
        }

        public static void Remove(Configuration configuration)
        {
            Configurations.Remove(configuration.Name);
            ConfigurationsByAssembly.Remove(configuration.Assembly.GetName().Name);
            // Current is cleared even when a different configuration was removed.
            CurrentConfiguration = null;
        }

        public static void ClearAllConfigurations()
        {
            if(CurrentConfiguration != null)
                Remove(CurrentConfiguration);

            Configurations.Clear();
            ConfigurationsByAssembly.Clear();
        }
    }
}
