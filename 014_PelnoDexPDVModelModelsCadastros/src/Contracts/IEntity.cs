namespace PelnoDex.PDV.Model.Contracts
{
    /// <summary>
    /// Marks a model exchanged between the PDV and its server.
    /// </summary>
    public interface IEntity
    {
    }
}
