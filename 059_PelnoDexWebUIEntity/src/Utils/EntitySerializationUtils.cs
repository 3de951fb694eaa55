/*
 * Turns an entity into a nested ExpandoObject for a PEntitySearchField, keeping only the property
 * paths the caller asks for. The expression overload turns each lambda into a full access path
 * plus its sequence of incremental prefixes, then hands them to the dictionary overload. That
 * overload walks each sequence against the entity, nesting a child object for each entity-typed
 * property and storing the first plain value it reaches. DefaultId and DefaultText are added at
 * the end, and EntitySerializeJSON turns the result into a JSON string.
 */
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Web.UI.Entity.Utils
{
    public static class EntitySerializationUtils
    {
        public static dynamic EntitySerialize(
            this PEntitySearchField textField,
            IEntity entity,
            IEnumerable<Expression<Func<object>>> expressions)
        {
            var columnDictionary = new Dictionary<string, ColumnAccessPath>();

            foreach (var expression in expressions)
            {
                var accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
                var accessPathSequantial = ManagedEntityUtils.ParseAccessPathIncremental(accessPath);

                var columnAccessPath = new ColumnAccessPath { AccessPath = accessPath, AccessPathSequential = accessPathSequantial };

                // Add throws if two expressions resolve to the same access path.
                columnDictionary.Add(accessPath, columnAccessPath);
            }

            return textField.EntitySerialize(entity, columnDictionary);
        }

        public static dynamic EntitySerialize(
            this PEntitySearchField textField,
            IEntity entity,
            Dictionary<string, ColumnAccessPath> columnDictionary)
        {
            if (entity == null)
            {
                // A null entity gives null, not an empty object.
                return null;
            }

            dynamic json = new ExpandoObject();

            foreach (var column in columnDictionary.Values)
            {
                dynamic jsonAux = json;

                // The walk starts at the second prefix. Each step reads its value from the root
                // entity using the whole prefix, and jsonAux tracks how deep the output is nested.
                foreach (var p in column.AccessPathSequential.Skip(1))
                {
                    var columnAttribute = ManagedEntityUtils.GetColumnAttribute(p);
                    var property = ManagedEntityUtils.GetPropertyValue((IManagedEntity)entity, p);

                    if (property == null)
                    {
                        // A null value ends this column. Child objects already created stay in
                        // place, so the JSON holds only the part of the path that was reached.
                        break;
                    }

                    var keyValuePairs = ((IDictionary<string, object>)jsonAux);

                    if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
                    {
                        /* Caso não seja um tipo básico (decimal, datetime, boolean, etc) e seja uma outra 
                         * classe que herde de Entity, ela será objeto filho do objeto atual */
                        var propertyName = columnAttribute.Property.Name;

                        // Paths sharing a prefix reuse one child, so A.B and A.C both end up under
                        // a single A object.
                        if (!keyValuePairs.ContainsKey(propertyName))
                        {
                            jsonAux = new ExpandoObject();
                            keyValuePairs.Add(propertyName, jsonAux);
                        }
                        else
                        {
                            jsonAux = keyValuePairs[propertyName];
                        }
                    }
                    else
                    {
                        // Se não é uma propriedade complexa (herda de Entity), diz atributo recebe o valor e segue o fluxo
                        keyValuePairs.Add(columnAttribute.Property.Name, property);
                        // A plain value ends the path, so nothing deeper is read for this column.
                        break;
                    }
                }
            }

            // Set after the columns, so they replace any column value stored under the same name.
            json.DefaultId = textField.GetDefaultId(entity);
            json.DefaultText = entity.DefaultText;

            return json;
        }
        /// <summary>
        /// Relies on Ext.Net's serializer, so the nested ExpandoObjects become nested JSON objects.
        /// </summary>
        public static string EntitySerializeJSON(dynamic dynamicEntity)
        {
            var json = JSON.Serialize(dynamicEntity);

            return json;
        }
    }
}
