using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Criteria
{
    /// <summary>
    /// Funcões de extensão das expressões para uso em consultas por projeções
    /// </summary>
    public static class RestrictionExtensions
    {
        #region Construtores de expressões
        /// <summary>
        /// Permite associar uma variável local a expressão
        /// </summary>
        public static object Value(this object projection)
        {
            // This is the only marker that runs directly. It returns its argument so that a local
            // value can stand inside an expression.
            return projection;
        }
        /// <summary>
        /// Permite adicionar uma função length a uma propriedade no banco
        /// </summary>
        public static int Length(this object projection)
        {
            // Every marker below exists only to be recognized in an expression tree and turned
            // into a restriction; invoking it at run time throws.
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se a projeção é nula
        /// </summary>
        /// <param name="projection"></param>
        /// <returns></returns>
        public static bool IsNull(this object projection)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma projeção a um valor com tolerância
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <returns></returns>
        public static bool IsLike(this object projection, object comparison)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor com tolerância
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <returns></returns>
        public static bool IsLike(this string projection, string comparison)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor com tolerância e opção de match mode
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <param name="matchMode"></param>
        /// <returns></returns>
        public static bool IsLike(this string projection, string comparison, MatchMode matchMode)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor com tolerância e opção de match mode
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <param name="matchMode"></param>
        /// <returns></returns>
        public static bool IsLike(this string projection, object comparison, MatchMode matchMode)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor com tolerância, opção de match mode e caractere reservado
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <param name="matchMode"></param>
        /// <param name="escapeChar"></param>
        /// <returns></returns>
        public static bool IsLike(this string projection, string comparison, MatchMode matchMode, char? escapeChar)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade a um valor com tolerância e opção de match mode
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <param name="matchMode"></param>
        /// <returns></returns>
        public static bool IsLike<T>(T projection, object comparison, MatchMode matchMode)
        {
            // This overload is not an extension method, so it is called as
            // RestrictionExtensions.IsLike(x, value, mode).
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma projeção a um valor sem tolerância
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <returns></returns>
        public static bool IsNotLike(this object projection, object comparison)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor sem tolerância
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <returns></returns>
        public static bool IsNotLike(this string projection, string comparison)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor sem tolerância
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <param name="matchMode"></param>
        /// <returns></returns>
        public static bool IsNotLike(this string projection, string comparison, MatchMode matchMode)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor sem tolerância e opção de match mode
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <param name="matchMode"></param>
        /// <returns></returns>
        public static bool IsNotLike(this string projection, object comparison, MatchMode matchMode)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor sem tolerância, opção de match mode e caractere reservado
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <param name="matchMode"></param>
        /// <param name="escapeChar"></param>
        /// <returns></returns>
        public static bool IsNotLike(this string projection, string comparison, MatchMode matchMode, char? escapeChar)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade a um valor sem tolerância e opção de match mode
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <param name="matchMode"></param>
        /// <returns></returns>
        public static bool IsNotLike<T>(T projection, object comparison, MatchMode matchMode)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor com tolerância e caixa insensível
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <returns></returns>
        public static bool IsInsensitiveLike(this string projection, string comparison)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade string a um valor com tolerância e caixa insensível e opção de match mode
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="comparison"></param>
        /// <param name="matchMode"></param>
        /// <returns></returns>
        public static bool IsInsensitiveLike(this string projection, string comparison, MatchMode matchMode)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite excluir argumentos em uma projeção
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <param name="parametros"></param>
        /// <returns></returns>
        public static bool NotIn<T>(T id, params object[] parametros)
        {
            // The values go through params object[], so one array argument ends up nested, which
            // ProcessNotIn unwraps.
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite inserir argumentos em uma projeção
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <param name="parametros"></param>
        /// <returns></returns>
        public static bool In<T>(T id, params object[] parametros)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite lançar uma subconsulta autocontida
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static bool NotInSubSelect<T>(T id, QueryCommand query)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite lançar uma subconsulta autocontida
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static bool InSubSelect<T>(T id, QueryCommand query)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Verifica se o valor está contido em uma subquery
        /// </summary>
        /// <param name="id"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static bool IsValueInSubSelect(this object id, QueryCommand query)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar uma propriedade entre dois intervalos de valores
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="projection"></param>
        /// <param name="lo"></param>
        /// <param name="hi"></param>
        /// <returns></returns>
        public static bool Between<T>(T projection, T lo, T hi)
        {
            // lo and hi share T with the property; a differing property type shows up as a Convert
            // node, which ProcessBetween handles.
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Compara uma propriedade com um valor de um select de expression com valor DateTime incluindo a hora
        /// </summary>
        /// <param name="expressions"></param>
        /// <returns></returns>
        public static bool CompareDateTime(object expressions)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se duas propriedades possuem o mesmo valor
        /// </summary>
        /// <param name="leftQuery"></param>
        /// <param name="leftAliasProperty"></param>
        /// <param name="rightQuery"></param>
        /// <param name="leftProperty"></param>
        /// <param name="rightAliasProperty"></param>
        /// <param name="rightProperty"></param>
        /// <returns></returns>
        public static bool EqProperty(this QueryCommand leftQuery, object leftAliasProperty, object leftProperty, QueryCommand rightQuery, object rightAliasProperty, object rightProperty)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se duas propriedades possuem o mesmo valor
        /// </summary>
        /// <param name="leftQuery"></param>
        /// <param name="leftAliasProperty"></param>
        /// <param name="rightQuery"></param>
        /// <param name="leftProperty"></param>
        /// <param name="rightAliasProperty"></param>
        /// <param name="rightProperty"></param>
        /// <returns></returns>
        public static bool EqProperty(this QueryCommand leftQuery, object leftAliasProperty, object leftProperty, QueryCommand rightQuery, string rightAliasProperty, object rightProperty)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se duas propriedades possuem o mesmo valor
        /// </summary>
        /// <param name="leftQuery"></param>
        /// <param name="leftAliasProperty"></param>
        /// <param name="rightQuery"></param>
        /// <param name="leftProperty"></param>
        /// <param name="rightAliasProperty"></param>
        /// <param name="rightProperty"></param>
        /// <returns></returns>
        public static bool EqProperty(this QueryCommand leftQuery, object leftAliasProperty, string leftProperty, QueryCommand rightQuery, string rightAliasProperty, object rightProperty)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se duas propriedades possuem o mesmo valor
        /// </summary>
        /// <param name="leftQuery"></param>
        /// <param name="leftAliasProperty"></param>
        /// <param name="rightQuery"></param>
        /// <param name="leftProperty"></param>
        /// <param name="rightAliasProperty"></param>
        /// <param name="rightProperty"></param>
        /// <returns></returns>
        public static bool EqProperty(this QueryCommand leftQuery, string leftAliasProperty, string leftProperty, QueryCommand rightQuery, string rightAliasProperty, string rightProperty)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se duas propriedades possuem o mesmo valor
        /// </summary>
        /// <param name="leftQuery"></param>
        /// <param name="leftProperty"></param>
        /// <param name="rightQuery"></param>
        /// <param name="rightProperty"></param>
        /// <returns></returns>
        public static bool EqProperty(this QueryCommand leftQuery, object leftProperty, QueryCommand rightQuery, object rightProperty)
        {
            // With four arguments, ProcessEqProperty takes the path without alias properties.
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se duas propriedades possuem o mesmo valor
        /// </summary>
        /// <param name="leftQuery"></param>
        /// <param name="leftAliasProperty"></param>
        /// <param name="leftProperty"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool EqProperty(this QueryCommand leftQuery, object leftAliasProperty, object leftProperty, object value)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se uma propriedade é maior que uma outra propriedade
        /// </summary>
        /// <param name="leftProperty"></param>
        /// <param name="rightProperty"></param>
        /// <returns></returns>
        public static bool GtProperty(this object leftProperty, object rightProperty)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se uma propriedade é maior ou igual que uma outra propriedade
        /// </summary>
        /// <param name="leftProperty"></param>
        /// <param name="rightProperty"></param>
        /// <returns></returns>
        public static bool GeProperty(object leftProperty, object rightProperty)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se uma propriedade é menor que uma outra propriedade
        /// </summary>
        /// <param name="leftProperty"></param>
        /// <param name="rightProperty"></param>
        /// <returns></returns>
        public static bool LtProperty(object leftProperty, object rightProperty)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        /// <summary>
        /// Permite comparar se uma propriedade é menor ou igual que uma outra propriedade
        /// </summary>
        /// <param name="leftProperty"></param>
        /// <param name="rightProperty"></param>
        /// <returns></returns>
        public static bool LeProperty(object leftProperty, object rightProperty)
        {
            throw new Exception("Not to be used directly - use inside QueryOver expression");
        }
        #endregion

        #region Construtores de restrições
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessIsNull(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;
            // Only the first mapping returned for the member is used. IsNull takes the dictionary
            // key as the column name, while the Like builders use Value.Name.
            var field = Configuration.GetField(argumentMemberExpression).First();
            return Restrictions.IsNull(field.Value.Alias, field.Key);
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessIsLike(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;
            // FindValue evaluates the comparison argument, which can be a captured variable, and
            // the match mode and escape character are likewise read in the overloads below.
            var argumentValue = methodCallExpression.Arguments[1].FindValue();
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.Like(field.Alias, field.Name, argumentValue);
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessIsLikeMatchMode(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;
            // The string cast holds for the string overload; the object overload also routes here
            // only if its value is a string at run time.
            var argumentValue = (string)methodCallExpression.Arguments[1].FindValue();
            var argumentMatchMode = (MatchMode)methodCallExpression.Arguments[2].FindValue();
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.Like(field.Alias, field.Name, argumentValue, argumentMatchMode);
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessIsLikeMatchModeEscapeChar(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;
            var argumentValue = (string)methodCallExpression.Arguments[1].FindValue();
            var argumentMatchMode = (MatchMode)methodCallExpression.Arguments[2].FindValue();
            // The escape character may be null, which is why the cast is to char?.
            var argumentEscapeChar = (char?)methodCallExpression.Arguments[3].FindValue();
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.Like(field.Alias, field.Name, argumentValue, argumentMatchMode, argumentEscapeChar);
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessIsNotLike(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;
            var argumentValue = methodCallExpression.Arguments[1].FindValue();
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.NotLike(field.Alias, field.Name, argumentValue);
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessIsNotLikeMatchMode(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;
            var argumentValue = (string)methodCallExpression.Arguments[1].FindValue();
            var argumentMatchMode = (MatchMode)methodCallExpression.Arguments[2].FindValue();
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.NotLike(field.Alias, field.Name, argumentValue, argumentMatchMode);
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessIsNotLikeMatchModeEscapeChar(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;
            var argumentValue = (string)methodCallExpression.Arguments[1].FindValue();
            var argumentMatchMode = (MatchMode)methodCallExpression.Arguments[2].FindValue();
            var argumentEscapeChar = (char?)methodCallExpression.Arguments[3].FindValue();
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.NotLike(field.Alias, field.Name, argumentValue, argumentMatchMode, argumentEscapeChar);
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessBetween(MethodCallExpression methodCallExpression)
        {
            MemberExpression argumentMemberExpression;
            // An argument whose type differs from T reaches the expression tree wrapped in a
            // Convert node, so the direct cast fails and the member is taken from the unary
            // operand instead.
            try
            {
                argumentMemberExpression = (MemberExpression)methodCallExpression.Arguments[0];
            }
            catch
            {
                // This path expects a Convert node whose operand is a member access; any other
                // shape throws from the cast here.
                var argumentUnaryExpression = (UnaryExpression)methodCallExpression.Arguments[0];
                argumentMemberExpression = (MemberExpression)argumentUnaryExpression.Operand;
            }

            var argumentLo = methodCallExpression.Arguments[1].FindValue();
            var argumentHi = methodCallExpression.Arguments[2].FindValue();
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.Between(field.Alias, field.Name, argumentLo, argumentHi);
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessCompareDateTime(MethodCallExpression methodCallExpression)
        {
            // The argument is boxed to object by the marker's signature, so it arrives as a
            // UnaryExpression.
            var argumentSelect = methodCallExpression.Arguments[0] as UnaryExpression;
            // The select expression is processed as an ordinary restriction and then flagged, so
            // that the comparison keeps the time part of the DateTime.
            var instruction = ExpressionProcessor.ProcessExpression(argumentSelect);
            instruction.IsCompareDateTime = true;
            return instruction;
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessIn(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;
            var argumentValues = (Array)methodCallExpression.Arguments[1].FindValue();
            // Segundo parametro pode ser new []
            if (argumentValues.GetValue(0) is Array)
                argumentValues = (Array)argumentValues.GetValue(0);
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.In(field.Alias, field.Name, argumentValues.Cast<object>().ToArray());
        }
        /// <summary>
        /// Construtor de restrição para as projeções
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessNotIn(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;
            var argumentValues = (Array)methodCallExpression.Arguments[1].FindValue();
            // Segundo parametro pode ser new []
            if (argumentValues.GetValue(0) is Array)
                argumentValues = (Array)argumentValues.GetValue(0);
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.NotIn(field.Alias, field.Name, argumentValues.Cast<object>().ToArray());
        }
        /// <summary>
        /// Construtor de restrição para as consultas de subselect
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessIsValueInSubSelect(MethodCallExpression methodCallExpression)
        {
            // The left operand is a value, not a column, so no field lookup is made.
            var argumentValue = methodCallExpression.Arguments[0].FindValue();
            // The subquery is evaluated to an actual QueryCommand instance; it is not translated
            // from the tree.
            var queryCommand = (QueryCommand)methodCallExpression.Arguments[1].FindValue();
            return Restrictions.IsValueInSubSelect(argumentValue, queryCommand);
        }
        /// <summary>
        /// Construtor de restrição para as consultas de subselect
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessInSubSelect(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;

            // The subquery argument must evaluate to a QueryCommand, or the cast throws.
            var queryCommand = (QueryCommand)methodCallExpression.Arguments[1].FindValue();
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.InSubSelect(field.Alias, field.Name, queryCommand);
        }
        /// <summary>
        /// Construtor de restrição para as consultas de subselect
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessNotInSubSelect(MethodCallExpression methodCallExpression)
        {
            var argumentMemberExpression = methodCallExpression.Arguments[0] as MemberExpression;

            var queryCommand = (QueryCommand)methodCallExpression.Arguments[1].FindValue();
            var field = Configuration.GetField(argumentMemberExpression).First().Value;
            return Restrictions.NotInSubSelect(field.Alias, field.Name, queryCommand);
        }
        /// <summary>
        /// Construtor de restrição para igualar duas propriedades
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessEqProperty(MethodCallExpression methodCallExpression)
        {
            try
            {
                string leftAlias, rightAlias;
                QueryCommand leftQuery, rightQuery;
                MemberExpression leftMemberExpression, rightMemberExpression;
                FieldValueItem leftField, rightField;

                // Verificar se tem a querie e aliasProperty na chamada por expressão
                if (methodCallExpression.Arguments.Count == 4)
                {
                    leftQuery = (QueryCommand)methodCallExpression.Arguments[0].FindValue();
                    leftMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[1]).Operand as MemberExpression;
                    rightQuery = (QueryCommand)methodCallExpression.Arguments[2].FindValue();
                    rightMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[3]).Operand as MemberExpression;

                    leftField = Configuration.GetField(leftMemberExpression).First().Value;
                    rightField = Configuration.GetField(rightMemberExpression).First().Value;

                    // With four arguments there is no alias property, so the field's own Alias is
                    // used as the key into the query's access-path map; a field whose path was
                    // never joined in that query makes the indexer throw.
                    leftAlias = leftQuery.TableAliases.AccessPathKeyToAlias[leftField.Alias];
                    rightAlias = rightQuery.TableAliases.AccessPathKeyToAlias[rightField.Alias];
                }
                else
                {
                    leftQuery = (QueryCommand)methodCallExpression.Arguments[0].FindValue();
                    var leftAliasProperty = methodCallExpression.Arguments[1] as MemberExpression;
                    // A string-typed parameter receives a string member without a Convert node,
                    // while an object parameter boxes it, so both shapes are accepted.
                    if ((methodCallExpression.Arguments[2]) is MemberExpression)
                        leftMemberExpression = methodCallExpression.Arguments[2] as MemberExpression;
                    else
                        leftMemberExpression = (MemberExpression)((UnaryExpression)methodCallExpression.Arguments[2]).Operand;
                    rightQuery = (QueryCommand)methodCallExpression.Arguments[3].FindValue();
                    var rightAliasProperty = methodCallExpression.Arguments[4] as MemberExpression;
                    // The right property is handled the same way as the left one, either bare or
                    // boxed.
                    if ((methodCallExpression.Arguments[5]) is MemberExpression)
                        rightMemberExpression = methodCallExpression.Arguments[5] as MemberExpression;
                    else
                        rightMemberExpression = (MemberExpression)((UnaryExpression)methodCallExpression.Arguments[5]).Operand;

                    leftField = Configuration.GetField(leftMemberExpression).First().Value;
                    rightField = Configuration.GetField(rightMemberExpression).First().Value;

                    // An alias argument that is a property selects the joined table reached
                    // through that property; any other member, such as a captured local or a
                    // field, falls back to the query's main table alias.
                    if (leftAliasProperty.Member is PropertyInfo)
                    {
                        var leftAliasField = Configuration.GetField(leftAliasProperty).First().Value;
                        leftAlias = leftQuery.TableAliases.AccessPathKeyToAlias[leftAliasField.Alias];
                    }
                    else
                        leftAlias = leftQuery.TableAliases.MainTableAlias.Alias;

                    if (rightAliasProperty.Member is PropertyInfo)
                    {
                        var rightAliasField = Configuration.GetField(rightAliasProperty).First().Value;
                        rightAlias = rightQuery.TableAliases.AccessPathKeyToAlias[rightAliasField.Alias];
                    }
                    else
                        rightAlias = rightQuery.TableAliases.MainTableAlias.Alias;
                }

                // The cast holds because the caller relies on EqProperty returning a
                // PropertyExpression. The table types are recorded so that rendering can relate
                // each alias to its entity.
                var instruction = (PropertyExpression)Restrictions.EqProperty(leftAlias, leftField.Name, rightAlias, rightField.Name);
                instruction.LeftType = leftField.Column.Table.Type;
                instruction.RightType = rightField.Column.Table.Type;
                return instruction;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Construtor de restrição para igualar duas propriedades com caminhos pré-estabelecidos
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessEqPropertyAccessPath(MethodCallExpression methodCallExpression)
        {
            try
            {
                // The separator comes from the universal dialect so that rebuilt paths use the
                // same delimiter as the keys stored in TableAliases.
                var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;

                var leftQuery = (QueryCommand)methodCallExpression.Arguments[0].FindValue();
                var leftDeclaringPath = (string)methodCallExpression.Arguments[1].FindValue();
                var leftAccessPath = (string)methodCallExpression.Arguments[2].FindValue();
                leftDeclaringPath = ManagedEntityUtils.ParseDeclaringPath(leftDeclaringPath);
                // The first segment of the parsed access path is dropped and the remaining
                // segments are joined with the dialect's internal alias separator after the
                // declaring path. For example, a declaring path D and segments Root, Address, City
                // give D, Address and City joined by the separator. Aggregate throws when only one
                // segment is present, so the path must hold at least two.
                var newLeftAccessPath = leftDeclaringPath + delimiter + ManagedEntityUtils.ParseAccessPath(leftAccessPath).Skip(1).Aggregate((x, y) => x + delimiter + y);

                // The alias is looked up by the rebuilt path, while the field itself is resolved
                // from the unmodified access path, so the two must name the same property.
                var leftAlias = leftQuery.TableAliases.FindAlias(newLeftAccessPath);
                var leftField = Configuration.GetField(leftAccessPath).First().Value;


                var rightQuery = (QueryCommand)methodCallExpression.Arguments[3].FindValue();
                var rightDeclaringPath = (string)methodCallExpression.Arguments[4].FindValue();
                var rightAccessPath = (string)methodCallExpression.Arguments[5].FindValue();
                rightDeclaringPath = ManagedEntityUtils.ParseDeclaringPath(rightDeclaringPath);
                // The right side is rebuilt the same way as the left, and it also needs at least
                // two segments in the access path.
                var newRightAccessPath = rightDeclaringPath + delimiter + ManagedEntityUtils.ParseAccessPath(rightAccessPath).Skip(1).Aggregate((x, y) => x + delimiter + y);

                var rightAlias = rightQuery.TableAliases.FindAlias(newRightAccessPath);
                var rightField = Configuration.GetField(rightAccessPath).First().Value;


                var instruction = (PropertyExpression)Restrictions.EqProperty(leftAlias, leftField.Name, rightAlias, rightField.Name);
                instruction.LeftType = leftField.Column.Table.Type;
                instruction.RightType = rightField.Column.Table.Type;
                return instruction;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Construtor de restrição para igualar uma propriedade com outra e caminho pré-estabelecido na segunda propriedade
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessEqPropertyDynamic(MethodCallExpression methodCallExpression)
        {
            try
            {
                var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;

                var leftQuery = (QueryCommand)methodCallExpression.Arguments[0].FindValue();
                var leftMemberExpression = methodCallExpression.Arguments[1] as MemberExpression;
                // The right property is boxed to object, so its member access lies inside a
                // Convert node.
                var rightMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[2]).Operand as MemberExpression;
                var rightField = Configuration.GetField(rightMemberExpression).First().Value;

                string leftAlias;
                if (leftMemberExpression.Member is PropertyInfo)
                {
                    var leftField = Configuration.GetField(leftMemberExpression).First().Value;
                    leftAlias = leftQuery.TableAliases.AccessPathKeyToAlias[leftField.Alias];
                }
                else
                    leftAlias = leftQuery.TableAliases.MainTableAlias.Alias;


                var rightQuery = (QueryCommand)methodCallExpression.Arguments[3].FindValue();
                var rightDeclaringPath = (string)methodCallExpression.Arguments[4].FindValue();
                // This argument is also boxed, so the member is read from the unary operand.
                var rightExpression = ((UnaryExpression)methodCallExpression.Arguments[5]).Operand as MemberExpression;
                var rightExpressionField = Configuration.GetField(rightExpression).First().Value;
                // The fully qualified path is taken from the member expression itself rather than
                // passed in as a string, and is then rebased onto the declaring path below.
                var rightFullQualifiedAccessPath = ExpressionProcessor.GetFullQualifiedAccessPath(rightExpression);
                rightDeclaringPath = ManagedEntityUtils.ParseDeclaringPath(rightDeclaringPath);
                // As in the other access-path builders, the root segment is skipped and Aggregate
                // needs at least one remaining segment.
                var rightAccessPath = rightDeclaringPath + delimiter + ManagedEntityUtils.ParseAccessPath(rightFullQualifiedAccessPath).Skip(1).Aggregate((x, y) => x + delimiter + y);
                
                var rightAlias = rightQuery.TableAliases.FindAlias(rightAccessPath);


                // The column on the left side comes from rightField, the field read from the third
                // argument, while leftAlias only supplies the table alias. The types assigned
                // below follow the same pairing.
                var instruction = (PropertyExpression)Restrictions.EqProperty(leftAlias, rightField.Name, rightAlias, rightExpressionField.Name);
                instruction.LeftType = rightField.Column.Table.Type;
                instruction.RightType = rightExpressionField.Column.Table.Type;
                return instruction;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Construtor de restrição para igualar uma propriedade com outra e caminho pré-estabelecido na segunda propriedade
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessEqPropertyDynamicAccessPath(MethodCallExpression methodCallExpression)
        {
            try
            {
                var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;

                var leftQuery = (QueryCommand)methodCallExpression.Arguments[0].FindValue();
                var leftMemberExpression = methodCallExpression.Arguments[1] as MemberExpression;
                var leftPropertyName = (string)methodCallExpression.Arguments[2].FindValue();

                string leftAlias;
                if (leftMemberExpression.Member is PropertyInfo)
                {
                    var leftField = Configuration.GetField(leftMemberExpression).First().Value;
                    leftAlias = leftQuery.TableAliases.AccessPathKeyToAlias[leftField.Alias];
                }
                else
                    leftAlias = leftQuery.TableAliases.MainTableAlias.Alias;


                var rightQuery = (QueryCommand)methodCallExpression.Arguments[3].FindValue();
                var rightDeclaringPath = (string)methodCallExpression.Arguments[4].FindValue();
                var rightMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[5]).Operand as MemberExpression;
                var rightField = Configuration.GetField(rightMemberExpression).First().Value;
                rightDeclaringPath = ManagedEntityUtils.ParseDeclaringPath(rightDeclaringPath);
                // The right alias is found through a path built from the declaring path and the
                // member's qualified path minus its root segment, so that it matches the key under
                // which the join was registered.
                var newRightAccessPath = rightDeclaringPath + delimiter + ManagedEntityUtils.ParseAccessPath(ExpressionProcessor.GetFullQualifiedAccessPath(rightMemberExpression)).Skip(1).Aggregate((x, y) => x + delimiter + y);
                var rightAlias = rightQuery.TableAliases.FindAlias(newRightAccessPath);


                // The left column is the raw property name string passed in, so it is used without
                // any mapping through Configuration. Both types are taken from the right field's
                // table.
                var instruction = (PropertyExpression)Restrictions.EqProperty(leftAlias, leftPropertyName, rightAlias, rightField.Name);
                instruction.LeftType = rightField.Column.Table.Type;
                instruction.RightType = rightField.Column.Table.Type;
                return instruction;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Construtor de restrição para igualar a propriedade a um valor
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessEqDynamic(MethodCallExpression methodCallExpression)
        {
            try
            {
                var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;

                var leftQuery = (QueryCommand)methodCallExpression.Arguments[0].FindValue();
                var leftMemberExpression = methodCallExpression.Arguments[1] as MemberExpression;
                var rightMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[2]).Operand as MemberExpression;
                var rightField = Configuration.GetField(rightMemberExpression).First().Value;

                string leftAlias;
                if (leftMemberExpression.Member is PropertyInfo)
                {
                    var leftField = Configuration.GetField(leftMemberExpression).First().Value;
                    leftAlias = leftQuery.TableAliases.AccessPathKeyToAlias[leftField.Alias];
                }
                else
                    leftAlias = leftQuery.TableAliases.MainTableAlias.Alias;


                var value = methodCallExpression.Arguments[3].FindValue();
                // This compares the column against a literal value rather than another column, so
                // only LeftType is set.
                var instruction = (PropertyExpression)Restrictions.EqProperty(leftAlias, rightField.Name, value);
                instruction.LeftType = rightField.Column.Table.Type;
                return instruction;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Construtor de restrição para comparar se uma propriedade é maior que outra propriedade
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessGtProperty(MethodCallExpression methodCallExpression)
        {
            try
            {
                // Both property arguments are object parameters, so each member access sits inside
                // a Convert node. The comparison uses table names rather than query aliases.
                var leftMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[0]).Operand as MemberExpression;
                var leftField = Configuration.GetField(leftMemberExpression).First().Value;

                var rightMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[1]).Operand as MemberExpression;
                var rightField = Configuration.GetField(rightMemberExpression).First().Value;

                return Restrictions.GtProperty(leftField.Column.Table.Name, leftField.Name, rightField.Column.Table.Name, rightField.Name);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Construtor de restrição para comparar se uma propriedade é maior ou igual a outra propriedade
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessGeProperty(MethodCallExpression methodCallExpression)
        {
            try
            {
                // The properties are unwrapped and table names are used, as in ProcessGtProperty.
                var leftMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[0]).Operand as MemberExpression;
                var leftField = Configuration.GetField(leftMemberExpression).First().Value;

                var rightMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[1]).Operand as MemberExpression;
                var rightField = Configuration.GetField(rightMemberExpression).First().Value;

                return Restrictions.GeProperty(leftField.Column.Table.Name, leftField.Name, rightField.Column.Table.Name, rightField.Name);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Construtor de restrição para comparar se uma propriedade é menor que outra propriedade
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessLtProperty(MethodCallExpression methodCallExpression)
        {
            try
            {
                // The properties are unwrapped and table names are used, as in ProcessGtProperty.
                var leftMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[0]).Operand as MemberExpression;
                var leftField = Configuration.GetField(leftMemberExpression).First().Value;

                var rightMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[1]).Operand as MemberExpression;
                var rightField = Configuration.GetField(rightMemberExpression).First().Value;

                return Restrictions.LtProperty(leftField.Column.Table.Name, leftField.Name, rightField.Column.Table.Name, rightField.Name);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Construtor de restrição para comparar se uma propriedade é menor ou igual a outra propriedade
        /// </summary>
        /// <param name="methodCallExpression"></param>
        /// <returns></returns>
        public static AbstractExpression ProcessLeProperty(MethodCallExpression methodCallExpression)
        {
            try
            {
                // The properties are unwrapped and table names are used, as in ProcessGtProperty.
                var leftMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[0]).Operand as MemberExpression;
                var leftField = Configuration.GetField(leftMemberExpression).First().Value;

                var rightMemberExpression = ((UnaryExpression)methodCallExpression.Arguments[1]).Operand as MemberExpression;
                var rightField = Configuration.GetField(rightMemberExpression).First().Value;

                return Restrictions.LeProperty(leftField.Column.Table.Name, leftField.Name, rightField.Column.Table.Name, rightField.Name);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
