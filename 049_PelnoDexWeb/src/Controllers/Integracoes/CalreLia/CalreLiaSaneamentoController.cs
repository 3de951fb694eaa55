/*
 * Serves grid requests for the fiscal sanitation screen. Three endpoints run the base
 * GetEntityQuery pipeline with their own callbacks, and one builds its grid response directly from
 * a business-layer list. The callbacks share one input, the CalreLiaSaneamentoFiscalPrimaryKey
 * entry in CustomParameters. Each callback turns that entry into a CalreLiaSaneamentoFiscalVO
 * through SetPrimaryKey, then passes it to CalreLiaSaneamentoBusiness or into the criteria.
 * Criteria callbacks narrow the query before it runs, and the entity-list callback fills the
 * response view model's counters after it runs. Each callback creates its own business instance
 * from the controller's Empresa and Usuario.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using PelnoDex.Business.Integracoes.CalreLia;
using PelnoDex.Domain.Entities.CalreLia;
using PelnoDex.Web.Controllers.Generic;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Presentation.Generic;
using PelnoDex.Web.ViewModels.Generic;
using PelnoDex.Web.ViewModels.Integracoes.CalreLia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace PelnoDex.Web.Controllers.Integracoes.CalreLia
{
    public partial class CalreLiaSaneamentoController : UcGridPanelBaseController
    {
        [HttpPost]
        public IHttpActionResult GetProdutoEmbalagensNaoSaneados(UcGridPanelPresentation requestPresentation)
        {
            // This endpoint reuses the entity-list callback of GetSaneamentoFiscalItems, so its
            // response carries the same six counters. Only the criteria step differs, and that
            // step is delegated to the business layer.
            var responseViewModel = GetEntityQuery<CalreLiaSaneamentoRequestViewModel>(requestPresentation,
                null,
                GetSaneamentoFiscalItems_ProcessEntityList,
                null,
                null,
                GetProdutoEmbalagensNaoSaneados_AlterCriteria);

            return Json(responseViewModel);
        }

        [HttpPost]
        public IHttpActionResult GetSaneamentoFiscalItems(UcGridPanelPresentation requestPresentation)
        {
            var responseViewModel = GetEntityQuery<CalreLiaSaneamentoRequestViewModel>(requestPresentation,
                null,
                GetSaneamentoFiscalItems_ProcessEntityList,
                null,
                null,
                GetSaneamentoFiscalItems_AlterCriteria);

            return Json(responseViewModel);
        }

        [HttpPost]
        public IHttpActionResult ConsultaProdutoEmbalagens(UcGridPanelPresentation requestPresentation)
        {
            var responseViewModel = GetEntityQuery<UcGridPanelViewModel>(requestPresentation,
                null,
                null,
                null,
                null,
                ConsultaProdutoEmbalagens_AlterCriteria);

            return Json(responseViewModel);
        }

        [HttpPost]
        public IHttpActionResult ConsultaProdutoPorDescricao(UcGridPanelPresentation requestPresentation)
        {
            var business = new CalreLiaSaneamentoBusiness(Empresa, Usuario);
            // The grid's free-text value is the only search input passed to the business layer.
            var calreLiaConsultaProdutoPorDescricaoVO = business.GetConsultaProdutoPorDescricaoList(requestPresentation.FilterAllTextValue);
            // Each element must implement IEntity, otherwise Cast throws when ToList enumerates
            // it.
            var entityList = calreLiaConsultaProdutoPorDescricaoVO.Cast<Veltatec.Domain.Contracts.Contracts.IEntity>().ToList();
            // The total count is the size of the returned list, so a search that returns 12 rows
            // reports a total of 12 to the grid.
            var prepareDataDTO = new UcGridPanelDataPrepareDTO<UcGridPanelViewModel>(requestPresentation, entityList, calreLiaConsultaProdutoPorDescricaoVO.Count);
            var responseViewModel = UcGridPanelBaseController.GetJsonData(prepareDataDTO);
            return Json(responseViewModel);
        }

        private void GetProdutoEmbalagensNaoSaneados_AlterCriteria(UcGridPanelPresentation requestPresentation, IEntityManager em, DetachedCriteria detachedCriteria, PaginationConfig paginationConfig)
        {
            //Recuperando a entidade de saneamento fiscal de produtos
            var business = new CalreLiaSaneamentoBusiness(Empresa, Usuario);

            // The key is read by indexer without a ContainsKey check, so a request lacking
            // CalreLiaSaneamentoFiscalPrimaryKey fails here, unlike
            // GetSaneamentoFiscalItems_AlterCriteria.
            var calreLiaSaneamentoFiscalPrimaryKey = requestPresentation.CustomParameters["CalreLiaSaneamentoFiscalPrimaryKey"].FormatString();
            
            var entity = new CalreLiaSaneamentoFiscalVO();
            // The VO carries the key into the business call, which adds its own conditions to
            // detachedCriteria.
            entity.SetPrimaryKey(calreLiaSaneamentoFiscalPrimaryKey);

            business.GetProdutoEmbalagemComEanValidoBuildDetachedCriteria(em, entity, detachedCriteria);
        }

        private void GetSaneamentoFiscalItems_ProcessEntityList(UcGridPanelPresentation requestPresentation, CalreLiaSaneamentoRequestViewModel responseViewModel, IList<Veltatec.Domain.Contracts.Contracts.IEntity> entityList, QueryCommand query)
        {
            // The key is read by indexer, so every request routed through this callback must
            // include CalreLiaSaneamentoFiscalPrimaryKey. This holds for both endpoints that use
            // the callback.
            var calreLiaSaneamentoFiscalPrimaryKey = requestPresentation.CustomParameters["CalreLiaSaneamentoFiscalPrimaryKey"].FormatString();

            var calreLiaSaneamentoFiscalVO = new CalreLiaSaneamentoFiscalVO();
            calreLiaSaneamentoFiscalVO.SetPrimaryKey(calreLiaSaneamentoFiscalPrimaryKey);

            var business = new CalreLiaSaneamentoBusiness(Empresa, Usuario);
            // The total is computed without the sanitation record. The five counters that follow
            // are all computed for the record built from the key, each through a separate business
            // call.
            responseViewModel.ProdutoEmbalagemTotalQtd = business.GetProdutoEmbalagemQtd();
            responseViewModel.SelecionadosQtd = business.GetProdutoEmbalagemSelecionadosQtd(calreLiaSaneamentoFiscalVO);
            responseViewModel.PendentesQtd = business.GetProdutoEmbalagemPendentesQtd(calreLiaSaneamentoFiscalVO);
            responseViewModel.EncontradosQtd = business.GetProdutoEmbalagemEncontradosQtd(calreLiaSaneamentoFiscalVO);
            responseViewModel.NaoEncontradosQtd = business.GetProdutoEmbalagemNaoEncontradosQtd(calreLiaSaneamentoFiscalVO);
            responseViewModel.SaneadosQtd = business.GetProdutoEmbalagemSaneadosQtd(calreLiaSaneamentoFiscalVO);
        }

        private void GetSaneamentoFiscalItems_AlterCriteria(UcGridPanelPresentation requestPresentation, IEntityManager em, DetachedCriteria detachedCriteria, PaginationConfig paginationConfig)
        {
            // Without the key, no condition is added here and the items are not narrowed to a
            // single sanitation record.
            if (requestPresentation.CustomParameters.ContainsKey("CalreLiaSaneamentoFiscalPrimaryKey"))
            {
                var calreLiaSaneamentoFiscalPrimaryKey = requestPresentation.CustomParameters["CalreLiaSaneamentoFiscalPrimaryKey"].FormatString();

                var calreliaSaneamentoFiscal = new CalreLiaSaneamentoFiscalVO();
                calreliaSaneamentoFiscal.SetPrimaryKey(calreLiaSaneamentoFiscalPrimaryKey);

                var calreliaSaneamentoFiscalItem = new CalreLiaSaneamentoFiscalItemVO();

                // The lambdas are read as criteria expressions. The fresh item VO names the
                // queried entity's property paths, and the other VO supplies the values compared
                // against, so both the record Id and its Empresa Id must match.
                detachedCriteria.Add(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Id == calreliaSaneamentoFiscal.Id);
                detachedCriteria.Add(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Empresa.Id == calreliaSaneamentoFiscal.Empresa.Id);
            }
        }
    }
}
