/*
 * Abstract contract for a detail grid whose rows are kept in a serialized entity collection until
 * the wrapping control's SaveEntity writes them out. A concrete grid supplies several things: the
 * hidden fields holding the pending command list and the ids to delete, the father entity's
 * serialized key values, the toolbar and the selection model, and the methods that load, add,
 * update and clear rows. UcGridUnpersistentBaseControl wraps one instance, forwards these
 * properties, and subscribes to OnLoadGrid, OnSetCriteria and OnGetExpressions during its OnInit.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializable;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using System.Web.UI;
using System.Collections.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail
{
    public abstract class UcGridUnpersistentBase : UcGridBase
    {
        public abstract MasterPage Master { get; set; }

        public abstract PHidden HiddenCommandList { get; set; }
        /// <summary>
        /// SaveEntity reads this field's value as '@'-separated ids of rows to delete for the
        /// father entity.
        /// </summary>
        public abstract PHidden HiddenEntitiesToDelete { get; set; }

        public abstract string FatherEntityKeyValuesSerialized { get; set; }
        public abstract EntitySerializableObjectCollection EntitySerializedCollection { get; set; }
        public abstract RowSelectionModel RowSelModel { get; }

        public abstract ItemsCollection<Component> ToolBarItems { get; set; }

        public abstract void ClearData();
        public abstract void LoadEntities(SearchConfig configure);
        public abstract void LoadEntities(IEnumerable<PelnoDexEntity> entities);
        public abstract void LoadEntitiesWhenEmpty(IEnumerable<PelnoDexEntity> entities);

        public abstract event LoadGridEventHandler OnLoadGrid;
        public abstract event CriteriaEventHandler OnSetCriteria;
        /// <summary>
        /// Raised to ask for the column expressions for a given father entity; the wrapping
        /// control's GetExpressions answers it.
        /// </summary>
        public abstract event System.Func<IEntity, IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>>> OnGetExpressions;
        public abstract event System.EventHandler OnStoreChangeEvent;

        public abstract void PrepareGridData();

        /// <summary>
        /// Both return the serialized object for the row identified by id, built from the given
        /// entity instance.
        /// </summary>
        public abstract EntitySerializableObject AddGrid(string id, IEntity entityInstance);
        public abstract EntitySerializableObject UpdateGrid(string id, IEntity entityInstance);

        public virtual int TimesLoaded { get; set; }

        public virtual event ComponentDirectEvent.DirectEventHandler RowSelect;
    }
}
