/*
 * Abstract base for PelnoDex entities that record whether they have been saved. It does this
 * through a Persisted column that is non-nullable, defaults to false and is indexed.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Domain.Contracts {
    /// <summary>
    /// The class-level NamedIndex also targets the Persisted column.
    /// </summary>
    [Serializable]
    [NamedIndex(Name = "IDX_Persisted_CUSTOM_INDEX", Fields = "Persisted")]
    public abstract class PelnoDexPersistableEntity : PelnoDexEntity, Veltatec.Domain.Contracts.Contracts.Persistence.IPersistable, IManagedEntity {
        protected PelnoDexPersistableEntity() : base() { }
        [Column(Name = "Persisted", Header = "Persisted", Description = "Persisted", IsNullable = false, Default = false)]
        [Index]
        public virtual bool Persisted { get; set; }
    }
}
