/*
 * Grid panel that behaves like UcGridPanel but uses a LockingGridView, which its constructor sets
 * up with ForceFit on and MarkDirty off.
 */
using System.Web.UI;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Converters;
using PelnoDex.Web.UI.Entity.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Utils;
using System.Web.UI.WebControls;
using Veltatec.Base;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    /// <summary>
    /// ToolboxData gives the markup the designer inserts for this control.
    /// </summary>
    [ToolboxData("<{0}:UcLockedGridPanel runat=\"server\" />")]
    public class UcLockedGridPanel : UcGridPanel
    {
        public UcLockedGridPanel()
        {
            // Setting viewField in the constructor means every instance uses this view from
            // creation.
            this.viewField = new LockingGridView();
            this.viewField.ID = "gridViewGridPanel";
            this.viewField.ForceFit = true;
            this.viewField.MarkDirty = false;
        }
    }
}
