namespace PelnoDex.PDV.Model.Contracts
{
    /// <summary>
    /// Base of the sync models; a property's CSV column is its Column name, else its own name.
    /// </summary>
    public abstract class Entity : IEntity
    {
    }
}
