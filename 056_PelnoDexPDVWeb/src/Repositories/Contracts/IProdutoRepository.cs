/*
 * Extends IRepository with catalog exports: CSV of groups, brands, sections, references, kits,
 * price tables, prices and products priced by a table, plus stock lists, images and a favorite
 * flag.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Models.Operacoes.Arquivo;
using PelnoDex.PDV.Model.Results;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IProdutoRepository : IRepository, IDisposable
    {
        CsvResult GruposCsv();
        CsvResult MarcasCsv();
        CsvResult SecoesCsv();
        CsvResult ReferenciasCsv();

        /// <summary>
        /// Each product export takes a price table id first, so the product rows depend on the
        /// chosen table.
        /// </summary>
        CsvResult ProdutoCsv(double tabelaPrecoId, double produtoId);
        CsvResult ProdutosCsv(double tabelaPrecoId);
        CsvResult ProdutosCsv(double tabelaPrecoId, IList<double> produtoIds);
        /// <summary>
        /// Takes the caller's last update time, like ClientesAlteradosCsv.
        /// </summary>
        CsvResult ProdutosAlteradosCsv(double tabelaPrecoId, DateTime dataHoraUltimaAtualizacao);

        CsvResult KitsCsv();
        CsvResult TabelasPrecosCsv();
        CsvResult PrecosCsv();

        IList<ProdutoEstoque> Estoques(IList<double> produtoIds);

        /// <summary>
        /// Image lookups take a checksum together with the product or group id.
        /// </summary>
        ArquivoImageResponse Imagem(double produtoId, string checksum);

        ArquivoImageResponse GrupoImagem(double grupoId, string checksum);

        void FavoritarProduto(double produtoId, bool isFavorito);
    }
}
