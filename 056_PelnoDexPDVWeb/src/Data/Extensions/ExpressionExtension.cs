/*
 * Turns LINQ expression trees into SQL column text and into debugging labels. GetMemberName is the
 * entry point used by the query builders. It resolves a lambda or member access to a property,
 * then asks GetPropertyName for the column name, which prefers a ColumnAttribute name over the
 * property name. GetPropertyInfo and GetMemberExpression do the unwrapping that this needs.
 * ParseExpression separately walks a tree into a flat list of labelled nodes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Reflection;
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Extensions;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Web.Data.Extensions
{
    internal static class ExpressionExtension
    {
        /// <summary>
        /// The cases are tried in order. A lambda whose body is a constant yields the constant's
        /// text, so () =&gt; "Codigo" gives Codigo as a raw column. A lambda calling AsDate gives
        /// CAST(column AS DATE) by resolving the call's first argument recursively. Otherwise,
        /// lambdas and member accesses resolve to their property, and a Convert node is stripped
        /// and its operand resolved. Any other node type throws NotSupportedException naming that
        /// type.
        /// </summary>
        public static string GetMemberName(this Expression expression)
        {
            if (expression is LambdaExpression lambdaExpression &&
                lambdaExpression.Body is ConstantExpression constantExpression)
            {
                return constantExpression.Value.ToString();
            }
            if (expression is LambdaExpression dateExpression &&
                dateExpression.Body is MethodCallExpression call && call.Method.Name == nameof(QueryExtension.AsDate))
            {
                return $"CAST({GetMemberName(call.Arguments[0])} AS DATE)";
            }
            switch (expression.NodeType)
            {
                case ExpressionType.Lambda:
                    return GetPropertyName(((LambdaExpression)expression).GetPropertyInfo());
                case ExpressionType.MemberAccess:
                    return GetPropertyName(((MemberExpression)expression).GetPropertyInfo());
                case ExpressionType.Convert:
                    var ce = (UnaryExpression)expression;
                    return GetMemberName(ce.Operand);
                default:
                    throw new NotSupportedException(expression.NodeType.ToString());
            }
        }

        public static string GetPropertyName(this PropertyInfo propertyInfo)
        {
            // Ignored properties yield null, and callers receive that null as the field name.
            if(propertyInfo.HasIgnoreAttribute())
                return null;
            var attr = propertyInfo.GetAttribute<ColumnAttribute>();
            
            return !String.IsNullOrEmpty(attr?.Name) ? attr.Name : propertyInfo.Name;
        }

        public static PropertyInfo GetPropertyInfo(this LambdaExpression lambdaExpression)
        {
            var memberExpression = lambdaExpression.GetMemberExpression();

            return (PropertyInfo) memberExpression.Member;
        }

        public static PropertyInfo GetPropertyInfo(this MemberExpression memberExpression)
        {
            // The member must be a property; a field access makes this cast throw
            // InvalidCastException.
            return (PropertyInfo) memberExpression.Member;
        }

        public static MemberExpression GetMemberExpression(this LambdaExpression lambdaExpression)
        {
            MemberExpression memberExpression;
            // One UnaryExpression layer is removed because x => x.Id, typed as Func<T, object>,
            // boxes a value-type property inside a Convert node. Any body that is still not a
            // member access after that makes the cast throw InvalidCastException.
            if (lambdaExpression.Body is UnaryExpression unaryExpression)
            {
                memberExpression = (MemberExpression) unaryExpression.Operand;
            }
            else
            {
                memberExpression = (MemberExpression) lambdaExpression.Body;
            }

            return memberExpression;
        }

        public static IList<string> ParseExpression(this Expression expression)
        {
            var result = new List<string>();
            return ParseExpression(expression, result);
        }

        /// <summary>
        /// Performs a pre-order walk that appends one label per node. Lambdas add their parameters
        /// and then their body. Calls add only their arguments, so an instance call's target is not
        /// visited, and member accesses do not descend further. Other node types add nothing, and
        /// their children are skipped. For x =&gt; x.Nome.Contains("a") the list is Lambda Func`2,
        /// Parameter x, Method Contains, Constant a.
        /// </summary>
        public static IList<string> ParseExpression(this Expression expression, IList<string> result)
        {
            result = result ?? new List<string>();
            
            if (expression.NodeType == ExpressionType.Lambda)
            {
                var lambdaExpression = (LambdaExpression)expression;

                result.Add("Lambda " + (lambdaExpression.Name ?? lambdaExpression.Type.Name));

                for (var i = 0; i < lambdaExpression.Parameters.Count; i++)
                {
                    ParseExpression(lambdaExpression.Parameters[i], result);
                }

                ParseExpression(lambdaExpression.Body, result);
            }
            else if (expression.NodeType == ExpressionType.Call)
            {
                var methodCallExpression = (MethodCallExpression)expression;

                result.Add("Method " + methodCallExpression.Method.Name);

                for (var i = 0; i < methodCallExpression.Arguments.Count; i++)
                {
                    ParseExpression(methodCallExpression.Arguments[i], result);
                }
            }
            else if (expression.NodeType == ExpressionType.MemberAccess)
            {
                var memberExpression = (MemberExpression)expression;

                result.Add("Property " + memberExpression.Member.Name);
            }
            else if (expression.NodeType == ExpressionType.Constant)
            {
                var constantExpression = (ConstantExpression)expression;
                result.Add($"Constant {constantExpression.Value}");
            }
            else if (expression.NodeType == ExpressionType.Parameter)
            {
                var parameterExpression = (ParameterExpression)expression;

                result.Add("Parameter " + parameterExpression.Name);
            }

            return result;
        }
    }
}
