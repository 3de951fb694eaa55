/*
 * Helpers that build a Fields collection of column-to-alias pairs, which Query<T> renders as its
 * select list. Pairs come from dictionaries, key/value pairs, tuples or property lambdas. ToTuple
 * turns each lambda into the column name from GetPropertyName plus the property's own Name as
 * alias. Each helper adds to the Fields it creates or receives and returns it, so calls can chain.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Model.Extensions;
using PelnoDex.PDV.Web.Data.Extensions;
using Veltatec.Base;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Web.Data
{
    public static class FiedsExtension
    {
        public static Fields New()
        {
            return new Fields();
        }

        /// <summary>
        /// Keys become fields and values become aliases, added in the dictionary's enumeration
        /// order.
        /// </summary>
        public static Fields From(this IDictionary<string, string> dict)
        {
            var fields = New();
            foreach (var kvp in dict)
            {
                fields.Add(kvp.Key, kvp.Value);
            }

            return fields;
        }

        public static Fields From(params KeyValuePair<string, string>[] keyValuePairs)
        {
            var fields = New();
            foreach (var kvp in keyValuePairs)
            {
                fields.Add(kvp.Key, kvp.Value);
            }

            return fields;
        }

        public static Fields From(params (string Field, string Alias)[] tuples)
        {
            var fields = New();
            foreach (var t in tuples)
            {
                var field = t.Field;
                var alias = t.Alias;
                fields.Add(field, alias);
            }

            return fields;
        }

        /// <summary>
        /// These lambdas take no parameter, as in () =&gt; item.Nome, so they read a property
        /// through a captured instance.
        /// </summary>
        public static Fields From(params Expression<Func<object>>[] expressions)
        {
            var fields = New();
            foreach (var expression in expressions)
            {
                fields.Add(ToTuple(expression));
            }

            return fields;
        }

        /// <summary>
        /// Works on any string dictionary. For a property with the ignore attribute nothing is
        /// added and the plain property name is returned. Otherwise the field/alias pair goes in
        /// through AddOverride and the alias is returned, so the caller can refer to the column by
        /// it.
        /// </summary>
        public static string Add(this IDictionary<string, string> dict, Expression<Func<object>> expression)
        {
            var pi = expression.GetPropertyInfo();
            if (pi.HasIgnoreAttribute())
            {
                return pi.Name;
            }

            var field = pi.GetPropertyName();
            var alias = pi.Name;
            dict.AddOverride(field, alias);
            return alias;
        }

        public static Fields Add<T>(this Fields fields, params Expression<Func<T>>[] expressions)
        {
            foreach (var expression in expressions)
            {
                fields.Add(ToTuple(expression));
            }

            return fields;
        }

        /// <summary>
        /// Parameter lambdas such as x =&gt; x.Nome name a property of the entity type without
        /// needing an instance.
        /// </summary>
        public static Fields Add<T>(this Fields fields, params Expression<Func<T, object>>[] expressions) where T : IEntity
        {
            foreach (var expression in expressions)
            {
                fields.Add(ToTuple(expression));
            }

            return fields;
        }

        /// <summary>
        /// An ignored property yields (null, null) rather than being skipped, and each caller
        /// passes that tuple to Fields.Add unchanged.
        /// </summary>
        private static (string field, string alias) ToTuple(LambdaExpression lambdaExpression)
        {
            var propertyInfo = lambdaExpression.GetPropertyInfo();

            if (propertyInfo.HasIgnoreAttribute())
            {
                return (null, null);
            }

            var field = propertyInfo.GetPropertyName();
            var alias = propertyInfo.Name;
            return (field, alias);
        }
    }
}
