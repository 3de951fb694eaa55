/*
 * Managed-entity contract with a settable flag recording whether it was persisted.
 */
using Veltatec.Data.Framework.Manager;

namespace Veltatec.Domain.Contracts.Contracts.Persistence
{
    public interface IPersistable : IManagedEntity
    {
        bool Persisted { get; set; }
    }
}
