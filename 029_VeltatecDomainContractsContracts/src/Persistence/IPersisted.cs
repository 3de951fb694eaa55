using Veltatec.Data.Framework.Manager;

namespace Veltatec.Domain.Contracts.Contracts.Persistence
{
    /// <summary>
    /// Marks the views whose rows stand for stored records.
    /// </summary>
    public interface IPersisted : IManagedEntity
    {
    }
}
