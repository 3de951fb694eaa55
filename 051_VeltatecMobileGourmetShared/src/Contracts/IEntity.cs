/*
 * Contract requiring each entity to expose its identifier as a string.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Contracts
{
    public interface IEntity 
    {
        string GetId();
    }
}
