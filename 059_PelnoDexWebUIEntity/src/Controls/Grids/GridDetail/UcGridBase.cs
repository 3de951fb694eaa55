/*
 * Shared base for user controls that wrap a grid of entities. It keeps the grid, the current
 * entity and a father entity that is built from a property expression. The selected row is read
 * through the SearchConfig held in Configure. GetSelectedId, GetSelectedIndex and
 * GetSelectedEntity all go through Configure.GridPanel, so Configure must be set before any of
 * them is read, while HidePagination uses the separate GridPanel property. GetRowClass turns a
 * SearchConfig into the JavaScript body of a row-class function that renders an expanded detail
 * row for each record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Converters;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Newtonsoft.Json;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Newtonsoft.Json.Serialization;
using Veltatec.Base;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using System.Web.UI.HtmlControls;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail
{
    public abstract class UcGridBase : UserControl
    {
        #region Properties

        public virtual PGridPanel GridPanel { get; set; }

        public virtual IEntity EntityInstance { get; set; }

        public virtual IEntity FatherEntityInstance { get; set; }

        public virtual Expression<Func<object>> FatherDataExpression { get; protected set; }

        public virtual ColumnAttribute FatherDataColumn { get; protected set; }

        public bool IsLockingGridView { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Must be called before FatherEntityInstance is used. It resolves the column attribute
        /// from the lambda and then creates an entity from the full name of that column's property
        /// type, so the expression has to point at a mapped property whose type is an entity.
        /// </summary>
        public virtual void SetFatherDataColumn(Expression<Func<object>> expression)
        {
            FatherDataExpression = expression;
            FatherDataColumn = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(expression);
            FatherEntityInstance = EntityUtils.InitializeEntity<IEntity>(FatherDataColumn.Property.PropertyType.FullName);
        }

        public SearchConfig Configure { get; set; }

        public virtual string GetSelectedId
        {
            get
            {
                return ConvertUtils.Cast<PGridPanel>(Configure.GridPanel).GetSelectedId();
            }
        }

        public virtual int GetSelectedIndex
        {
            get
            {
                // The cast through object lets this compile; at run time the primary selection
                // model must be a RowSelectionModel or an InvalidCastException is thrown.
                return ((RowSelectionModel)(object)Configure.GridPanel.SelectionModel.Primary).SelectedIndex;
            }
        }

        public virtual T GetSelectedEntity<T>() where T : IEntity
        {
            IEntity entity = null;

            // With no selection the method returns null cast to T and does not query the data
            // layer; otherwise it loads the entity by the selected key, fetching the access paths
            // that GetAccessPaths(false) returns.
            if (GetSelectedId != null)
            {
                // Get the desired entity
                HashSet<string> accessPaths = Configure.GetAccessPaths(false);
                entity = Configure.EntityInstance.GetEntityByCriteria(accessPaths, DetachedCriteria.NewFromKeys(Configure.EntityInstance, GetSelectedId));
            }

            return (T)entity;
        }

        /// <summary>
        /// Returns JavaScript text for a row-class handler body: it sets rowParams.body to the
        /// detail HTML and returns CSS classes that show the row expanded. Without a RowTemplate
        /// the text is built from the column metadata; with one, the template is handed to
        /// kendo.template.
        /// </summary>
        public static string GetRowClass(SearchConfig configuration)
        {
            string rowBodyTemplate = "";

            if (configuration.RowTemplate.IsEmpty())
            {
                var columnsMetaData = configuration.ColumnsMetaData;
                var jsonReader = configuration.JsonReader;

                //
                // Automatic configuration
                //
                foreach (var item in columnsMetaData)
                {
                    var accessPath = item.Key;
                    // Every metadata entry must be a RowBodyColumnMetaData, or this cast throws.
                    var column = (RowBodyColumnMetaData)item.Value;

                    // The id field and hidden columns are left out of the detail text.
                    if (accessPath != jsonReader.IDField && !column.Hidden)
                    {
                        string newLineOrSpace = column.RenderNewLineAfter ? "'<br />'" : "' - '";
                        string value = string.Format("record.data['{0}']", accessPath);

                        // Each column adds one concatenation term; for header Nome at path
                        // Cliente.Nome with no new line the term is  + '<b>Nome: </b>' +
                        // record.data['Cliente.Nome'] + ' - '.
                        string new_row_detail = string.Format(" + '<b>{0}: </b>' + {1} + {2}", column.Header, value, newLineOrSpace);
                        rowBodyTemplate += new_row_detail;
                    }
                }

                //
                // If no data was found, just return an empty string
                //
                if (columnsMetaData.Count > 0)
                {
                    // The body starts with '' so the leading plus sign of the first term still
                    // gives valid JavaScript.
                    return string.Format(@"
                        rowParams.body = ''{0};
                        return 'x-grid3-row-expanded x-grid3-row-expanded-custom';
                    ", rowBodyTemplate);
                }
            }
            else
            {
                var columnsMetaDataByName = configuration.ColumnsMetaDataByName;

                var tmpl = new StringBuilder(configuration.RowTemplate);
                foreach (var item in columnsMetaDataByName)
                {
                    // Each {AccessPath} placeholder in the template is replaced by that column's
                    // Key before the template is evaluated against record.data.
                    tmpl.Replace("{" + item.Value.AccessPath + "}", item.Value.Key);
                }

                // The rewritten template is escaped so it can sit inside the double-quoted
                // JavaScript string literal.
                rowBodyTemplate = string.Format(@"
                    rowParams.body = kendo.template(""{0}"")(record.data);
                    return 'x-grid3-row-expanded x-grid3-row-expanded-custom';
                ", JavaScriptUtils.EscapeString(tmpl.ToString()));
            }

            return rowBodyTemplate;
        }

        public virtual void AddToolBarItems()
        {
            // Overridable method
        }

        public virtual void HidePagination()
        {
            GridPanel.HidePagination();
        }

        #endregion
    }
}
