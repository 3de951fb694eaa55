using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Data
{
    /// <summary>
    /// The columns a Query selects: each column (field) is read under its alias, the model's
    /// property name, so "cProduto AS Id". The CSV header takes the field names and the rows read
    /// the aliases.
    /// </summary>
    public sealed class Fields
    {
        public IList<string> Names { get; } = new List<string>();

        public IList<string> Aliases { get; } = new List<string>();

        public int Count => Names.Count;

        /// <summary>
        /// An ignored property comes as a null field and selects nothing.
        /// </summary>
        public void Add(string field, string alias)
        {
            if (string.IsNullOrEmpty(field))
            {
                return;
            }

            Names.Add(field);
            Aliases.Add(string.IsNullOrEmpty(alias) ? field : alias);
        }

        public void Add((string field, string alias) tuple)
        {
            Add(tuple.field, tuple.alias);
        }

        public override string ToString()
        {
            return string.Join(", ", Names.Select((name, i) => name == Aliases[i] ? name : name + " AS " + Aliases[i]));
        }
    }
}
