/*
 * Turns a lambda naming an entity field, an operator and a value into one criteria expression for
 * the lookups. The field's alias and column name come from the data framework's configuration, and
 * the resulting expression is tagged with that alias and the field's access path before it is
 * returned.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;

namespace Veltatec.Win.UI.Helpers
{
    /// <summary>
    /// Criteria of the lookups built from a field lambda, an operator and a value.
    /// </summary>
    internal static class CriteriaHelper
    {
        internal static AbstractExpression Restricao(Expression<Func<object>> campo, OperatorEnum operador, object valor)
        {
            var field = Configuration.GetField(campo.GetMemberExpression()).First().Value;
            var alias = field.Alias;
            var nome = field.Name;

            // Enums are stored by their number.
            if (valor is Enum)
                valor = Convert.ChangeType(valor, Enum.GetUnderlyingType(valor.GetType()));

            AbstractExpression result;

            switch (operador)
            {
                case OperatorEnum.NOT_EQUAL:
                    // A null value becomes NOT IS NULL, because equality with NULL never matches
                    // in SQL.
                    result = Restrictions.Not(valor == null ? Restrictions.IsNull(alias, nome) : Restrictions.Eq(alias, nome, valor));
                    break;
                case OperatorEnum.GREATER:
                    result = Restrictions.Gt(alias, nome, valor);
                    break;
                case OperatorEnum.LESS:
                    result = Restrictions.Lt(alias, nome, valor);
                    break;
                case OperatorEnum.GREATER_EQUAL:
                    result = Restrictions.Ge(alias, nome, valor);
                    break;
                case OperatorEnum.LESS_EQUAL:
                    result = Restrictions.Le(alias, nome, valor);
                    break;
                case OperatorEnum.LIKE_PREFIX:
                    // Only the two LIKE cases turn the value into text; every other operator
                    // passes it as it is.
                    result = Restrictions.Like(alias, nome, Convert.ToString(valor), MatchMode.Start);
                    break;
                case OperatorEnum.LIKE_ANY:
                    result = Restrictions.Like(alias, nome, Convert.ToString(valor), MatchMode.Anywhere);
                    break;
                default:
                    // Every operator not listed above falls to equality, or to IS NULL when the
                    // value is null.
                    result = valor == null ? Restrictions.IsNull(alias, nome) : Restrictions.Eq(alias, nome, valor);
                    break;
            }

            result.Alias = alias;
            result.AccessPath = field.AccessPath;
            return result;
        }
    }
}
