/*
 * Maps types to their IMapping, with an indexer that answers misses from the global per-assembly
 * configurations.
 */
namespace Veltatec.Data.Framework.Cfg;

using Veltatec.Data.Framework.Mapping;

using System.Collections.Generic;

public class MappingDictionary<TKey, TValue>
    : Dictionary<TKey, TValue>
    where TKey : System.Type
    where TValue : IMapping
{
    public new TValue this[TKey key]
    {
        get
        {
            if (this.ContainsKey(key))
                return base[key];
            else
            {
                // On a miss, the key's simple assembly name picks a configuration and its full
                // type name picks the mapping. The result is not stored here, so each miss repeats
                // the lookup.
                string assemblyName = key.Assembly.GetName().Name;
                if (ConfigurationEnvironment.ConfigurationsByAssembly.ContainsKey(assemblyName))
                {
                    return (TValue)(System.Object)ConfigurationEnvironment.ConfigurationsByAssembly[assemblyName].MappingsByFullName[key.FullName];
                }
                else
                    throw new System.Exception("Wrong assembly setted.");
            }
        }
        set { base[key] = value; }
    }
}
