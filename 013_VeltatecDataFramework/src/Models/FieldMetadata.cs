/*
 * Holds one column's metadata and turns it into two pipe-joined strings: FieldDictKey, which names
 * the column by table and field, and FieldChave, which also carries the type, sizes, flags and
 * default value. FieldChave is filled only when FillFieldChave is called.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using System;

namespace Veltatec.Data.Framework.Models
{
    public class FieldMetadata
    {
        public ColumnAttribute Column { get; set; }
        public string TableName { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public int FieldLength { get; set; }
        public int FieldDecimal { get; set; }
        public bool FieldIsIdentity { get; set; }
        public bool FieldIsNullable { get; set; }
        public bool FieldIsComputed { get; set; }
        public bool FieldDefaultName { get; set; }
        public object FieldDefaultValue { get; set; }
        public string FieldChave { get; set; }
        public string Script { get; set; }
        public string FieldDictKey
        {
            get
            {
                // Both parts are upper-cased, so table "Pessoa" and field "Nome" give
                // "PESSOA|NOME" whatever their case. A null TableName or FieldName throws a
                // NullReferenceException here.
                return this.TableName.ToUpper() + "|" + this.FieldName.ToUpper();
            }
        }

        public string FillFieldChave()
        {
            string sep = "|";
            // The result is table, field, type, length, decimals, the ToInteger form of the
            // identity, nullable and computed flags, and the default value, joined by "|". For
            // example, "Pessoa", "Nome", "varchar" with length 50 and 0 decimals starts
            // "PESSOA|NOME|VARCHAR|50|0|". Column must be set first, because its IsDefaultLiteral
            // decides how the default is written.
            this.FieldChave = string.Format("{0}{1}{2}{3}{4}{5}{6:0}{7}{8:0}{9}{10:0}{11}{12:0}{13}{14:0}{15}{16}",
                this.TableName.ToUpper(), sep,
                this.FieldName.ToUpper(), sep,
                this.FieldType.ToUpper(), sep,
                this.FieldLength, sep,
                this.FieldDecimal, sep,
                this.FieldIsIdentity.ToInteger(), sep,
                this.FieldIsNullable.ToInteger(), sep,
                this.FieldIsComputed.ToInteger(), sep,
                DbTypeUtils.GetSqlStringDefaultValueForKey(this.FieldDefaultValue, this.Column.IsDefaultLiteral));
            return this.FieldChave;
        }
    }
}
