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
        /// Access-path keys are tried first and table names second. A failure on the left alias
        /// switches both lookups to TableNameToAlias; a failure on the right alias switches only the
        /// right lookup, keeping the already-resolved left alias.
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
