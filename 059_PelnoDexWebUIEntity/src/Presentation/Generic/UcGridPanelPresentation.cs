/*
 * Plain data carriers for a grid panel's state: entity type name, access paths, per-column
 * metadata, filters, ordering, a pagination flag, page id, and extra and custom parameters. A
 * derived type adds the selected row id.
 */
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.UI.Entity.Presentation.Generic
{
    /// <summary>
    /// Maps one grid column's data index to the access path used to read it and the one used to
    /// sort it.
    /// </summary>
    public class ColumnMetaDataPresentation
    {
        public string DataIndex { get; set; }
        public string AccessPath { get; set; }
        public string OrderAccessPath { get; set; }
    }

    public class UcGridPanelPresentation
    {
        public Dictionary<string, object> CustomParameters { get; set; }
        public string FilterAllTextValue { get; set; }
        public string EntityTypeName { get; set; }
        public HashSet<string> AccessPaths { get; set; }
        public Dictionary<string, ColumnMetaDataPresentation> ColumnMetaDataInfo { get; set; }
        public string HiddenPreFiltersValue { get; set; }
        public Dictionary<String, Filter> Filters { get; set; }
        public List<OrderBy> OrderBy { get; set; }
        public Boolean HasPagination { get; set; }
        public String PageId { get; set; }
        public Dictionary<string, string> ExtraParams { get; set; }

        /// <summary>
        /// Only CustomParameters starts as an empty dictionary; every other collection stays null
        /// until assigned.
        /// </summary>
        public UcGridPanelPresentation()
        {
            CustomParameters = new Dictionary<string, object>();
        }
    }

    /// <summary>
    /// Same grid state plus the id of the selected row.
    /// </summary>
    public class UcGridPanelWithSelectedIdPresentation : UcGridPanelPresentation
    {
        public string GridSelectedId { get; set; }
    }
}
