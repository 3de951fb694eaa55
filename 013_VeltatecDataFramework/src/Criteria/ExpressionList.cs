/*
 * Helpers that turn params lists of selector lambdas or objects into collections, and merge
 * selector lists without repeats. New, NewArray and Fields return the very array passed in, so
 * later changes to it show through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Veltatec.Data.Framework.Criteria;

public static class ExpressionList
{
	public static ICollection<Expression<Func<object>>> New(params Expression<Func<object>>[] expressions)
	{
		return expressions;
	}

	/// <summary>
	/// T only names the entity the selectors belong to, for the reader; the list is the same.
	/// </summary>
	public static ICollection<Expression<Func<object>>> New<T>(params Expression<Func<object>>[] expressions)
	{
		return expressions;
	}

	public static Expression<Func<object>>[] NewArray(params Expression<Func<object>>[] expressions)
	{
		return expressions;
	}

	public static List<Expression<Func<object>>> NewList<T>(params Expression<Func<object>>[] expressions)
	{
		return NewList(expressions);
	}

	public static List<Expression<Func<object>>> NewList(params Expression<Func<object>>[] expressions)
	{
		return expressions.ToList();
	}

	public static ICollection<object> Fields(params object[] expressions)
	{
		return expressions;
	}

	public static IEnumerable<string> F(params object[] mapperFields)
	{
		// Cast is lazy: a non-string element throws InvalidCastException only when the result is
		// enumerated.
		return mapperFields.Cast<string>();
	}

	public static List<string> FromArray(Expression<Func<object>> expression)
	{
		return ExpressionProcessor.GetAccessPathList(expression);
	}

	public static IEnumerable<Expression<Func<object>>> Union(this IEnumerable<Expression<Func<object>>> sourceList, IEnumerable<Expression<Func<object>>> secondList)
	{
		HashSet<string> hashSet = new HashSet<string>();
		List<Expression<Func<object>>> list = new List<Expression<Func<object>>>();
		// A null list counts as empty; items of sourceList come first, then those of secondList.
		foreach (Expression<Func<object>> item in (sourceList ?? new List<Expression<Func<object>>>()).Concat(secondList ?? new List<Expression<Func<object>>>()))
		{
			string fullQualifiedAccessPath = ExpressionProcessor.GetFullQualifiedAccessPath(item);
			// Two selectors are duplicates when their fully qualified access paths match, and the
			// first one seen is kept, e.g. source [x.A, x.B] and second [x.B, x.C] give [x.A, x.B,
			// x.C].
			if (!hashSet.Contains(fullQualifiedAccessPath))
			{
				hashSet.Add(fullQualifiedAccessPath);
				list.Add(item);
			}
		}
		return list;
	}
}
