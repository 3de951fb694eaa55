/*
 * Holds an operator and a value together, with no behaviour of its own.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Web.UI.Entity.Controls
{
    public class PreFilter
    {

        public OperatorEnum Operator { get; set; }

        public object Value { get; set; }

        public PreFilter() { }
    }
}
