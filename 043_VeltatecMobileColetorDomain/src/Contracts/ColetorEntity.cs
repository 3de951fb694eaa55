/*
 * Makes ToString on every subclass return the DefaultText inherited from Entity.
 */
using Veltatec.Domain.Contracts.Contracts;

namespace Veltatec.Mobile.Coletor.Domain.Contracts
{
    public abstract class ColetorEntity : Entity
    {
        public override string ToString()
        {
            return this.DefaultText;
        }
    }
}
