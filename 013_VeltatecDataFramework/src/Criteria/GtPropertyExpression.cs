using System.Text;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Criteria
{
    /// <summary>
    /// Compares two columns with " &gt; ". Both sides are always alias-qualified columns; no
    /// literal value is rendered here.
    /// </summary>
    public class GtPropertyExpression : PropertyExpression
    {
        protected override string Op
        {
            get
            {
                return " > ";
            }
        }

        public GtPropertyExpression(string lhsAlias, string lhsPropertyName, string rhsAlias, string rhsPropertyName)
            : base(lhsAlias, lhsPropertyName, rhsAlias, rhsPropertyName)
        {
        }

        public override string ToSqlString()
        {
            var sb = new StringBuilder();
            sb.Append(lhsAlias + EntityManager.Configuration.Dialect.TableAliasSeparator + _lhsPropertyName);
            sb.Append(Op);
            sb.Append(rhsAlias + EntityManager.Configuration.Dialect.TableAliasSeparator + _rhsPropertyName);
            return sb.ToString();
        }

        /// <summary>
        /// Access-path keys are tried first and table names second. Any failure in the first
        /// lookup, including on the right alias, switches both lookups to TableNameToAlias with the
        /// possibly half-updated aliases.
        /// </summary>
        public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
        {
            if (string.IsNullOrEmpty(lhsAlias) == false)
            {
                try
                {
                    lhsAlias = fromDictionary.AccessPathKeyToAlias[lhsAlias];
                    rhsAlias = fromDictionary.AccessPathKeyToAlias[rhsAlias];
                }
                catch
                {
                    lhsAlias = fromDictionary.TableNameToAlias[lhsAlias];
                    rhsAlias = fromDictionary.TableNameToAlias[rhsAlias];
                }
            }
        }
    }
}
