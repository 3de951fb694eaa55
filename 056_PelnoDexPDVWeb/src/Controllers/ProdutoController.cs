/*
 * Serves product data to clients: CSVs of groups, brands, sections, references, kits, price tables
 * and prices; products for a price table id; stock for a list of product ids; group and product
 * images; and a favourite flag. Every action calls ValidateResquest on the shared context and
 * repository, makes a repository call, wraps the result in Ok, and turns any exception into a 500
 * response. Only Produtos chooses between two repository calls. The other actions pass their route
 * or body values straight through.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Models.Operacoes.Arquivo;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/produto")]
    public class ProdutoController : BaseApiController
    {
        private readonly IProdutoRepository _produtoRepository;

        public ProdutoController(
            DbContext dbContext,
            IProdutoRepository produtoRepository)
        {
            DbContext = dbContext;
            _produtoRepository = produtoRepository;
        }

        [Route("grupos")]
        [HttpGet]
        public IHttpActionResult Grupos()
        {
            try
            {
                // Validation comes before the query in every action here, so a throw from
                // ValidateResquest lands in the catch before the repository is used.
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.GruposCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("marcas")]
        [HttpGet]
        public IHttpActionResult Marcas()
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.MarcasCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("secoes")]
        [HttpGet]
        public IHttpActionResult Secoes()
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.SecoesCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("referencias")]
        [HttpGet]
        public IHttpActionResult Referencias()
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.ReferenciasCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// The route gives the price table id first and the product id second, and the route
        /// matches only when both parse as doubles.
        /// </summary>
        [Route("produtoPorId/{tabelaPrecoId:double}/{produtoId:double}")]
        [HttpGet]
        public IHttpActionResult Produto(double tabelaPrecoId, double produtoId)
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.ProdutoCsv(tabelaPrecoId, produtoId));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// The last segment is optional. When it is missing or empty, the full product CSV for the
        /// price table is returned; otherwise only ProdutosAlteradosCsv is queried, starting from
        /// that moment.
        /// </summary>
        [Route("produtos/{tabelaPrecoId:double}/{dataHoraUltimaAtualizacao?}")]
        [HttpGet]
        public IHttpActionResult Produtos(double tabelaPrecoId, string dataHoraUltimaAtualizacao = null)
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                if (!string.IsNullOrEmpty(dataHoraUltimaAtualizacao))
                {
                    // The timestamp must use the yyyyMMddHHmmss layout: fourteen digits with no
                    // separators, running from the four-digit year down to seconds.
                    return Ok(_produtoRepository.ProdutosAlteradosCsv(tabelaPrecoId, dataHoraUltimaAtualizacao.ToDateTime("yyyyMMddHHmmss")));
                }

                return Ok(_produtoRepository.ProdutosCsv(tabelaPrecoId));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// The price table id comes from the route and the product ids from the JSON body, so one
        /// request can fetch any chosen subset of products for that table.
        /// </summary>
        [Route("produtosPorIds/{tabelaPrecoId:double}")]
        [HttpPost]
        public IHttpActionResult ProdutosPorIds(double tabelaPrecoId, [FromBody] IList<double> produtoIds)
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.ProdutosCsv(tabelaPrecoId, produtoIds));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("kits")]
        [HttpGet]
        public IHttpActionResult Kits()
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.KitsCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("tabelasPrecos")]
        [HttpGet]
        public IHttpActionResult TabelasPrecos()
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.TabelasPrecosCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("precos")]
        [HttpGet]
        public IHttpActionResult Precos()
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.PrecosCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// The product ids are read from the JSON request body as a list of numbers. The
        /// repository's Estoques result is returned as it is.
        /// </summary>
        [Route("estoques")]
        [HttpPost]
        public IHttpActionResult Estoques([FromBody] IList<double> produtoIds)
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.Estoques(produtoIds));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// The checksum segment is optional and is an empty string when the URL ends after the
        /// group id. It is passed together with the id to GrupoImagem.
        /// </summary>
        [Route("grupoImagem/{grupoId:double}/{checksum?}")]
        [HttpGet]
        public IHttpActionResult GrupoImagem(double grupoId, string checksum = "")
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.GrupoImagem(grupoId, checksum));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// This follows the same pattern as GrupoImagem but is keyed by product id, with the
        /// checksum defaulting to an empty string when omitted.
        /// </summary>
        [Route("imagem/{produtoId:double}/{checksum?}")]
        [HttpGet]
        public IHttpActionResult Imagem(double produtoId, string checksum = "")
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                return Ok(_produtoRepository.Imagem(produtoId, checksum));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// Both values come from the route. isFavorito must read as true or false for the route to
        /// match.
        /// </summary>
        [Route("favoritarProduto/{produtoId:double}/{isFavorito:bool}")]
        [HttpPost]
        public IHttpActionResult FavoritarProduto(double produtoId,  bool isFavorito)
        {
            try
            {
                ValidateResquest(DbContext, _produtoRepository);

                _produtoRepository.FavoritarProduto(produtoId,  isFavorito);

                // Success returns 200 with no body. Only a thrown exception, sent back as a 500,
                // tells the client that the call failed.
                return Ok();
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
