using System;
using Veltatec.Domain.Contracts.Contracts;

namespace Veltatec.Win.UI.Args
{
    /// <summary>
    /// Entity a SearchBox held before it was cleared; null when it held none.
    /// </summary>
    public class SearchBoxCleaneEntityEventArgs : EventArgs
    {
        public SearchBoxCleaneEntityEventArgs(IEntity entity)
        {
            Entity = entity;
        }

        public IEntity Entity { get; }

        public T GetEntity<T>() where T : IEntity
            => (T)Entity;
    }
}
