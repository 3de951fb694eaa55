/*
 * Serves the product-packaging grid through GetEntityQuery and widens the free-text search to also
 * match products by the start of any reference description. The filter-all callback first looks up
 * matching product ids. It then adds one OR term per id to the disjunction the base query
 * supplies.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Controllers.Generic;
using PelnoDex.Web.UI.Entity.Presentation.Generic;
using PelnoDex.Web.ViewModels.Generic;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace PelnoDex.Web.Controllers.Operacaoes.Atendimento
{
    public class ProdutoEmbalagemController : UcGridPanelBaseController
    {
        [HttpPost]
        public override IHttpActionResult GetGridData(UcGridPanelPresentation ucGridPanelPresentation)
        {
            var responseViewModel = GetEntityQuery<UcGridPanelViewModel>(ucGridPanelPresentation, null, null, null, ProdutoEmbalagemAlterCriteriaFilterAll, null, null, null, ProdutoEmbalagemBeforeProcessFilters);
            return Json(responseViewModel);
        }

        private void ProdutoEmbalagemBeforeProcessFilters(UcGridPanelPresentation ucGridPanelPresentation, Dictionary<string, Dictionary<string, Filter>> filterSetDictionary)
        {
        }

        protected void ProdutoEmbalagemAlterCriteriaFilterAll(UcGridPanelPresentation ucGridPanelPresentation, IEntityManager em, IEntity entityInstance, Disjunction disjunction)
        {
            var searchValue = ucGridPanelPresentation.FilterAllTextValue;

            // Shorter terms add nothing. For example, "AB" skips the lookup, while "ABC" matches
            // references whose description starts with "ABC".
            if (searchValue != null && searchValue.Length >= 3)
            {
                // The grid entity must be a ProdutoCadastroTabelaPadraoVW, otherwise this cast
                // throws.
                var entity = (ProdutoCadastroTabelaPadraoVW)entityInstance;

                var produtoReferencia = new ProdutoReferenciaVO();
                var qc = QueryCommand.Of(em, produtoReferencia)
                    .Select(() => produtoReferencia.Produto.Id)
                    .Where(DetachedCriteria.New(() => produtoReferencia.Descricao.IsLike(searchValue, MatchMode.Start)));

                var list = qc.ToList<ProdutoReferenciaVO>();

                foreach (var item in list)
                {
                    // Each lambda captures its own loop item, so one term is added per reference
                    // row. Two references of the same product therefore give two identical terms.
                    disjunction.Add(() => entity.ProdutoEstoque.ProdutoEmbalagem.Produto.Id == item.Produto.Id);
                }
            }
        }
    }
}
