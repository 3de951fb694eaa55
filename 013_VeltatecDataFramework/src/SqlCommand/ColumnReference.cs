/*
 * Wraps a column attribute with optional per-use overrides for nullability and default value.
 */
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;

namespace Veltatec.Data.Framework.SqlCommand
{
    public class ColumnReference
    {
        /// <summary>
        /// Null means no override; the getter then reads the column's own setting.
        /// </summary>
        protected bool? isNullable;
        
        public bool IsNullable
        {
            get => isNullable ?? Column.IsNullable;
            set => isNullable = value;
        }

        protected object _default;

        public object Default
        {
            get => _default ?? Column.Default;
            set => _default = value;
        }

        public ColumnAttribute Column { get; set; }

        /// <summary>
        /// Uses this reference's nullability but takes the default from the pair's value, then
        /// hands metadata building to the column attribute.
        /// </summary>
        public virtual List<Models.FieldMetadata> GetFieldMetadatList(string tableName, KeyValuePair<string, ColumnReference> columnReference)
        {
            try
            {
                var column = Column.GetFieldMetadatList(tableName, columnReference.Key, IsNullable, columnReference.Value.Default);
                return column;
            }
            catch
            {
                throw;
            }
        }
    }
}
