using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq.Expressions;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Converters;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail
{
    public abstract class UcGridPersistentBase : UcGridBase
    {
        /// <summary>
        /// Serialized key values of the parent entity. Subclasses decide where they are stored.
        /// </summary>
        public abstract String FatherEntityKeyValuesSerialized { get; set; }

        public abstract MasterPage Master { get; set; }

        public virtual ItemsCollection<Component> ToolBarItems { get; set; }

        /// <summary>
        /// Raised so the host control can supply the criteria that limit the rows to the current
        /// parent.
        /// </summary>
        public abstract event CriteriaEventHandler OnSetCriteria;

        /// <summary>
        /// Evento para carga da grade. Aplica filtros e outros critérios necessários.
        /// </summary>
        public abstract event LoadGridEventHandler OnLoadGrid;

        /// <summary>
        /// Método utilizado para recarregar os registros da grade.
        /// Chama o store cujo é reponsável por fazer a chamada ajax e recarregar a grade se necessário.
        /// </summary>
        public void Reload()
        {
            // Does nothing unless both Configure and its GridPanel are set.
            if (Configure != null)
            if (Configure.GridPanel != null)
            Configure.GridPanel.Reload();
        }
    }
}
