using System;
using System.Linq.Expressions;
using Enum = Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Base.Utils;

namespace Veltatec.Data.Framework.Criteria
{
    /// <summary>
    /// Factory methods for criteria. A null alias leaves the column unqualified. The column name
    /// passes through the configured dialect's quoting.
    /// </summary>
    public static class Restrictions
    {

        /// <summary>
        /// Filtra sólo los registro en los que se verifica la expresión lambda suministrada
        /// </summary>
        /// <param name="expression">Expresión lambda a comprobar</param>
        public static AbstractExpression Exp(Expression<Func<bool>> expression)
        {
            // The lambda is translated by ExpressionProcessor into the same expression tree the
            // other factories build.
            return ExpressionProcessor.ProcessExpression(expression);
        }

        public static Conjunction Conjunction()
        {
            return new Conjunction();
        }

        public static Disjunction Disjunction()
        {
            return new Disjunction();
        }

        public static ConstantDifferentExpression ConstantDifferent()
        {
            return new ConstantDifferentExpression();
        }

        /// <summary>
        /// A null value produces an IS_NULL test, not an equality. A DateTime value compares
        /// through the date cast.
        /// </summary>
        public static SimpleExpression Eq(string alias, string propertyName, object value)
        {
            return new SimpleExpression(alias, propertyName, value, Enum.CriteriaOperation.EQUAL.Description());
        }

        public static AbstractExpression Not(AbstractExpression expression)
        {
            return new NotExpression(expression);
        }

        /// <summary>
        /// A null value yields an IS_NULL test here too. No date cast is applied for this or the
        /// other ordering operators.
        /// </summary>
        public static SimpleExpression Gt(string alias, string propertyName, object value)
        {
            return new SimpleExpression(alias, propertyName, value, Enum.CriteriaOperation.GREATER.Description());
        }

        public static SimpleExpression Lt(string alias, string propertyName, object value)
        {
            return new SimpleExpression(alias, propertyName, value, Enum.CriteriaOperation.LESS.Description());
        }

        public static SimpleExpression Ge(string alias, string propertyName, object value)
        {
            return new SimpleExpression(alias, propertyName, value, Enum.CriteriaOperation.GREATER_EQUAL.Description());
        }

        public static SimpleExpression Le(string alias, string propertyName, object value)
        {
            return new SimpleExpression(alias, propertyName, value, Enum.CriteriaOperation.LESS_EQUAL.Description());
        }

        /// <summary>
        /// A string argument binds to the string overload below, which builds a LikeExpression.
        /// This one is reached only for non-string values, which are formatted by DbTypeUtils.
        /// </summary>
        public static SimpleExpression Like(string alias, string propertyName, object value)
        {
            return new SimpleExpression(alias, propertyName, value, Enum.CriteriaOperation.LIKE.Description());
        }

        /// <summary>
        /// Crea una expresión de búsqueda 'Like'
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad o columna</param>
        /// <param name="value">Valor de comparación</param>
        /// <returns>Devuelve una expresión leible por una consulta SQL</returns>        
        public static AbstractExpression Like(string alias, string propertyName, string value)
        {
            // No MatchMode or escape character is given, so LikeExpression's defaults apply.
            return new LikeExpression(alias, propertyName, value);
        }

        /// <summary>
        /// Crea una expresión de búsqueda 'Like'
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad o columna</param>
        /// <param name="value">Valor de comparación</param>
        /// <param name="matchMode"> formato 'Like' que se aplica</param>
        /// <returns>Devuelve una expresión leible por una consulta SQL</returns>        
        public static AbstractExpression Like(string alias, string propertyName, string value, MatchMode matchMode)
        {
            return new LikeExpression(alias, propertyName, value, matchMode);
        }

        /// <summary>
        /// Crea una expresión de búsqueda 'Like'
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad o columna</param>
        /// <param name="value">Valor de comparación</param>
        /// <param name="escapeChar">Carácter delimitador y separador</param>
        /// <returns>Devuelve una expresión leible por una consulta SQL</returns>        
        public static AbstractExpression Like(string alias, string propertyName, string value, Nullable<char> escapeChar)
        {
            return new LikeExpression(alias, propertyName, value, escapeChar);
        }

        /// <summary>
        /// Crea una expresión de búsqueda 'Like'
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad o columna</param>
        /// <param name="value">Valor de comparación</param>
        /// <param name="matchMode">formato 'Like' que se aplica</param>
        /// <param name="escapeChar">Carácter delimitador y separador</param>
        /// <returns>Devuelve una expresión leible por una consulta SQL</returns>        
        public static AbstractExpression Like(string alias, string propertyName, string value, MatchMode matchMode, Nullable<char> escapeChar)
        {
            return new LikeExpression(alias, propertyName, value, matchMode, escapeChar);
        }

        /// <summary>
        /// Uses the NOT_LIKE operator text directly. The string overloads below negate a
        /// LikeExpression through NotExpression instead.
        /// </summary>
        public static SimpleExpression NotLike(string alias, string propertyName, object value)
        {
            return new SimpleExpression(alias, propertyName, value, Enum.CriteriaOperation.NOT_LIKE.Description());
        }

