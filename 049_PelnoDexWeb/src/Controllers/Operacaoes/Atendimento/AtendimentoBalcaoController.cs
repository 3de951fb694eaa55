/*
 * Serves a product search grid for an attendance and a check for generated billing entries, over
 * Web API. GetProdutosGridData runs the base grid query with two callbacks.
 * AlterProdutoCriteriaReferencia adds OR terms that match product reference descriptions.
 * ProcessProdutoPesquisaAtendimentoList attaches the attendance's non-cancelled items to the
 * matching result rows. When at least one row matches, the item field paths are added to the
 * request's access paths. Two static expression lists, built on first use and shared by every
 * request, define which item fields are loaded and which paths are added.
 */
using Veltatec.Api.Client.Helpers;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Utils;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Web.Http;
using PelnoDex.Web.Controllers.Generic;
using PelnoDex.Web.Presentation.Operacoes.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Presentation.Generic;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.ViewModels.Generic;

namespace PelnoDex.Web.Controllers.Operacaoes.Atendimento {
    public class AtendimentoBalcaoController : UcGridPanelBaseController {

	    /// <summary>
	    /// Static caches behind the lowercase properties below; each is null until its property is
	    /// first read, then reused by every controller instance.
	    /// </summary>
	    private static ICollection<Expression<Func<object>>> GridProdutosBeforeFillStoreAtendimentoItemExpressionList;
        private static ICollection<Expression<Func<object>>> GridProdutosBeforeFillStoreProdutoPesquisaAtendimentoExpressionList;

        private static ICollection<Expression<Func<object>>> gridProdutosBeforeFillStoreAtendimentoItemExpressionList {
		    get {
		        // This instance only roots the lambdas so their member paths can be taken from
		        // them; `??` builds the list once and returns the cached list on later reads.
		        AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
                GridProdutosBeforeFillStoreAtendimentoItemExpressionList = GridProdutosBeforeFillStoreAtendimentoItemExpressionList ?? ExpressionList.New<object>(
					() => atendimentoItemVO.ProdutoEmbalagem.Id,
                    () => atendimentoItemVO.Quantidade,
                    () => atendimentoItemVO.ValorTotalBruto,
                    () => atendimentoItemVO.ValorTotalLiquido,
                    () => atendimentoItemVO.ValorUnitarioBruto,
                    () => atendimentoItemVO.ValorUnitarioLiquido,
                    () => atendimentoItemVO.Estado,
                    () => atendimentoItemVO.DescontoProdutoValor,
                    () => atendimentoItemVO.DescontoValor,
                    () => atendimentoItemVO.AcrescimoProdutoValor,
                    () => atendimentoItemVO.AcrescimoValor,
                    () => atendimentoItemVO.OutrasDespesasProdutoValor,
                    () => atendimentoItemVO.OutrasDespesasValor,
                    () => atendimentoItemVO.IdTabelaPreco);
		        return GridProdutosBeforeFillStoreAtendimentoItemExpressionList;
		    }
		}

        /// <summary>
        /// Same fourteen fields as the item list, but reached through
        /// ProdutoPesquisaAtendimentoVC.AtendimentoItem, so the resulting paths carry that prefix;
        /// AddAtendimentoAccessPaths uses them.
        /// </summary>
        private static ICollection<Expression<Func<object>>> gridProdutosBeforeFillStoreProdutoPesquisaAtendimentoExpressionList {
            get {
                ProdutoPesquisaAtendimentoVC produtoPesquisaAtendimento = new ProdutoPesquisaAtendimentoVC();
                GridProdutosBeforeFillStoreProdutoPesquisaAtendimentoExpressionList = GridProdutosBeforeFillStoreProdutoPesquisaAtendimentoExpressionList ?? ExpressionList.New<object>(
                    () => produtoPesquisaAtendimento.AtendimentoItem.ProdutoEmbalagem.Id,
                    () => produtoPesquisaAtendimento.AtendimentoItem.Quantidade,
                    () => produtoPesquisaAtendimento.AtendimentoItem.ValorTotalBruto,
                    () => produtoPesquisaAtendimento.AtendimentoItem.ValorTotalLiquido,
                    () => produtoPesquisaAtendimento.AtendimentoItem.ValorUnitarioBruto,
                    () => produtoPesquisaAtendimento.AtendimentoItem.ValorUnitarioLiquido,
                    () => produtoPesquisaAtendimento.AtendimentoItem.Estado,
                    () => produtoPesquisaAtendimento.AtendimentoItem.DescontoProdutoValor,
                    () => produtoPesquisaAtendimento.AtendimentoItem.DescontoValor,
                    () => produtoPesquisaAtendimento.AtendimentoItem.AcrescimoProdutoValor,
                    () => produtoPesquisaAtendimento.AtendimentoItem.AcrescimoValor,
                    () => produtoPesquisaAtendimento.AtendimentoItem.OutrasDespesasProdutoValor,
                    () => produtoPesquisaAtendimento.AtendimentoItem.OutrasDespesasValor,
                    () => produtoPesquisaAtendimento.AtendimentoItem.IdTabelaPreco);
                return GridProdutosBeforeFillStoreProdutoPesquisaAtendimentoExpressionList;
            }
        }

