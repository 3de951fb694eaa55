/*
 * Serves product catalogue data for the Safe backend: groups, brands, sections, references,
 * products, kits, price tables, prices, stock and photos. Most exports pass a Safe view name to a
 * query builder from the extensions namespace and give the result to GetCsvResult. Kits build
 * their SQL inline, and stock reads its SQL from an embedded resource file. Photos return a
 * checksum, plus the image only when the caller's copy differs.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Models.Operacoes.Arquivo;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class ProdutoSafeRepository : SafeRepository, IProdutoRepository
    {
        public CsvResult GruposCsv()
        {
            return GetCsvResult<ProdutoGrupo>(this.ProdutoGrupoCsvQueryTuple(VW_PRODUTO_GRUPO_PDV));
        }

        public CsvResult MarcasCsv()
        {
            return GetCsvResult<ProdutoMarca>(this.ProdutoMarcaCsvQueryTuple(VW_PRODUTO_MARCA_PDV));
        }

        public CsvResult SecoesCsv()
        {
            return GetCsvResult<ProdutoSecao>(this.ProdutoSecaoCsvQueryTuple(VW_PRODUTO_SECAO_PDV));
        }

        public CsvResult ReferenciasCsv()
        {
            return GetCsvResult<ProdutoReferencia>(this.ProdutoReferenciaQuery(VW_PRODUTO_REFERENCIA_PDV));
        }

        public CsvResult ProdutoCsv(double tabelaPrecoId, double produtoId)
        {
            // The product queries read the product view with null as the builder's second
            // argument. This one filters by produtoId; the next two list all products or only
            // those in produtoIds.
            return GetCsvResult<Model.Models.Cadastros.Produto.Produto>(this.CsvQueryById(VW_PRODUTO_PDV, null, produtoId));
        }

        public CsvResult ProdutosCsv(double tabelaPrecoId)
        {
            return GetCsvResult<Model.Models.Cadastros.Produto.Produto>(this.CsvQuery(VW_PRODUTO_PDV, null));
        }

        public CsvResult ProdutosCsv(double tabelaPrecoId, IList<double> produtoIds)
        {
            return GetCsvResult<Model.Models.Cadastros.Produto.Produto>(this.CsvQueryByIds(VW_PRODUTO_PDV, null, produtoIds));
        }

        public CsvResult ProdutosAlteradosCsv(double tabelaPrecoId, System.DateTime dataHoraUltimaAtualizacao)
        {
            return GetCsvResult<Model.Models.Cadastros.Produto.Produto>(this.CsvQueryByDataHoraUltimaAtualizacao(VW_PRODUTO_PDV, null, dataHoraUltimaAtualizacao));
        }

        public CsvResult KitsCsv()
        {
            var model = new ProdutoKit();
            var fields = new Dictionary<string, string>();
            // The interpolated fields.Add calls run left to right while the string is built, so
            // they finish before GetCsvResult receives model, query and fields. The result of each
            // call becomes that column's alias. Ordering by main product, then component, keeps
            // the rows of one kit together.
            var query = $@"
                SELECT
	                K.cProdutoPrincipal AS {fields.Add(() => model.ProdutoPrincipalId)},
	                K.cProduto AS {fields.Add(() => model.ProdutoId)},
	                K.PrecoVenda AS {fields.Add(() => model.PrecoVenda)},
	                K.Quantidade AS {fields.Add(() => model.Quantidade)}
                FROM {VW_PRODUTO_KIT_PDV} K
                ORDER BY
					K.cProdutoPrincipal,
					K.cProduto";
            return GetCsvResult(model, query, fields);
        }

        public CsvResult TabelasPrecosCsv()
        {
            return GetCsvResult<TabelaPreco>(this.TabelaPrecoQuery(VW_TABELA_PRECO_PDV));
        }

        public CsvResult PrecosCsv()
        {
            return GetCsvResult<ProdutoTabelaPreco>(this.ProdutoTabelaPrecoQuery(VW_PRODUTO_TABELA_PRECO_PDV));
        }

        public IList<ProdutoEstoque> Estoques(IList<double> produtoIds)
        {
            var model = new ProdutoEstoque();
            // The SQL text comes from an embedded .sql resource named after the model. The whole
            // id list is bound as @cProduto, and the resource text decides how it is used. ToArray
            // runs the query before returning.
            var query = GetSelectTextFromResource(model);
            var parms = new Dictionary<string, object> { { "@cProduto", produtoIds } };
            return GetEntities(model, query, parms).ToArray();
        }

        public ArquivoImageResponse Imagem(double produtoId, string checksum)
        {
            // When no photo row exists, the response keeps its default values and carries neither
            // a checksum nor an image.
            var foto = GetEntity<ArquivoImageProduto>(this.ProdutoFotoQuery(VW_PRODUTO_FOTO_PDV, produtoId));
            var response = new ArquivoImageResponse();
            if (foto != null)
            {
                response.Checksum = SafeIntegratorBusiness.GetProdutoFotoChecksum(EmpresaId, foto);
                // The image is loaded only when the caller's checksum differs. A caller sending
                // the current checksum gets it back with Imagem unset, while a caller sending an
                // outdated checksum also receives the image.
                if (response.Checksum != checksum)
                {
                    response.Imagem = SafeIntegratorBusiness.GetImagem(foto, "Produtos");
                }
            }
            return response;
        }

        public ArquivoImageResponse GrupoImagem(double grupoId, string checksum)
        {
            return null;
        }

        public void FavoritarProduto(double produtoId, bool isFavorito)
        {
        }
    }
}
