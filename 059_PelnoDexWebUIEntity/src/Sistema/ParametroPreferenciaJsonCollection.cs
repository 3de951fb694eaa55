/*
 * Stores preference parameters keyed by string, each holding a value and a description. The empty
 * constructor lets an entry be created and then filled through its setters.
 */
using System.Collections.Generic;

namespace PelnoDex.Web.UI.Entity.Sistema
{
    public class ParametroPreferenciaJsonCollection : Dictionary<string, ParametroPreferencia>
    {
    }

    public class ParametroPreferencia
    {
        public string Value { get; set; }
        public string Descricao { get; set; }

        public ParametroPreferencia()
        {

        }

        public ParametroPreferencia(string value, string descricao)
        {
            Value = value;
            Descricao = descricao;
        }
    }
}
