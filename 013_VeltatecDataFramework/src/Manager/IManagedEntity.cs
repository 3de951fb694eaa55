/*
 * Declares what an entity exposes to the manager: its Configuration, a loaded flag changed only
 * through MakeLoaded and MakeUnloaded, several key-related strings, and its TableAttribute.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;


namespace Veltatec.Data.Framework.Manager
{
    public interface IManagedEntity
    {
        Configuration Configuration { get; set; }

        bool IsBelongsTo { get; set; }

        bool IsLoaded { get; }

        string GetId { get; }

        string PrimaryKey { get; }

        string IncrementalKey { get; }

        string CompositeKeys { get; }

        string FirstKey { get; }

        TableAttribute TableAttribute { get; }

        void MakeLoaded();

        void MakeUnloaded();
    }
}
