/*
 * Answers product catalogue requests for the SAFE backend: marcas, secoes, referencias, products,
 * kits, price tables, stock and photos. Most methods pair a model type with a query that an
 * extension method builds over a SafeRepository view constant, and pass it to GetCsvResult,
 * GetEntities or GetEntity. KitsCsv writes its SQL inline, with column aliases produced through a
 * field dictionary. Estoques reads its SQL from an embedded resource named after the model.
 */
using Dapper;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using static Veltatec.Base.Constants.Variaveis;


namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class ProdutoSafeRepository : SafeRepository, IProdutoRepository
    {

        public ProdutoSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public CsvResultDTO MarcasCsv()
        {
            return GetCsvResult<ProdutoMarca>(this.ProdutoMarcaCsvQueryTuple(VW_PRODUTO_MARCA_PDV));
        }

        public CsvResultDTO SecoesCsv()
        {
            return GetCsvResult<ProdutoSecao>(this.ProdutoSecaoCsvQueryTuple(VW_PRODUTO_SECAO_PDV));
        }

        public CsvResultDTO ReferenciasCsv()
        {
            return GetCsvResult<ProdutoReferencia>(this.ProdutoReferenciaQuery(VW_PRODUTO_REFERENCIA_PDV));
        }

        public CsvResultDTO AdicionalCategoriasCsv()
        {
            return GetCsvResult<ProdutoAdicionalCategoria>();
        }

        public IList<ProdutoAdicionalCategoriaItem> AdicionalCategoriaItens(double produtoAdicionalCategoriaId)
        {
            return new ProdutoAdicionalCategoriaItem[] { };
        }

        public IList<ProdutoAdicionalCategoriaItem> AdicionalCategoriaModificadorItens(double produtoAdicionalCategoriaId, double produtoAdicionalCategoriaModificadorId)
        {
            return new ProdutoAdicionalCategoriaItem[] { };
        }

        public CsvResultDTO ProdutosCsv(double tabelaPrecoId)
        {
            return GetCsvResult<PelnoDex.PDV.Model.Models.Cadastros.Produto.Produto>(
                this.CsvQuery(VW_PRODUTO_PDV)
                );
        }

        public CsvResultDTO ProdutosCsv(double tabelaPrecoId, IList<double> produtoIds)
        {
            // Narrows the product export to the given ids through CsvQueryByIds, over the same
            // view used by the full export.
            return GetCsvResult<PelnoDex.PDV.Model.Models.Cadastros.Produto.Produto>(
                this.CsvQueryByIds(VW_PRODUTO_PDV, null, produtoIds)
                );
        }

        public CsvResultDTO ProdutosAlteradosCsv(double tabelaPrecoId, DateTime dataHoraUltimaAtualizacao)
        {
            // Uses the same view again, filtered through CsvQueryByDataHoraUltimaAtualizacao by
            // the last-update timestamp the caller supplies.
            return GetCsvResult<PelnoDex.PDV.Model.Models.Cadastros.Produto.Produto>(
                this.CsvQueryByDataHoraUltimaAtualizacao(VW_PRODUTO_PDV, null, dataHoraUltimaAtualizacao)
                );
        }

        public CsvResultDTO KitsCsv()
        {
            ProdutoKit model = new ProdutoKit();
            Dictionary<string, string> fields = new Dictionary<string, string>();

            // Each fields.Add call runs while the interpolated string is built, in column order,
            // and the text it returns becomes that column's alias. The aliases in the SQL and the
            // entries passed as fields therefore come from the same lambdas. Ordering by the main
            // product and then by the component keeps each kit's rows together and gives the same
            // order on every call.
            string matches = $@"
                SELECT
	                K.cProdutoPrincipal AS {fields.Add(() => model.ProdutoPrincipalId)},
	                K.cProduto AS {fields.Add(() => model.ProdutoId)},
	                K.PrecoVenda AS {fields.Add(() => model.PrecoVenda)},
	                K.Quantidade AS {fields.Add(() => model.Quantidade)}
                FROM {VW_PRODUTO_KIT_PDV} K
                ORDER BY
					K.cProdutoPrincipal,
					K.cProduto";

            return GetCsvResult(model, matches, fields);
        }

        public CsvResultDTO TabelaPrecosCsv()
        {
            return GetCsvResult<TabelaPreco>(
                this.TabelaPrecoQuery(VW_TABELA_PRECO_PDV)
                );
        }

        public CsvResultDTO ProdutoTabelaPrecosCsv(int? empresaId)
        {
            return GetCsvResult<ProdutoTabelaPreco>(
                this.ProdutoTabelaPrecoQuery(VW_PRODUTO_TABELA_PRECO_PDV, null)
                );
        }

        public IList<ProdutoEstoque> Estoques(IList<double> produtoIds)
        {
            ProdutoEstoque model = new ProdutoEstoque();
            // The SQL comes from the embedded resource named after the ProdutoEstoque model. If
            // that resource is missing or empty, InvalidOperationException is thrown. The resource
            // text must refer to @cProduto.
            string matches = GetSelectTextFromResource(model);
            // The whole id list is bound as the single value of @cProduto.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@cProduto", produtoIds }
            };
            // ToArray materialises the rows before returning, so the caller gets a fixed-size
            // array.
            return GetEntities(model, matches, parameters).ToArray();
        }

        public ArquivoImageProduto Foto(double produtoId)
        {
            return GetEntity<ArquivoImageProduto>(
                this.ProdutoFotoQuery(VW_PRODUTO_FOTO_PDV, produtoId)
                );
        }

    }
}
