/*
 * Exports the product catalog for the point of sale: groups, brands, sections, references,
 * products, kits, price tables and prices as CSV, plus stock, image and favorite operations. Most
 * CSV methods pair a query-building extension with the inherited GetCsvResult, and the product,
 * price-table, price and stock queries also receive the current EmpresaId. Products can be fetched
 * four ways over the same view and price table: one id, all of them, a list of ids, or those
 * changed since a timestamp. Both image methods compute a checksum and send image content only
 * when it differs from the checksum the caller already holds.
 */
using PelnoDex.Business.Enums;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Models.Operacoes.Arquivo;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class ProdutoPelnoDexRepository : PelnoDexRepository, Contracts.IProdutoRepository
    {
        public CsvResult GruposCsv()
        {
            return GetCsvResult<ProdutoGrupo>(this.ProdutoGrupoCsvQueryTuple<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_GRUPO_PDV));
        }

        public CsvResult MarcasCsv()
        {
            return GetCsvResult<ProdutoMarca>(this.ProdutoMarcaCsvQueryTuple<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_MARCA_PDV));
        }

        public CsvResult SecoesCsv()
        {
            return GetCsvResult<ProdutoSecao>(this.ProdutoSecaoCsvQueryTuple<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_SECAO_PDV));
        }

        public CsvResult ReferenciasCsv()
        {
            return GetCsvResult<ProdutoReferencia>(this.ProdutoReferenciaQuery<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_REFERENCIA_PDV));
        }

        public CsvResult ProdutoCsv(double tabelaPrecoId, double produtoId)
        {
            return GetCsvResult<Model.Models.Cadastros.Produto.Produto>(this.CsvQueryById<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_PDV, tabelaPrecoId, produtoId, EmpresaId));
        }

        public CsvResult ProdutosCsv(double tabelaPrecoId)
        {
            return GetCsvResult<Model.Models.Cadastros.Produto.Produto>(this.CsvQuery<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_PDV, tabelaPrecoId, EmpresaId));
        }

        public CsvResult ProdutosCsv(double tabelaPrecoId, IList<double> produtoIds)
        {
            return GetCsvResult<Model.Models.Cadastros.Produto.Produto>(this.CsvQueryByIds<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_PDV, tabelaPrecoId, produtoIds, EmpresaId));
        }

        /// <summary>
        /// dataHoraUltimaAtualizacao is the caller's last sync time; only products the query finds
        /// changed after it are exported.
        /// </summary>
        public CsvResult ProdutosAlteradosCsv(double tabelaPrecoId, DateTime dataHoraUltimaAtualizacao)
        {
            return GetCsvResult<Model.Models.Cadastros.Produto.Produto>(this.CsvQueryByDataHoraUltimaAtualizacao<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_PDV, tabelaPrecoId, dataHoraUltimaAtualizacao, EmpresaId));
        }

        /// <summary>
        /// Builds its SQL inline instead of using an extension query. Each lambda names a property
        /// of the blank model, and the value returned by propertyMappings.Add becomes the column
        /// alias. The filled dictionary, the model and the query then go to GetCsvResult together.
        /// Rows are ordered by main product, then component, so each kit's components come out as
        /// consecutive rows.
        /// </summary>
        public CsvResult KitsCsv()
        {
            var model = new ProdutoKit();

            var propertyMappings = new Dictionary<string, string>();

            var query = $@"
                SELECT
	                K.cProdutoPrincipal AS {propertyMappings.Add(() => model.ProdutoPrincipalId)},
	                K.cProduto AS {propertyMappings.Add(() => model.ProdutoId)},
	                K.PrecoVenda AS {propertyMappings.Add(() => model.PrecoVenda)},
	                K.Quantidade AS {propertyMappings.Add(() => model.Quantidade)}
                FROM VwCad_ProdutoKitPDV K
                ORDER BY
					K.cProdutoPrincipal,
					K.cProduto";

            return GetCsvResult(model, query, propertyMappings);
        }

        public CsvResult TabelasPrecosCsv()
        {
            return GetCsvResult<TabelaPreco>(this.TabelaPrecoQuery<ProdutoPelnoDexRepository>(VW_CAD_TABELA_PRECO_PDV, EmpresaId));
        }

        public CsvResult PrecosCsv()
        {
            return GetCsvResult<ProdutoTabelaPreco>(this.ProdutoTabelaPrecoQuery<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_TABELA_PRECO_PDV, EmpresaId));
        }

        public IList<ProdutoEstoque> Estoques(IList<double> produtoIds)
        {
            var entity = new ProdutoEstoque();

            var selectText = GetSelectTextFromResource(entity);

            var parameters = new Dictionary<string, object>
            {
                { "@cProduto", produtoIds },
                { "@cEmpresa", EmpresaId }
            };

            return GetEntities<ProdutoEstoque>(entity, selectText, parameters).ToArray();
        }

        /// <summary>
        /// With no photo row the response stays empty. If the caller sends checksum X and the
        /// server also computes X, only Checksum is filled. If the server computes Y, Imagem is
        /// filled as well, so unchanged images are not resent.
        /// </summary>
        public ArquivoImageResponse Imagem(double produtoId, string checksum)
        {
            var image = GetEntity<ArquivoImageProduto>(this.ProdutoFotoQuery<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_FOTO_PDV, produtoId));

            var response = new ArquivoImageResponse();

            if (image != null)
            {
                response.Checksum = PelnoDexIntegratorBusiness.GetChecksum(image);

                if (response.Checksum != checksum)
                {
                    // Reads HttpContext.Current.Request.Url, so this only works inside an ASP.NET
                    // request; outside one, HttpContext.Current is null.
                    response.Imagem = PelnoDexIntegratorBusiness.GetImagem(HttpContext.Current.Request.Url, image.CadastroId, ImageConfigEnum.ProdutoCadastro);
                }
            }

            return response;
        }

        /// <summary>
        /// Same checksum flow as Imagem, but it reads the group photo view into ArquivoImage and
        /// builds the image with the GrupoPDV setting.
        /// </summary>
        public ArquivoImageResponse GrupoImagem(double grupoId, string checksum)
        {
            var image = GetEntity<ArquivoImage>(this.GrupoImagemQuery<ProdutoPelnoDexRepository>(VW_CAD_PRODUTO_GRUPO_FOTO_PDV, grupoId));

            var response = new ArquivoImageResponse();

            if (image != null)
            {
                response.Checksum = PelnoDexIntegratorBusiness.GetChecksum(image);

                if (response.Checksum != checksum)
                {
                    response.Imagem = PelnoDexIntegratorBusiness.GetImagem(HttpContext.Current.Request.Url, image.CadastroId, ImageConfigEnum.GrupoPDV);
                }
            }

            return response;
        }

        /// <summary>
        /// Runs no query of its own; it hands the company, product and flag to the integrator
        /// business layer.
        /// </summary>
        public void FavoritarProduto(double produtoId, bool isFavorito)
        {
            PelnoDexIntegratorBusiness.FavoritarProdutoEmbalagem(EmpresaId, produtoId, isFavorito);
        }
    }
}
