/*
 * Serves product catalogue data for the point-of-sale by pairing a view name from the base class
 * with a query builder, then handing the query to the base class's GetCsvResult, GetEntities or
 * GetEntity. Most exports return CSV results, while add-on items and stock come back as
 * materialized arrays and the photo as a single entity. Queries that filter by company use the
 * EmpresaId given to the constructor, except the product price table export, which uses its own
 * argument.
 */
using Dapper;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Models.Cadastros.Promocao;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class ProdutoPelnoDexRepository : PelnoDexRepository, IProdutoRepository
    {
        #region Construtores

        /// <summary>
        /// The connection and company id go to the base repository, and every method below relies
        /// on them.
        /// </summary>
        public ProdutoPelnoDexRepository(DbConnection connection, int empresaId)
                : base(connection, empresaId)
        {
        }

        #endregion Construtores

        #region IProdutoRepository Membros

        #region Métodos Públicos

        /// <summary>
        /// Brands, sections, references and add-on categories are exported without passing
        /// EmpresaId to their query builders.
        /// </summary>
        public CsvResultDTO MarcasCsv()
        {
            return GetCsvResult<ProdutoMarca>(this.ProdutoMarcaCsvQueryTuple(VW_CAD_PRODUTO_MARCA_PDV));
        }

        public CsvResultDTO SecoesCsv()
        {
            return GetCsvResult<ProdutoSecao>(this.ProdutoSecaoCsvQueryTuple(VW_CAD_PRODUTO_SECAO_PDV));
        }

        public CsvResultDTO ReferenciasCsv()
        {
            return GetCsvResult<ProdutoReferencia>(this.ProdutoReferenciaQuery(VW_CAD_PRODUTO_REFERENCIA_PDV));
        }

        public CsvResultDTO AdicionalCategoriasCsv()
        {
            return GetCsvResult<ProdutoAdicionalCategoria>(this.ProdutoAdicionalCategoriaCsvQueryTuple(VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_PDV));
        }

        public IList<ProdutoAdicionalCategoriaItem> AdicionalCategoriaItens(double produtoAdicionalCategoriaId)
        {
            // This form lists the items of one add-on category. The modifier variant below adds
            // the modifier id and reads a separate view.
            var itens = GetEntities<ProdutoAdicionalCategoriaItem>(this.ProdutoAdicionalCategoriaItemQuery(VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_ITEM_PDV,
                                                                                                           produtoAdicionalCategoriaId: produtoAdicionalCategoriaId));

            // ToArray materializes the rows so the caller receives a fixed list.
            return itens.ToArray();
        }

        public IList<ProdutoAdicionalCategoriaItem> AdicionalCategoriaModificadorItens(double produtoAdicionalCategoriaId, double produtoAdicionalCategoriaModificadorId)
        {
            var itens = GetEntities<ProdutoAdicionalCategoriaItem>(this.ProdutoAdicionalCategoriaItemQuery(VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_ITEM_MODIFICADOR_PDV,
                                                                                                           produtoAdicionalCategoriaId: produtoAdicionalCategoriaId,
                                                                                                           produtoAdicionalCategoriaModificadorId: produtoAdicionalCategoriaModificadorId));

            return itens.ToArray();
        }

        /// <summary>
        /// Full product export for one price table and the repository's company. The overloads
        /// below narrow it to given ids or to rows changed since a timestamp.
        /// </summary>
        public CsvResultDTO ProdutosCsv(double tabelaPrecoId)
        {
            return GetCsvResult<Produto>(this.CsvQuery(VW_CAD_PRODUTO_PDV,
                                                       tabelaPrecoId,
                                                       EmpresaId));
        }

        public CsvResultDTO ProdutosCsv(double tabelaPrecoId, IList<double> produtoIds)
        {
            return GetCsvResult<Produto>(this.CsvQueryByIds(VW_CAD_PRODUTO_PDV,
                                                            tabelaPrecoId,
                                                            produtoIds,
                                                            EmpresaId));
        }

        public CsvResultDTO ProdutosAlteradosCsv(double tabelaPrecoId, System.DateTime dataHoraUltimaAtualizacao)
        {
            return GetCsvResult<Produto>(this.CsvQueryByDataHoraUltimaAtualizacao(VW_CAD_PRODUTO_PDV,
                                                                                  tabelaPrecoId,
                                                                                  dataHoraUltimaAtualizacao,
                                                                                  EmpresaId));
        }

        public CsvResultDTO KitsCsv()
        {
            var model = new ProdutoKit();

            var selects = new Dictionary<string, string>();

            // Each selects.Add call runs while the string is interpolated, left to right, so the
            // dictionary fills in column order and its return value is written after AS.
            string sql = $@"
                SELECT
	                K.cProdutoPrincipal AS {selects.Add(() => model.ProdutoPrincipalId)},
	                K.cProduto AS {selects.Add(() => model.ProdutoId)},
	                K.PrecoVenda AS {selects.Add(() => model.PrecoVenda)},
	                K.Quantidade AS {selects.Add(() => model.Quantidade)}
                FROM VwCad_ProdutoKitPDV K
                ORDER BY
					K.cProdutoPrincipal,
					K.cProduto";

            // Rows are ordered by main product and then by component, so a kit's lines come out
            // together; model, text and alias map go to GetCsvResult together.
            return GetCsvResult<ProdutoKit>(model, sql, selects);
        }

        public CsvResultDTO TabelaPrecosCsv()
        {
            return GetCsvResult<TabelaPreco>(this.TabelaPrecoQuery(VW_CAD_TABELA_PRECO_PDV));
        }

        /// <summary>
        /// Filters by the empresaId argument, which may be null, rather than by the company given
        /// to the constructor.
        /// </summary>
        public CsvResultDTO ProdutoTabelaPrecosCsv(int? empresaId)
        {
            return GetCsvResult<ProdutoTabelaPreco>(this.ProdutoTabelaPrecoQuery(VW_CAD_PRODUTO_TABELA_PRECO_PDV, empresaId));
        }

        public IList<ProdutoEstoque> Estoques(IList<double> produtoIds)
        {
            var modelos = new ProdutoEstoque();
            // The select text comes from a resource chosen by the model, so its parameter names
            // must match @cProduto and @cEmpresa below.
            var sql = GetSelectTextFromResource(modelos);
            // The id list is passed as one value, and the company always comes from the
            // repository, not from the caller.
            var pars = new Dictionary<string, object>
            {
                { "@cProduto", produtoIds },
                { "@cEmpresa", this.EmpresaId }};

            return this.GetEntities<ProdutoEstoque>(modelos, sql, pars).ToArray();
        }

        public ArquivoImageProduto Foto(double produtoId)
        {
            // Returns one photo entity for the product, read from the photo view.
            return GetEntity<ArquivoImageProduto>(this.ProdutoFotoQuery(VW_CAD_PRODUTO_FOTO_PDV, produtoId));
        }

        #endregion Métodos Públicos

        #endregion IProdutoRepository Membros
    }
}
