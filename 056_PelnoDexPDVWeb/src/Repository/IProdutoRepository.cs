/*
 * Disposable contract for Produto data. It offers CSV exports of marcas, secoes, referencias,
 * adicional categorias, kits and tabelas de preco. Produto CSVs are always tied to a
 * tabelaPrecoId, either whole, for a list of produto ids, or for changes since a DateTime. It also
 * returns stock and adicional categoria item lists and a product photo.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IProdutoRepository : IDisposable
    {
        CsvResultDTO MarcasCsv();

        CsvResultDTO SecoesCsv();

        CsvResultDTO ReferenciasCsv();

        CsvResultDTO AdicionalCategoriasCsv();

        CsvResultDTO ProdutosCsv(double tabelaPrecoId);

        CsvResultDTO ProdutosCsv(double tabelaPrecoId
                               , IList<double> produtoIds
                               );

        CsvResultDTO ProdutosAlteradosCsv(double tabelaPrecoId
                                        , DateTime dataHoraUltimaAtualizacao
                                        );

        CsvResultDTO KitsCsv();

        CsvResultDTO TabelaPrecosCsv();

        /// <summary>
        /// Unlike the other exports here, this one takes a nullable empresaId, matching the
        /// optional empresa filter used by the CSV query builders.
        /// </summary>
        CsvResultDTO ProdutoTabelaPrecosCsv(int? empresaId);

        IList<ProdutoEstoque> Estoques(IList<double> produtoIds);

        IList<ProdutoAdicionalCategoriaItem> AdicionalCategoriaItens(double produtoAdicionalCategoriaId);

        /// <summary>
        /// This overload narrows AdicionalCategoriaItens to one modificador id within the given
        /// categoria.
        /// </summary>
        IList<ProdutoAdicionalCategoriaItem> AdicionalCategoriaModificadorItens(double produtoAdicionalCategoriaId
                                                                              , double produtoAdicionalCategoriaModificadorId
                                                                              );

        ArquivoImageProduto Foto(double produtoId);
    }
}