        /// <summary>
        /// Negation wraps the whole LikeExpression, so match mode and escape handling stay the same
        /// as in Like.
        /// </summary>
        public static AbstractExpression NotLike(string alias, string propertyName, string value)
        {
            return new NotExpression(new LikeExpression(alias, propertyName, value));
        }

        public static AbstractExpression NotLike(string alias, string propertyName, string value, MatchMode matchMode)
        {
            return new NotExpression(new LikeExpression(alias, propertyName, value, matchMode));
        }
        public static AbstractExpression NotLike(string alias, string propertyName, string value, Nullable<char> escapeChar)
        {
            return new NotExpression(new LikeExpression(alias, propertyName, value, escapeChar));
        }
        public static AbstractExpression NotLike(string alias, string propertyName, string value, MatchMode matchMode, Nullable<char> escapeChar)
        {
            return new NotExpression(new LikeExpression(alias, propertyName, value, matchMode, escapeChar));
        }

        public static AbstractExpression And(AbstractExpression left, AbstractExpression right)
        {
            return new AndExpression(left, right);
        }

        public static AbstractExpression Or(AbstractExpression left, AbstractExpression right)
        {
            return new OrExpression(left, right);
        }

        /// <summary>
        /// Builds a dedicated null-test expression, unlike Eq with a null value, which goes through
        /// SimpleExpression.
        /// </summary>
        public static AbstractExpression IsNull(string alias, string propertyName)
        {
            return new NullExpression(alias, propertyName);
        }

        /// <summary>
        /// Compares two columns, each qualified by its own alias. No value is formatted.
        /// </summary>
        public static AbstractExpression EqProperty(string aliasProperty, string propertyName, string otherAliasProperty, string otherPropertyName)
        {
            return new EqPropertyExpression(aliasProperty, propertyName, otherAliasProperty, otherPropertyName);
        }

        /// <summary>
        /// Overload that compares the column with a value rather than a second column.
        /// </summary>
        public static AbstractExpression EqProperty(string aliasProperty, string propertyName, object value)
        {
            return new EqPropertyExpression(aliasProperty, propertyName, value);
        }

        public static AbstractExpression GtProperty(string aliasProperty, string propertyName, string otherAliasProperty, string otherPropertyName)
        {
            return new GtPropertyExpression(aliasProperty, propertyName, otherAliasProperty, otherPropertyName);
        }

        public static AbstractExpression GeProperty(string aliasProperty, string propertyName, string otherAliasProperty, string otherPropertyName)
        {
            return new GePropertyExpression(aliasProperty, propertyName, otherAliasProperty, otherPropertyName);
        }

        public static AbstractExpression LtProperty(string aliasProperty, string propertyName, string otherAliasProperty, string otherPropertyName)
        {
            return new LtPropertyExpression(aliasProperty, propertyName, otherAliasProperty, otherPropertyName);
        }

        public static AbstractExpression LeProperty(string aliasProperty, string propertyName, string otherAliasProperty, string otherPropertyName)
        {
            return new LePropertyExpression(aliasProperty, propertyName, otherAliasProperty, otherPropertyName);
        }

        /// <summary>
        /// The list is passed through as given. Empty or null arrays are handled, if at all, by
        /// InExpression.
        /// </summary>
        public static InExpression In(string alias, string propertyName, object[] parametros)
        {
            return new InExpression(alias, propertyName, parametros);
        }

        /// <summary>
        /// The negation wraps the complete IN expression.
        /// </summary>
        public static NotExpression NotIn(string alias, string propertyName, object[] parametros)
        {
            return new NotExpression(new InExpression(alias, propertyName, parametros));
        }

        /// <summary>
        /// Tests a fixed value, not a column, for membership in the sub-query's results.
        /// </summary>
        public static InSubSelectExpression IsValueInSubSelect(object value, QueryCommand query)
        {
            return new InSubSelectExpression(value, query);
        }

        public static InSubSelectExpression InSubSelect(string alias, string propertyName, QueryCommand query)
        {
            return new InSubSelectExpression(alias, propertyName, query);
        }

        /// <summary>
        /// The negation wraps the complete IN sub-select.
        /// </summary>
        public static NotExpression NotInSubSelect(string alias, string propertyName, QueryCommand query)
        {
            return new NotExpression(new InSubSelectExpression(alias, propertyName, query));
        }

        /// <summary>
        /// Crea una expresión de búsqueda 'Between' (Entre)
        /// </summary>
        /// <param name="alias">Alias de la tabla</param>
        /// <param name="propertyName">Nombre de la propiedad o columna</param>
        /// <param name="valueLow">Valor a evaluar</param>
        /// <param name="valueHigh">Valor a evaluar</param>
        /// <returns>Devuelve una expresión leible por una consulta SQL</returns>
        public static BetweenExpression Between(string alias, string propertyName, object valueLow, object valueHigh)
        {
            // Argument order is low bound, then high bound.
            return new BetweenExpression(alias, propertyName, valueLow, valueHigh);
        }

    }
}
