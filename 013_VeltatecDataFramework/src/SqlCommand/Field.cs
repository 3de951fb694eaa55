/*
 * Describes one selected column: its property name, optional column name, table alias and
 * attribute. It renders the column as alias.column, as an internal column alias, or as a full
 * select item. Dialect settings come from the configuration registered for the assembly of the
 * alias's mapped type, so TableAlias must be set before any rendering call.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.SqlCommand
{
	public class Field
	{
		public string columnName;

		public string ColumnName
		{
			// Falls back to Name when no separate column name is set, whether null or empty.
			get { return string.IsNullOrEmpty(this.columnName) ? this.Name : this.columnName; }
			set { this.columnName = value; }
		}

		public string Name;

		public TableAlias TableAlias;

		public ColumnAttribute ColumnAttribute; //Pode ser uma coluna ou uma tabela "agregadora", como no caso INNER JOIN

		public string AccessPath;

		public bool IsSubQuery;

		public static string GetFieldAliasName(ColumnAttribute attribute, TableAttribute table, FromDictionary tableAliases)
		{
			// The table's alias is looked up by table name. If it is the main table's alias, the
			// main alias object is used; otherwise the right table of the join registered under
			// that name is used.
			string tableAlias = tableAliases.AccessPathKeyToAlias[table.Name];
			Field field = new Field { Name = attribute.Name, ColumnName = attribute.ColumnName, ColumnAttribute = attribute };
            field.TableAlias = tableAliases.MainTableAlias.Alias == tableAlias ? tableAliases.MainTableAlias : tableAliases[table.Name].RightTable;
			return field.GetColumnAliasNonQuoted();
		}

		public string ColumnAlias
		{
            get
            {
                var config = ConfigurationEnvironment.ConfigurationsByAssembly[TableAlias.Type.Assembly.GetName().Name];
                return this.TableAlias?.ToString() + config.Dialect.InternalAliasSeparator + Name;
            }
		}

		public string GetColumnAliasNonQuoted()
		{
			string tableAliasTmp = this.TableAlias.Alias;

            var config = ConfigurationEnvironment.ConfigurationsByAssembly[TableAlias.Type.Assembly.GetName().Name];
            // When the dialect closes aliases with a quote character, one trailing character is
            // cut so the column name can be appended inside the quotes; with alias [T0], name Id
            // and a separator of _, this yields [T0_Id].
            if (ColumnAttribute.Mapping.Configuration.Dialect.CloseTableAliasQuoteChar.Length > 0) tableAliasTmp = tableAliasTmp.Substring(0, tableAliasTmp.Length - 1);
			return tableAliasTmp + config.Dialect.InternalAliasSeparator + Name + config.Dialect.CloseTableAliasQuoteChar;
		}

		public string GetColumnAlias()
		{
            var config = ConfigurationEnvironment.ConfigurationsByAssembly[TableAlias.Type.Assembly.GetName().Name];
            return config.Dialect.GetColumnQuotedSensitive(GetColumnAliasNonQuoted());
		}

		public string GetKey()
		{
			return GetColumnAliasNonQuoted();
		}

		public string GetFieldString()
		{
            var config = ConfigurationEnvironment.ConfigurationsByAssembly[TableAlias.Type.Assembly.GetName().Name];
            return this.TableAlias.Alias + config.Dialect.TableAliasSeparator + config.Dialect.GetColumnQuoted(this.ColumnName);
		}

		public string GetFieldFullString()
		{
			var config = ConfigurationEnvironment.ConfigurationsByAssembly[TableAlias.Type.Assembly.GetName().Name];
			return this.TableAlias.Alias + config.Dialect.TableAliasSeparator + config.Dialect.GetColumnQuoted(this.ColumnName);
		}


		public override string ToString()
		{
			// Produces a select item of the form alias, separator, quoted column, then AS and the
			// quoted alias from GetColumnAlias.
			return this.GetFieldString() + " AS " + this.GetColumnAlias();
		}

		public string ToStringFull()
		{
			return this.GetFieldFullString() + " AS " + this.GetColumnAlias();
		}
	} 

}
