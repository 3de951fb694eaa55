/*
 * Describes one column value of a command: the value, the property and ColumnAttribute it belongs
 * to, and the access path it was reached through. Alias and Name are computed on each read from
 * AccessPath, through ManagedEntityUtils and the configuration of Column's mapping, so Column must
 * be set before either is read.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using System.Reflection;

namespace Veltatec.Data.Framework.SqlCommand
{
	public class FieldValueItem
    {
        private FieldValueItem() { }

        public FieldValueItem(string accessPath)
        {
            AccessPath = accessPath;
        }

        public object FieldValue { get; set; }

        public PropertyInfo Property { get; set; }

        public ColumnAttribute Column { get; set; }

        public string AccessPath { get; set; }

        public string Alias
        {
            get
            {
                // For a primary key path, the declaring property is used in place of the declaring
                // path. If that property comes back as an empty string, the declaring path is used
                // after all.
                string alias = ManagedEntityUtils.ParseDeclaringPath(AccessPath);
                bool isPk = ManagedEntityUtils.IsPrimaryKey(AccessPath, Column.Mapping.Configuration);
                if (isPk)
                {
                    alias = ManagedEntityUtils.ParseDeclaringProperty(AccessPath);
                    if (alias == "")
                        return ManagedEntityUtils.ParseDeclaringPath(AccessPath);
                }
                return alias;
            }
        }

        public string Name
        {
            get
            {
                // When the path is a primary key and its declaring path resolves to a
                // BelongsToAttribute whose ForeignKey equals this column's name, the relation's
                // name is returned instead. Any exception in that check, such as a failed cast
                // when the declaring column is not a BelongsToAttribute, is swallowed and the
                // plain column name is kept.
                ColumnAttribute columnAttribute = ManagedEntityUtils.GetColumnAttribute(AccessPath, Column.Mapping.Configuration);
                try
                {
                    bool isPk = ManagedEntityUtils.IsPrimaryKey(AccessPath, Column.Mapping.Configuration);
                    if (isPk)
                    {
                        BelongsToAttribute btattr = (BelongsToAttribute)ManagedEntityUtils.GetColumnAttribute(ManagedEntityUtils.ParseDeclaringPath(AccessPath), Column.Mapping.Configuration);
                        if (btattr != null && btattr.ForeignKey == columnAttribute.Name)
                        {
                            columnAttribute = btattr;
                        }
                    }
                }
                catch { }

                return columnAttribute.Name;
            }
        }
    }
}
