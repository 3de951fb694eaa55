using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Presentation.Generic;
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.Controllers.Generic
{
    /// <summary>
    /// Carries one page of grid data; Skip and Max are the page offset and size, and Total is the
    /// count of all matching rows, not only those in EntityList.
    /// </summary>
    public class UcGridPanelDataPrepareDTO<T> where T : new()
    {
        /// <summary>
        /// A public field, not a property, and not set by the constructor, so callers must assign
        /// it themselves.
        /// </summary>
        public QueryCommand Query;
        public T ViewModel { get; set; }
        public IList<IEntity> EntityList { get; set; }
        public UcGridPanelPresentation UcGridPanelPresentation { get; set; }
        public int Total { get; set; }
        public int Skip { get; set; }
        public int Max { get; set; }

        /// <summary>
        /// Private so callers cannot supply their own view model; the public constructor always
        /// gives a new instance of T.
        /// </summary>
        private UcGridPanelDataPrepareDTO(T viewModel)
        {
            ViewModel = viewModel;
        }

        public UcGridPanelDataPrepareDTO(UcGridPanelPresentation ucGridPanelPresentation, IList<IEntity> entityList, int total, int skip, int max) : this(new T())
        {
            UcGridPanelPresentation = ucGridPanelPresentation;
            EntityList = entityList;
            Total = total;
            Skip = skip;
            Max = max;
        }

        /// <summary>
        /// A whole result (or the page the query read): the query that read it, when there is one,
        /// is kept for the totals the callers compute from the same criteria.
        /// </summary>
        public UcGridPanelDataPrepareDTO(UcGridPanelPresentation ucGridPanelPresentation, IList<IEntity> entityList, int total, QueryCommand query = null) : this(new T())
        {
            UcGridPanelPresentation = ucGridPanelPresentation;
            EntityList = entityList;
            Total = total;
            Query = query;
        }
    }
}
