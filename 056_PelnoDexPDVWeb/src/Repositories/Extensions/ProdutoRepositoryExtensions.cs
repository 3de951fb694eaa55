/*
 * Builds query objects that export products and related catalog data to CSV: products, product
 * photos, group images, groups, brands, sections, references, price tables and
 * product-to-price-table rows. Each public method is an extension on a repository type that
 * implements both IRepository and IProdutoRepository. Each creates a fresh model instance and
 * starts its query with Of(tableName), so the caller chooses the table to read. The four product
 * queries share the private Query helper, which fixes the column list, the Id ordering and the
 * optional price-table and company filters; each then adds one condition of its own. The group,
 * brand and section methods also return an action for the caller to apply to each loaded entity.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class ProdutoRepositoryExtensions
    {
        /// <summary>
        /// Shared base for every product CSV query. It selects the fixed column set below from
        /// tableName and orders by Id, so rows come out in a stable order. A null tabelaPrecoId or
        /// empresaId skips that filter, so CsvQuery(table, null) reads products of every price
        /// table and company. TabelaPrecoId and EmpresaId are not in the select list; they only
        /// restrict rows.
        /// </summary>
        private static Query<T> Query<T>(this T model, string tableName, double? tabelaPrecoId, int? empresaId)
            where T : Produto
        {
            var query = model.Of(tableName).Select(
                m => m.Id,
                m => m.Ean,
                m => m.Descricao,
                m => m.Unidade,
                m => m.GrupoId,
                m => m.MarcaId,
                m => m.SecaoId,
                m => m.QuantidadeEmbalagem,
                m => m.EstoqueAtual,
                m => m.PrecoCompra,
                m => m.PrecoCusto,
                m => m.PrecoNaoPromocional,
                m => m.PrecoVenda,
                m => m.PrecoAtacado,
                m => m.QuantidadeAtacado,
                m => m.MarkupPrecoCompra,
                m => m.MarkupPrecoCusto,
                m => m.Ncm,
                m => m.AliquotaFederal,
                m => m.AliquotaEstadual,
                m => m.AliquotaMunicipal,
                m => m.Cest,
                m => m.Origem,
                m => m.Cfop,
                m => m.CfopOutrasUfs,
                m => m.IcmsCst,
                m => m.IcmsCstOutrasUfs,
                m => m.IcmsAliquota,
                m => m.IcmsAliquotaOutrasUfs,
                m => m.IcmsAliquotaOutrasUfsPj,
                m => m.IcmsReducaoBaseCalculo,
                m => m.PisCst,
                m => m.PisAliquota,
                m => m.CofinsCst,
                m => m.CofinsAliquota,
                m => m.CstIbsCbs,
                m => m.ClassTribIbsCbs,
                m => m.AliquotaIbsUf,
                m => m.AliquotaIbsMun,
                m => m.ReducaoIbs,
                m => m.ReducaoBaseCalculoIbs,
                m => m.AliquotaCbs,
                m => m.ReducaoCbs,
                m => m.ReducaoBaseCalculoCbs,
                m => m.CfopContribuinte,
                m => m.CfopOutrasUfsContribuinte,
                m => m.IcmsCstContribuinte,
                m => m.IcmsCstOutrasUfsContribuinte,
                m => m.IcmsAliquotaContribuinte,
                m => m.IcmsAliquotaOutrasUfsContribuinte,
                m => m.IcmsAliquotaOutrasUfsPjContribuinte,
                m => m.IcmsReducaoBaseCalculoContribuinte,
                m => m.PisCstContribuinte,
                m => m.PisAliquotaContribuinte,
                m => m.CofinsCstContribuinte,
                m => m.CofinsAliquotaContribuinte,
                m => m.CstIbsCbsContribuinte,
                m => m.ClassTribIbsCbsContribuinte,
                m => m.AliquotaIbsUfContribuinte,
                m => m.AliquotaIbsMunContribuinte,
                m => m.ReducaoIbsContribuinte,
                m => m.ReducaoBaseCalculoIbsContribuinte,
                m => m.AliquotaCbsContribuinte,
                m => m.ReducaoCbsContribuinte,
                m => m.ReducaoBaseCalculoCbsContribuinte,
                m => m.CodigoBeneficioFiscal,
                m => m.DescontoMaximoPercentual,
                m => m.IsEstoqueFracionado,
                m => m.IsCombustivel,
                m => m.ProdutoANP,
                m => m.DescProdutoANP,
                m => m.IsKit,
                m => m.IsGourmet,
                m => m.IsImprimirCupomEntrega,
                m => m.ImagemChecksum,
                m => m.EanTributavel,
                m => m.UnidadeTributavel,
                m => m.QuantidadeTributavel,
                m => m.ProdutoBalancaId,
                m => m.ProdutoNotaFiscalId,
                m => m.DataHoraUltimaAlteracao,
                m => m.IsPromocaoAtiva,
                m => m.PromocaoId,
                m => m.ProdutoAdicionalCategoriaId,
                m => m.Cor,
                m => m.Localizacao,
                m => m.IsEpharma,
                m => m.IsPermiteDescontoNaVenda,
                m => m.QuantidadeMaximaVenda,
                m => m.DescontoFixoPercentual,
                m => m.IsPermiteVendaPrazo,
                m => m.TabelaPrecoPadraoId,
                m => m.IsComandaIndividual,
                m => m.IsControlarEstoque,
                m => m.MensagemNF,
                m => m.IsServico,
                m => m.CodigoZeDelivery,
                m => m.IsFavorito,
                m => m.FavoritoOrdem
            ).OrderBy(m => m.Id);

            // Both optional filters are added with WhereAnd, so when both are given a row must
            // match both. For example, tabelaPrecoId 2 and empresaId 5 keep only rows that carry
            // both values.
            if (tabelaPrecoId != null) query.WhereAnd(m => m.TabelaPrecoId, tabelaPrecoId);
            if (empresaId != null) query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }

        /// <summary>
        /// Lista produtos para CSV, opcionalmente filtrada por empresa
        /// </summary>
        public static Query<Produto> CsvQuery<TRep>(this TRep repository, string tableName, double? tabelaPrecoId, int? empresaId = null) where TRep : IRepository, IProdutoRepository
        {
            var model = new Produto();
            return model.Query(tableName, tabelaPrecoId, empresaId);
        }

        /// <summary>
        /// Busca produto específico para CSV, opcionalmente filtrada por empresa
        /// </summary>
        public static Query<Produto> CsvQueryById<TRep>(this TRep repository, string tableName, double? tabelaPrecoId,double produtoId, int? empresaId = null) where TRep : IRepository, IProdutoRepository
        {
            var model = new Produto();
            var query = model.Query(tableName, tabelaPrecoId, empresaId);

            // The Id condition is added after the shared filters. When those filters are set, a
            // product that belongs to another price table or company yields no row.
            query.WhereAnd(m => m.Id, produtoId);
            return query;
        }
        /// <summary>
        /// Restricts the product query to a list of Ids by adding one WhereOr condition per Id, so
        /// [10, 20, 30] adds three Id conditions. An empty list adds none, and the result then
        /// matches CsvQuery with the same arguments. A null list throws NullReferenceException at
        /// Count.
        /// </summary>
        public static Query<Produto> CsvQueryByIds<TRep>(this TRep repository, string tableName, double? tabelaPrecoId, IList<double> produtoIds, int? empresaId = null) where TRep : IRepository, IProdutoRepository
        {
            var model = new Produto();
            var query = model.Query(tableName, tabelaPrecoId, empresaId);          
           
            if (produtoIds.Count > 0)
            {
                foreach (var produtoId in produtoIds)
                {
                    // Duplicate Ids in the list add repeated conditions that match the same row.
                    query.WhereOr(m => m.Id, produtoId);
                }
            }

            return query;
        }

        /// <summary>
        /// Besides the shared price-table and company filters, adds a WhereAndGe condition
        /// comparing DataHoraUltimaAlteracao with dataHoraUltimaAtualizacao, and keeps the Id
        /// ordering from Query.
        /// </summary>
        public static Query<Produto> CsvQueryByDataHoraUltimaAtualizacao<TRep>(this TRep repository, string tableName, double? tabelaPrecoId, DateTime dataHoraUltimaAtualizacao, int? empresaId = null) where TRep : IRepository, IProdutoRepository
        {
            var model = new Produto();
            var query = model.Query(tableName, tabelaPrecoId, empresaId);

            query.WhereAndGe(m => m.DataHoraUltimaAlteracao, dataHoraUltimaAtualizacao);

            return query;
        }

        /// <summary>
        /// Busca fotos do produto para CSV
        /// </summary>
        public static Query<ArquivoImageProduto> ProdutoFotoQuery<TRep>(this TRep repository, string tableName, double ProdutoId) where TRep : IRepository, IProdutoRepository
        {
            var model = new ArquivoImageProduto();
            // Reads at most one photo for the product: rows are filtered by ProdutoId, sorted by
            // Id descending and limited to 1. With photos of Ids 3, 7 and 5, the one with Id 7 is
            // returned; a product with no photos gives an empty result.
            return model.Of(tableName).Select(
                   m => m.Id,
                   m => m.Arquivo,
                   m => m.Nome,
                   m => m.Checksum,
                   m => m.CompressedChecksum,
                   m => m.CadastroId,
                   m => m.DataHoraUltimaAlteracao,
                   m => m.ProdutoId
            ).WhereAnd(m => m.ProdutoId, ProdutoId
            ).OrderByDesc(m => m.Id
            ).Limit(1);

        }

        /// <summary>
        /// Busca foto de um grupo de produto para CSV
        /// </summary>
        public static Query<ArquivoImage> GrupoImagemQuery<TRep>(this TRep repository, string tableName, double grupoId) where TRep : IRepository, IProdutoRepository
        {
            var model = new ArquivoImage();
            // Follows the same single-row pattern as ProdutoFotoQuery, but matches the group
            // through CadastroId. grupoId must be the value stored in that column, and only the
            // highest-Id image is returned.
            return model.Of(tableName).Select(
                   m => m.Id,
                   m => m.Arquivo,
                   m => m.Nome,
                   m => m.Checksum,
                   m => m.CompressedChecksum,
                   m => m.CadastroId,
                   m => m.DataHoraUltimaAlteracao
            ).WhereAnd(m => m.CadastroId, grupoId
            ).OrderByDesc(m => m.Id
            ).Limit(1);

        }

        /// <summary>
        /// Query base para ProdutoGrupo (reutilizável)
        /// </summary>
        private static Query<T> ProdutoGrupoCsvQuery<T>(this T model, string tableName) where T : ProdutoGrupo
        {
            return model.Of(tableName).Select(
                m => m.Id,
                m => m.Descricao,
                m => m.IsGourmet,
                m => m.ImagemChecksum
            ).OrderBy(m => m.Id);
        }

        /// <summary>
        /// Query para ProdutoGrupo com tupla (query + funções opcionais)
        /// </summary>
        public static (Query<ProdutoGrupo> query, Action<ProdutoGrupo> filter) ProdutoGrupoCsvQueryTuple<TRep>(this TRep repository, string tableName) where TRep : IRepository, IProdutoRepository
        {
            var model = new ProdutoGrupo();
            var query = model.ProdutoGrupoCsvQuery<ProdutoGrupo>(tableName);

            // The query itself cleans no text. The returned action passes a selector for Descricao
            // to RemoveInvalidChars, so the caller has to invoke it on each ProdutoGrupo it reads.
            return (query, entity => entity.RemoveInvalidChars(() => entity.Descricao));
        }

        /// <summary>
        /// Query base para ProdutoMarca (reutilizável)
        /// </summary>
        private static Query<T> ProdutoMarcaCsvQuery<T>(this T model, string tableName) where T : ProdutoMarca
        {
            return model.Of(tableName).Select(
                m => m.Id,
                m => m.Descricao
            ).OrderBy(m => m.Id);
        }

        /// <summary>
        /// Query para ProdutoMarca com tupla (query + funções opcionais)
        /// </summary>
        public static (Query<ProdutoMarca> query, Action<ProdutoMarca> filter) ProdutoMarcaCsvQueryTuple<TRep>(this TRep repository, string tableName) where TRep : IRepository, IProdutoRepository
        {
            var model = new ProdutoMarca();
            var query = model.ProdutoMarcaCsvQuery<ProdutoMarca>(tableName);

            // Uses the same pairing as the group tuple: the query lists brand Id and Descricao in
            // Id order, and the action must be applied to each loaded ProdutoMarca to run
            // RemoveInvalidChars on its Descricao.
            return (query, entity => entity.RemoveInvalidChars(() => entity.Descricao));
        }

        /// <summary>
        /// Query base para ProdutoSecao (reutilizável)
        /// </summary>
        private static Query<T> ProdutoSecaoCsvQuery<T>(this T model, string tableName) where T : ProdutoSecao
        {
            return model.Of(tableName).Select(
                m => m.Id,
                m => m.Descricao
            ).OrderBy(m => m.Id);
        }

        /// <summary>
        /// Query para ProdutoSecao com tupla
        /// </summary>
        public static (Query<ProdutoSecao> query, Action<ProdutoSecao> filter) ProdutoSecaoCsvQueryTuple<TRep>(this TRep repository, string tableName) where TRep : IRepository, IProdutoRepository
        {
            var model = new ProdutoSecao();
            var query = model.ProdutoSecaoCsvQuery<ProdutoSecao>(tableName);

            // Section version of the same pattern: only Descricao goes through RemoveInvalidChars,
            // and Id is left as read.
            return (query, entity => entity.RemoveInvalidChars(() => entity.Descricao));
        }

        /// <summary>
        /// Query para referências de produto CSV
        /// </summary>
        public static Query<ProdutoReferencia> ProdutoReferenciaQuery<TRep>(this TRep repository, string tableName) where TRep : IRepository, IProdutoRepository
        {
            var model = new ProdutoReferencia();
            // References have no company or price-table filter, so every row of tableName is
            // listed in Id order.
            return model.Of(tableName).Select(
                m => m.Id,
                m => m.Referencia
            ).OrderBy(m => m.Id);
        }

        /// <summary>
        /// Query para tabelas de preço CSV, opcionalmente filtrada por empresa
        /// </summary>
        public static Query<TabelaPreco> TabelaPrecoQuery<TRep>(this TRep repository, string tableName, int? empresaId = null) where TRep : IRepository, IProdutoRepository
        {
            var model = new TabelaPreco();
            var query = model.Of(tableName).Select(
                m => m.Id,
                m => m.Descricao,
                m => m.ClienteId,
                m => m.PlanoId,
                m => m.IdGestor
            ).OrderBy(m => m.Id);

            // EmpresaId is filtered but not selected; a null empresaId returns price tables of
            // every company.
            if (empresaId != null) query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }

        /// <summary>
        /// Query para produto-tabela-preço CSV, opcionalmente filtrada por empresa
        /// </summary>
        public static Query<ProdutoTabelaPreco> ProdutoTabelaPrecoQuery<TRep>(this TRep repository, string tableName, int? empresaId = null) where TRep : IRepository, IProdutoRepository
        {
            var model = new ProdutoTabelaPreco();
            // No Id column is selected, so ordering uses TabelaPrecoId and then ProdutoId. For
            // example, pairs (1, 9), (2, 3), (1, 5) come out as (1, 5), (1, 9), (2, 3).
            var query = model.Of(tableName).Select(
                m => m.TabelaPrecoId,
                m => m.ProdutoId,
                m => m.PrecoVenda,
                m => m.PrecoAtacado,
                m => m.QuantidadeAtacado
            ).OrderBy(m => m.TabelaPrecoId).Then(m => m.ProdutoId);

            // Same optional company filter as TabelaPrecoQuery: a null empresaId keeps every
            // company's rows.
            if (empresaId != null) query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }
    }
}
