/*
 * Base for grid controls that delegate to an inner UcGridPersistentBase. Selection, reload, the
 * grid panel, the serialized father keys and the master page are all forwarded to
 * EntityGridPersistent. During OnInit it subscribes LoadGrid and SetCriteria to the inner
 * control's events. When the inner grid raises those events, the subclass supplies both the data
 * loading and the filter criteria.
 */
using System;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using System.Web.UI;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail
{
    public abstract class UcGridPersistentBaseControl : UcGridBaseControl
    {
        #region Properties

        /// <summary>
        /// Read by every forwarded member and in OnInit, so subclasses must return a non-null
        /// control by initialization.
        /// </summary>
        public abstract UcGridPersistentBase EntityGridPersistent { get; }

        public virtual String GetSelectedId
        {
            get
            {
                return EntityGridPersistent.GetSelectedId;
            }
        }

        public virtual int GetSelectedIndex
        {
            get
            {
                return EntityGridPersistent.GetSelectedIndex;
            }
        }

        public virtual T GetSelectedEntity<T>() where T : IEntity
        {
            return EntityGridPersistent.GetSelectedEntity<T>();
        }

        public void Reload()
        {
            EntityGridPersistent.Reload();
        }

        public virtual PGridPanel GridPanel
        {
            get
            {
                return EntityGridPersistent.GridPanel;
            }
        }

        public virtual String FatherEntityKeyValuesSerialized
        {
            get
            {
                return EntityGridPersistent.FatherEntityKeyValuesSerialized;
            }
            set
            {
                EntityGridPersistent.FatherEntityKeyValuesSerialized = value;
            }
        }

        public virtual MasterPage Master
        {
            get
            {
                return EntityGridPersistent.Master;
            }
            set
            {
                EntityGridPersistent.Master = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the event's criteria from GetCriteria, using the father entity the event carries;
        /// overriding GetCriteria is enough to filter the grid.
        /// </summary>
        public virtual void SetCriteria(CriteriaEventArgs args)
        {
            args.Criteria = GetCriteria(args.FatherEntity);
        }

        /// <summary>
        /// Returning null, as here, leaves the event without criteria.
        /// </summary>
        public virtual DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            return null;
        }

        protected virtual void Page_Load(object sender, EventArgs e)
        {
            // No override needed
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            EntityGridPersistent.OnLoadGrid += LoadGrid;
            EntityGridPersistent.OnSetCriteria += SetCriteria;
        }

        #endregion
    }
}
