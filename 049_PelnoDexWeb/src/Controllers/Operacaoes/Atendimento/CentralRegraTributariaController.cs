/*
 * Returns product-packaging grid data through the base GetEntityQuery pipeline. One criteria
 * callback reads a three-state HasRegraTributariaAppComputed filter.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Controllers.Generic;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Presentation.Generic;
using PelnoDex.Web.ViewModels.Generic;
using System.Web.Http;

namespace PelnoDex.Web.Controllers.Operacaoes.Atendimento
{
    public class CentralRegraTributariaController : UcGridPanelBaseController
    {
        [HttpPost]
        public IHttpActionResult GetProdutoGridData(UcGridPanelPresentation requestPresentation)
        {
            var responseViewModel = GetEntityQuery<UcGridPanelViewModel>(requestPresentation, null, null, null, null, GetProdutoGridDataAlterCriteria);
            return Json(responseViewModel);
        }

        private void GetProdutoGridDataAlterCriteria(UcGridPanelPresentation ucGridPanelPresentation, Veltatec.Data.Framework.Manager.IEntityManager em, DetachedCriteria dc, PaginationConfig paginationConfig)
        {
            // When the filter is unset (null), nothing is added and all rows remain. When it is
            // false, only rows whose RegraTributaria is null are kept; when it is true, only rows
            // where it is set are kept.
            var hasRegraTributariaAppComputed = GetFilterValue<bool?>(ucGridPanelPresentation.Filters, "HasRegraTributariaAppComputed");
            // The instance is never queried. Its property path inside the lambdas tells the
            // criteria which column to test.
            var instance = new ProdutoEmbalagemVO();

            if (hasRegraTributariaAppComputed == false)
            {
                dc.Add(() => instance.RegraTributaria == null);
            }
            else if (hasRegraTributariaAppComputed == true)
            {
                dc.Add(() => instance.RegraTributaria != null);
            }
        }
    }
}
