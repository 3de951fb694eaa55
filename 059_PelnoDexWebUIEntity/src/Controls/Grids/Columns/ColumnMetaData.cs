/*
 * Holds the settings for one grid column. These cover how it is displayed (width, header,
 * alignment, style, renderer, locking, sorting) and how its value is reached (a property
 * expression, its access path or a query column name), plus flags for loading it.
 * ColumnMetaDataDictionary fills in Expression, AccessPath and Key when a column is added, so
 * callers do not set those by hand. The constructor gives every new column defaults that can be
 * used as they are.
 */
using Veltatec.Data.Framework.Attributes;   
using System.Collections.Generic;
using System.Linq.Expressions;
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.Columns
{
    public class ColumnMetaData
    {
        #region Constants

        public const string TOOLTIP_SERVICE_CUSTOMCONFIG = "tooltipService";
        public const string TOOLTIP_SERVICE_CUSTOMINFO = "tooltipServiceInfo";

        #endregion

        public int Width { get; set; }

        public bool Hidden { get; set; }

        public string Header { get; set; }

        public string ConfigLabel { get; set; }

        public PelnoDex.Web.UI.Rendering.Renderer Renderer { get; set; }

        public Alignment Alignment { get; set; }

        public string Style { get; set; }

        public bool Sortable { get; set; }

        public bool Locked { get; set; }

        public bool Fixed { get; set; }

        /// <summary>
        /// Set by ColumnMetaDataDictionary.Add(expression, value) to the full access path worked
        /// out from Expression.
        /// </summary>
        public string AccessPath { get; set; }

        public ColumnAttribute ColumnAttribute { get; set; }

        public Expression<System.Func<object>> Expression { get; set; }

        public Expression<System.Func<object>> ExpressionOrder { get; set; }

        /// <summary>
        /// Set by ColumnMetaDataDictionary.Add(key, value) to the running index the column is
        /// stored under, not to the key the caller passed.
        /// </summary>
        public string Key { get; set; }

        public string DataIndex { get; set; }

        /// <summary>
        /// Left null by the constructor, so the list must be created before items are added to it.
        /// </summary>
        public List<ConfigItem> CustomConfig { get; set; }

        public bool Lazy { get; set; }

        public int SequentialOrder { get; set; }

        //Utilizados quando a coluna é passada como uma string
        public string QueryColumnName { get; set; }

        //Carregar no ORM
        public bool LoadInQuery { get; set; }

        public bool AutoExpand { get; set; }

        /// <summary>
        /// Coluna não fisica do banco de dados, calculada
        /// </summary>
        public bool IsExtra { get; set; }

        /// <summary>
        /// Defaults are width 70, visible, centered, empty style, sortable, unlocked and loaded in
        /// the query, with a new Renderer. DataIndex stays null until it is set.
        /// </summary>
        public ColumnMetaData()
        {
            this.DataIndex = null;
            this.Width = 70;
            this.Hidden = false;
            this.Alignment = Alignment.Center;
            this.Style = "";
            this.Sortable = true;
            this.Renderer = new PelnoDex.Web.UI.Rendering.Renderer();
            this.LoadInQuery = true;
            this.Locked = false;
        }
    }
}
