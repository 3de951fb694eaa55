using System;
using Veltatec.Domain.Contracts.Contracts;

namespace Veltatec.Win.UI.Args
{
    /// <summary>
    /// Entity the user has just loaded into a SearchBox.
    /// </summary>
    public class SearchBoxFillEntityEventArgs : EventArgs
    {
        public SearchBoxFillEntityEventArgs(IEntity entity)
        {
            Entity = entity;
        }

        public IEntity Entity { get; }

        public T GetEntity<T>() where T : IEntity
            => (T)Entity;
    }
}
