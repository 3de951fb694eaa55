/*
 * Base class for the DTOs; GetId throws unless a subclass overrides it.
 */
using System;

namespace Veltatec.Mobile.Gourmet.Shared.Contracts
{
    public abstract class Entity : IEntity
    {
        public virtual string GetId()
        {
            throw new NotImplementedException();
        }
    }
}
