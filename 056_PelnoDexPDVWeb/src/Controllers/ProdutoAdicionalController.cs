/*
 * Exposes GET endpoints for product categories, for a category's items and for a category's
 * modifier items. Each one calls ValidateResquest on the shared context and repository, makes one
 * repository call wrapped in Ok, and returns any exception as a 500 response.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/produtoAdicional")]
    public class ProdutoAdicionalController : BaseApiController
    {
        private readonly IProdutoAdicionalRepository _produtoAdicionalRepository;

        public ProdutoAdicionalController(DbContext dbContext,
            IProdutoAdicionalRepository produtoAdicionalRepository)
        {
            DbContext = dbContext;
            _produtoAdicionalRepository = produtoAdicionalRepository;
        }

        [Route("categorias")]
        [HttpGet]
        public IHttpActionResult Categorias()
        {
            try
            {
                ValidateResquest(DbContext, _produtoAdicionalRepository);

                return Ok(_produtoAdicionalRepository.CategoriasCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// Because of the double constraint, a categoriaId segment that does not parse as a double
        /// fails to match this route, and the action is never reached.
        /// </summary>
        [Route("itens/{categoriaId:double}")]
        [HttpGet]
        public IHttpActionResult CategoriaItens(double categoriaId)
        {
            try
            {
                ValidateResquest(DbContext, _produtoAdicionalRepository);

                return Ok(_produtoAdicionalRepository.CategoriaItens(categoriaId));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// Both segments must parse as doubles. They are passed to the repository in route order:
        /// category id first, then modifier category id.
        /// </summary>
        [Route("modificadoresItens/{categoriaId:double}/{categoriaModificadorId:double}")]
        [HttpGet]
        public IHttpActionResult CategoriaModificadoresItens(double categoriaId, double categoriaModificadorId)
        {
            try
            {
                ValidateResquest(DbContext, _produtoAdicionalRepository);

                return Ok(_produtoAdicionalRepository.CategoriaModificadoresItens(categoriaId, categoriaModificadorId));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
