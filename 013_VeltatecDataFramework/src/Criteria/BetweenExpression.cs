/*
 * Renders one column BETWEEN two values as SQL and rewrites or reports the table alias that
 * prefixes the column. The column is quoted and prefixed through the configured dialect, and both
 * bounds are formatted by DbTypeUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Criteria;

[Serializable]
public class BetweenExpression : AbstractExpression
{
	/// <summary>
	/// Lower bound; its runtime type alone decides whether the column is cast to a date, whatever
	/// valueHigh holds.
	/// </summary>
	private object valueLow;

	private object valueHigh;

	public BetweenExpression(string alias, string propertyName, object valueLow, object valueHigh)
	{
		base.Alias = alias;
		base.PropertyName = propertyName;
		this.valueLow = valueLow;
		this.valueHigh = valueHigh;
	}

	public override string ToSqlString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		// A DateTime lower bound sends the whole qualified column, alias included, through the
		// universal dialect's date cast; otherwise the alias and the quoted column are appended as
		// they are.
		if (valueLow is DateTime)
		{
			string text = ((string.IsNullOrEmpty(Alias)) ? EntityManager.Configuration.Dialect.GetColumnQuoted(base.PropertyName) : (Alias + EntityManager.Configuration.Dialect.TableAliasSeparator + EntityManager.Configuration.Dialect.GetColumnQuoted(base.PropertyName)));
			stringBuilder.Append(Veltatec.Data.Framework.Dialect.Dialect.Universal.CastFieldDateFunction(text));
		}
		else
		{
			if (!string.IsNullOrEmpty(Alias))
			{
				stringBuilder.Append(Alias + EntityManager.Configuration.Dialect.TableAliasSeparator);
			}
			stringBuilder.Append(EntityManager.Configuration.Dialect.GetColumnQuoted(base.PropertyName));
		}
		stringBuilder.Append(EnumUtils.Description(CriteriaOperation.BETWEEN));
		stringBuilder.Append(DbTypeUtils.GetFormattedValue(valueLow, EnumUtils.Description(CriteriaOperation.EQUAL), false));
		stringBuilder.Append(EnumUtils.Description(CriteriaOperation.AND));
		stringBuilder.Append(DbTypeUtils.GetFormattedValue(valueHigh, EnumUtils.Description(CriteriaOperation.EQUAL), false));
		return stringBuilder.ToString();
	}

	public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
	{
		if (!string.IsNullOrEmpty(Alias))
		{
			try
			{
				// The alias is first read as an access-path key; if that lookup throws for any
				// reason it is read as a table name, and a failure there is not caught.
				Alias = fromDictionary.AccessPathKeyToAlias[Alias];
			}
			catch
			{
				Alias = fromDictionary.TableNameToAlias[Alias];
			}
		}
	}

	public override void ResolveCriteriaAliases(string tableName)
	{
		if (!string.IsNullOrEmpty(Alias))
		{
			// An empty alias stays empty, so a column written without a prefix keeps none.
			Alias = tableName;
		}
	}

	public override void GetAccessPathAliases(HashSet<string> hashSet)
	{
		if (!string.IsNullOrEmpty(Alias))
		{
			hashSet.Add(Alias);
		}
	}
}
