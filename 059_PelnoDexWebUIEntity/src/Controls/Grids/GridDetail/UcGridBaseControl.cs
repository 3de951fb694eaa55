/*
 * Abstract base for user controls that host a grid and decide how it is loaded, through the
 * LoadGrid method that each subclass implements.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Converters;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail
{
    public abstract class UcGridBaseControl : UserControl
    {
        #region Methods

        /// <summary>
        /// UcGridPersistentBaseControl subscribes this method to its inner grid's OnLoadGrid event,
        /// so implementations receive each load request as LoadGridEventArgs.
        /// </summary>
        protected abstract void LoadGrid(LoadGridEventArgs args);

        #endregion
    }
}
