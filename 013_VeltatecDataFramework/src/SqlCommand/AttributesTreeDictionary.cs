/*
 * Holds a tree of column metadata keyed by column name, where each ColumnKey can carry a nested
 * dictionary for the columns reached through it, plus links to a base dictionary, a parent and a
 * table alias. Lambda expressions over entity properties are resolved against this tree by walking
 * their member chain and descending one level per intermediate property.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using Newtonsoft.Json;

namespace Veltatec.Data.Framework.SqlCommand
{
	public class AttributesTreeDictionary : Dictionary<string, ColumnKey>
	{
        public TableAlias TableAlias { get; set; }

		/// <summary>
		/// Return the base dictionary
		/// </summary>
		public AttributesTreeDictionary Base { get; set; }

		/// <summary>
		/// Return the parent dictionary
		/// </summary>
		public AttributesTreeDictionary Parent { get; set; }

		/// <summary>
		/// Keeps the first value for a name; later calls with the same name are ignored.
		/// </summary>
		public void AddUnique(string columnName, ColumnKey value)
		{
			if (!this.ContainsKey(columnName)) this.Add(columnName, value);
		}

		/// <summary>
		/// Last value wins: an existing entry is replaced.
		/// </summary>
		public void AddOverride(string columnName, ColumnKey value)
		{
			if (!this.ContainsKey(columnName)) this.Add(columnName, value);
			else this[columnName] = value;
		}

		/// <summary>
		/// Copies every source entry into the destination in place; on a duplicate key the source
		/// value replaces the destination value.
		/// </summary>
		public static void MergeDictionaries(AttributesTreeDictionary destinyDictionary, AttributesTreeDictionary sourceDictionary)
		{
			foreach (KeyValuePair<string, ColumnKey> item in sourceDictionary)
			{
				if (destinyDictionary.ContainsKey(item.Key)) destinyDictionary[item.Key] = item.Value;
				else destinyDictionary.Add(item.Key, item.Value);
			}
		}

		/// <summary>
		/// For () =&gt; a.B.C.D the attributes are collected root-first as [B, C, D], then the walk
		/// descends through B and C and returns the dictionary holding D. With a single property
		/// the input dictionary comes back unchanged; a name missing at any level makes the indexer
		/// throw KeyNotFoundException.
		/// </summary>
		public static AttributesTreeDictionary FindExpressionAttributesEnvolved(Expression<Func<object>> rawExpression, AttributesTreeDictionary attributesEnvolved)
		{
			List<ColumnAttribute> propertyAttributes = new List<ColumnAttribute>();
			// Boxing a value-type property to object wraps the body in a Convert node, which is
			// unwrapped first.
			Expression verifyExpression = rawExpression.Body.NodeType == ExpressionType.Convert ? ((UnaryExpression)rawExpression.Body).Operand : rawExpression.Body;
			while (verifyExpression is MemberExpression)
			{
				// Field accesses, such as captured variables, add no attribute, but the walk still
				// continues outward through them.
				if (((MemberExpression)verifyExpression).Member is PropertyInfo)
					propertyAttributes.Insert(0, ManagedEntityUtils.GetColumnAttribute((PropertyInfo)((MemberExpression)verifyExpression).Member));
				verifyExpression = ((MemberExpression)verifyExpression).Expression;
			}
			for (int i = 0; i < (propertyAttributes.Count - 1); i++)
			{
				attributesEnvolved = attributesEnvolved[propertyAttributes[i].Name].AttributesTree;
			}
			return attributesEnvolved;
		}


    }


}
