using System.Collections.Generic;

namespace PelnoDex.Fiscal
{
    /// <summary>
    /// Marks a record property that holds child records, which the writers write one per line.
    /// </summary>
    public interface IRegistroList
    {
    }

    /// <summary>
    /// The child records of a record, written in the order they were added.
    /// </summary>
    public class RegistroList<T> : List<T>, IRegistroList where T : Registro
    {
    }
}
