using Veltatec.Domain.Contracts.Contracts;

namespace Safe.Domain.Contracts
{
    /// <inheritdoc />
    public abstract class SafeEntity : Entity
    {
        
    }
}
