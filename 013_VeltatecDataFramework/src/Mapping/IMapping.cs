/*
 * Declares a per-type mapping record: the mapped Type, its TableAttribute, lookups between
 * properties and columns, and key, foreign-key, index, check and unique metadata. DoMapping takes
 * the class Type to map, while AnalyzeColumns and AnalyzeKeys take a mapping and one PropertyInfo,
 * so they can write into any IMapping passed in. Every member is settable.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;


namespace Veltatec.Data.Framework.Mapping
{
    public interface IMapping
    {
        TableAttribute Table { get; set; }

        object Mapper { get; set; }

        Type Type { get; set; }

        Configuration Configuration { get; set; }

        IncrementalKeyAttribute PrimaryKeyColumn { get; set; }

        IDictionary<string, CompositeKeyPartAttribute> SecondaryKeyColumns { get; set; }

        /// <summary>
        /// These four dictionaries cover both lookup directions, so code holding a column name
        /// reaches the PropertyInfo or ColumnAttribute without scanning.
        /// </summary>
        IDictionary<string, PropertyInfo> PropertyNameToProperty { get; set; }

        IDictionary<string, ColumnAttribute> PropertyNameToColumn { get; set; }

        IDictionary<string, PropertyInfo> ColumnNameToProperty { get; set; }

        IDictionary<string, ColumnAttribute> ColumnNameToColumn { get; set; }

        IDictionary<string, ColumnAttribute> OnlyColumnProperties { get; set; }

        IDictionary<string, ColumnAttribute> PrimitiveColumns { get; set; }

        IDictionary<string, BelongsToAttribute> ForeignKeys { get; set; }

        IDictionary<string, IndexAttribute> Indexes { get; set; }

        IDictionary<string, CheckAttribute> Checks { get; set; }

        IList<string> Uniques { get; set; }

        bool IsIndexAllPrimitive { get; set; }

        #region Methods

        /// <summary>
        /// Faz o mapeameto da classe atual
        /// </summary>
        void DoMapping(Type classParam);

        void AnalyzeColumns(IMapping mapping, PropertyInfo property);

        void AnalyzeKeys(IMapping mapping, PropertyInfo property);

        #endregion
    }
}