        [HttpPost]
        public IHttpActionResult GetProdutosGridData(AtendimentoBalcaoProdutosUcGridPanelPresentation requestPresentation) {
            // Passes the item-attaching method and the reference-search method as callbacks to the
            // base query; the two nulls leave the other callback slots unset.
            UcGridPanelViewModel responseViewModel = this.GetEntityQuery<UcGridPanelViewModel>(
                requestPresentation,
                null,
                this.ProcessProdutoPesquisaAtendimentoList,
                null,
                this.AlterProdutoCriteriaReferencia);
            return Json(responseViewModel);
        }

        [HttpPost]
        public bool TemFaturamentoGerado([FromBody]string atendimentoPrimaryKey) {
            // A null or empty key is rejected before any data access.
            if (StringUtils.IsEmpty(atendimentoPrimaryKey)) {
                throw new ArgumentNullException("atendimentoPrimaryKey");
            }

            AtendimentoVO atendimento = new AtendimentoVO();
            atendimento.SetPrimaryKey(atendimentoPrimaryKey, true);
            // The answer is true for any positive count, e.g. 2 gives true and 0 gives false.
            var count = AtendimentoFaturamentoBusiness.CountLancamentosGerados(atendimento);
            if (count > 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Widens the text filter: for a search of three or more characters, each product whose
        /// reference description starts with the text becomes one OR term on the product id. For
        /// example, "ABC" also finds products with a reference "ABC-10". Shorter or null searches,
        /// or no matching references, add nothing. A product with two matching references gets two
        /// identical terms.
        /// </summary>
        protected void AlterProdutoCriteriaReferencia(UcGridPanelPresentation requestPresentation, Veltatec.Data.Framework.Manager.IEntityManager em, IEntity entityInstance, Disjunction disjunction) {
            var searchValue = requestPresentation.FilterAllTextValue;
            if (searchValue != null && searchValue.Length >= 3) {
                ProdutoPesquisaAtendimentoVC entity = new ProdutoPesquisaAtendimentoVC();
                ProdutoReferenciaVO produtoReferencia = new ProdutoReferenciaVO();
                QueryCommand selectQueryCommand = QueryCommand.Of(em, produtoReferencia)
                    .Select(() => produtoReferencia.Produto.Id)
                    .Where(DetachedCriteria.New(() => produtoReferencia.Descricao.IsLike(searchValue, MatchMode.Start)));
                var list = selectQueryCommand.ToList<ProdutoReferenciaVO>();
                foreach(var item in list) {
                    // Each loop pass captures its own item, so every term compares against a
                    // different product id.
                    disjunction.Add(() => entity.ProdutoEmbalagem.Produto.Id == item.Produto.Id);
                }
            }
        }

        /// <summary>
        /// Runs after the grid query and loads only the listed item fields. The items must belong
        /// to the attendance named by AtendimentoPrimaryKey, belong to the same company, and not be
        /// cancelled. Each item is then placed on the result row for the same product packaging.
        /// </summary>
        protected void ProcessProdutoPesquisaAtendimentoList(UcGridPanelPresentation requestPresentation, UcGridPanelViewModel responseViewModel, IList<IEntity> entityList, QueryCommand query) {
            AtendimentoBalcaoProdutosUcGridPanelPresentation buscaProdutosPresentation = (AtendimentoBalcaoProdutosUcGridPanelPresentation)requestPresentation;
            AtendimentoVO atendimento = new AtendimentoVO();
            atendimento.SetPrimaryKey(buscaProdutosPresentation.AtendimentoPrimaryKey);

            AtendimentoItemVO itemInstance = new AtendimentoItemVO();
            IList<AtendimentoItemVO> atendimentoItemList = itemInstance.GetAll(gridProdutosBeforeFillStoreAtendimentoItemExpressionList,
                DetachedCriteria.New(
                        () => itemInstance.Atendimento.Id == atendimento.Id,
                        () => itemInstance.Atendimento.Empresa.Id == atendimento.Empresa.Id,
                        () => itemInstance.Estado != PelnoDex.Domain.Enums.Atendimento.AtendimentoItemEstadoEnum.Cancelado
                )
            );

            // The result rows are keyed by packaging primary key, so they must have distinct
            // packagings; otherwise ToDictionary throws.
            var atendimentoItemLookupDictionary = entityList.Cast<ProdutoPesquisaAtendimentoVC>().ToDictionary((entity) => entity.ProdutoEmbalagem.PrimaryKey);

            bool accessPathsAdded = false;
            // Items whose packaging is not among the current result rows are skipped. If several
            // items share one packaging, the last one assigned wins.
            foreach (var atendimentoItem in atendimentoItemList) {
                if (atendimentoItemLookupDictionary.ContainsKey(atendimentoItem.ProdutoEmbalagem.PrimaryKey)) {
                    atendimentoItemLookupDictionary[atendimentoItem.ProdutoEmbalagem.PrimaryKey].AtendimentoItem = atendimentoItem;
                    // The paths are added at most once per request, and only when some row
                    // received an item, so rows without items leave the request unchanged.
                    if (!accessPathsAdded) {
                        this.AddAtendimentoAccessPaths(requestPresentation);
                        accessPathsAdded = true;
                    }
                }
            }
        }

        private void AddAtendimentoAccessPaths(UcGridPanelPresentation requestPresentation) {
            // Each item expression becomes its full dotted path, which AddUnique adds to the
            // request's access paths.
            foreach (var item in gridProdutosBeforeFillStoreProdutoPesquisaAtendimentoExpressionList) {
                string column = item.GetFullQualifiedAccessPath();
                requestPresentation.AccessPaths.AddUnique<string>(column);
            }
        }
    }
}
