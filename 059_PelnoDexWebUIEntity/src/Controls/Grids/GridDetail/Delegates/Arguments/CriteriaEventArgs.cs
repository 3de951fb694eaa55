/*
 * Event data in which a handler receives an optional menu id and the father entity, and hands back
 * a DetachedCriteria through Criteria.
 */
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments
{
    public class CriteriaEventArgs : System.EventArgs
    {
        public int? MenuId { get; set; }
        public DetachedCriteria Criteria { get; set; }
        public IEntity FatherEntity { get; set; }
    }
}
