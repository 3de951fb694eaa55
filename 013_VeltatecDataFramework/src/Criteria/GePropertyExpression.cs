using System.Text;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Criteria
{
    /// <summary>
    /// Compares two columns with " &gt;= ". Both sides are always alias-qualified columns; no
    /// literal value is rendered here.
    /// </summary>
    public class GePropertyExpression : PropertyExpression
    {
        protected override string Op
        {
            get { return " >= "; }
        }

        public GePropertyExpression(string lhsAlias, string lhsPropertyName, string rhsAlias, string rhsPropertyName)
            : base(lhsAlias, lhsPropertyName, rhsAlias, rhsPropertyName)
        {
        }

        public override string ToSqlString()
        {
            var sb = new StringBuilder();
            // Uses the configured entity manager's dialect separator, not the universal dialect
            // the base class uses.
            sb.Append(lhsAlias + EntityManager.Configuration.Dialect.TableAliasSeparator + _lhsPropertyName);
            sb.Append(Op);
            sb.Append(rhsAlias + EntityManager.Configuration.Dialect.TableAliasSeparator + _rhsPropertyName);
            return sb.ToString();
        }

        /// <summary>
        /// The right alias is looked up in the same table as the left. If the right key is missing
        /// from AccessPathKeyToAlias, only the right alias is looked up by table name; the left
        /// keeps its resolved alias.
        /// </summary>
        public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
        {
            if (string.IsNullOrEmpty(lhsAlias) == false)
            {
                var lhsResolved = false;
                try
                {
                    lhsAlias = fromDictionary.AccessPathKeyToAlias[lhsAlias];
                    lhsResolved = true;
                    rhsAlias = fromDictionary.AccessPathKeyToAlias[rhsAlias];
                }
                catch
                {
                    if (!lhsResolved)
                        lhsAlias = fromDictionary.TableNameToAlias[lhsAlias];
                    rhsAlias = fromDictionary.TableNameToAlias[rhsAlias];
                }
            }
        }
    }
}
