/*
 * Looks up products for the point of sale by internal id, EAN, reference code or scale-label code,
 * always within one price table, and reads or updates their images, stock, prices and group lists.
 * Most lookups come in pairs: an overload without an entity manager opens one, passes it to the
 * overload that takes it, and disposes it afterwards, so callers that already have a manager can
 * share its connection and transaction. Single-result lookups go through GetProdutoVW, which
 * returns null for no row and throws when more than one row matches. The search methods build an
 * AND of fixed filters plus an OR of candidate matches, with reference codes first turned into
 * product ids by a separate query. Writes run inside their own transaction and are rolled back on
 * any exception.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace PelnoDex.PDV.Business.Cadastros.Produto
{
    public static class ProdutoBusiness
    {
        /// <summary>
        /// Runs the criteria and insists on at most one row: an empty result gives null and two or
        /// more rows throw with the first row's Id in the message, so a duplicate registration
        /// stops the sale instead of picking a row at random.
        /// </summary>
        private static ProdutoVW GetProdutoVW(IEntityManager em, ProdutoVW entity, DetachedCriteria criteria, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var produtos = em.GetAllArray(entity, expressionsUsed, criteria);

            if (produtos.Length == 0)
                return null;

            var produto = produtos.FirstOrDefault();

            if (produto != null && produtos.Length > 1)
                throw new InvalidOperationException(string.Format("Produto '{0}' com duplicidade.\nVerifique o cadastro no Sistema Gestor.", produto.Id));

            return produto;
        }

        /// <summary>
        /// Opens its own entity manager for a single lookup and disposes it after the inner
        /// overload returns.
        /// </summary>
        public static ProdutoVW GetProdutoByEan(string ean, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetProdutoByEan(em, ean, tabelaPrecoId, expressionsUsed);
            }
        }

        /// <summary>
        /// Null or empty input returns null without a query; a code of the wrong length or with a
        /// failing EAN check digit throws, so only well-formed EANs reach the database. The match
        /// is exact on both Ean and TabelaPrecoId and goes through GetProdutoVW, so a duplicated
        /// EAN in the same price table throws.
        /// </summary>
        public static ProdutoVW GetProdutoByEan(IEntityManager em, string ean, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (string.IsNullOrEmpty(ean))
                return null;

            if (!EanUtils.IsEanLength(ean))
                throw new InvalidOperationException(string.Format("EAN '{0}' com quantidade de dígitos inválida.\nVerifique o cadastro no Sistema Gestor.", ean));

            if (!ValidatorHelper.ValidarEan(ean))
                throw new InvalidOperationException(string.Format("EAN '{0}' inválido.\nVerifique o cadastro no Sistema Gestor.", ean));

            var produto = new ProdutoVW();
            return GetProdutoVW(em, produto, DetachedCriteria.New(() => produto.Ean == ean
                , () => produto.TabelaPrecoId == tabelaPrecoId), expressionsUsed);
        }

        /// <summary>
        /// Unlike GetProdutoByEan, this neither validates the code nor requires a single result:
        /// the upper-cased code may appear anywhere inside the stored EAN, so a partial code such
        /// as a few trailing digits can return several products.
        /// </summary>
        public static IList<ProdutoVW> GetProdutosByEan(IEntityManager em, string ean, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var produto = new ProdutoVW();
            return em.GetAllArray(produto, expressionsUsed, DetachedCriteria.New(() => produto.TabelaPrecoId == tabelaPrecoId
                , () => produto.Ean.IsLike(ean.ToUpper(), MatchMode.Anywhere)));
        }

        /// <summary>
        /// Returns every product of the price table that matches the code as an id, an EAN or a
        /// reference, with no duplicate check, so the caller may get several rows.
        /// </summary>
        public static IList<ProdutoVW> GetProdutosByReferencia(IEntityManager em, string codigo, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var produto = new ProdutoVW();

            var detachedCriteria = DetachedCriteria.New(() => produto.TabelaPrecoId == tabelaPrecoId);
            
            var disjunction = Restrictions.Disjunction();
            // The reference search is an OR of three things: the numeric id, the EAN (only when
            // the code has EAN length), and every product id whose reference equals the code. A
            // non-numeric code leaves out the id term.
            double idOut;
            if (double.TryParse(codigo, out idOut))
                disjunction.Add(() => produto.Id == idOut);
            
            if (EanUtils.IsEanLength(codigo)) {
                disjunction.Add(() => produto.Ean == codigo);
            }

            // Reference codes live in their own table; only the product ids are fetched and
            // Distinct removes repeats when one product has the same reference more than once.
            var produtoReferencia = new ProdutoReferenciaVO();
            var produtoIdList = QueryCommand.Of(em, produtoReferencia)
                .Select(() => produtoReferencia.ProdutoId)
                .Where(DetachedCriteria.New(() => produtoReferencia.Referencia == codigo))
                .ToList<ProdutoReferenciaVO>()
                .Select(x => x.ProdutoId)
                .Distinct();

            foreach (var id in produtoIdList)
            {
                // Each foreach iteration captures its own id variable, so every added term keeps
                // its own value rather than the last one.
                disjunction.Add(() => produto.Id == id);
            }

            // With no term the OR would render as 1=1 and match every product, so nothing is found.
            if (disjunction.Count == 0)
                return new ProdutoVW[] { };

            detachedCriteria.Conjunction.Add(disjunction);

            var resultado = em.GetAllArray(produto, expressionsUsed, detachedCriteria);
            return resultado;
        }

        public static ProdutoVW GetProdutoByCodigoEtiquetaBalanca(IEntityManager em, string codigo, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (string.IsNullOrEmpty(codigo))
                return null;

            var produtoId = Convert.ToDouble(codigo);

            var produto = new ProdutoVW();

            var criteria = DetachedCriteria.New(() => produto.TabelaPrecoId == tabelaPrecoId);

            var disjunction = Restrictions.Disjunction();
            disjunction.Add(() => produto.Id == produtoId);
            disjunction.Add(() => produto.ProdutoBalancaId == produtoId);

            criteria.Conjunction.Add(disjunction);

            var produtos = em.GetAllArray(produto, expressionsUsed, criteria);
            if (produtos.Length == 0)
                return null;

            ProdutoVW resultado = null;

            // With several matches the scale id wins over the plain Id, then a product sold in
            // "KG". Example: code "123" matching product 123 with unit "UN" and product 77 whose
            // ProdutoBalancaId is 123 returns product 77. A single match skips this and is
            // returned as is.
            if (produtos.Length > 1)
            {
                resultado = Array.Find(produtos, p => p.ProdutoBalancaId == produtoId);

                if (resultado == null)
                    resultado = Array.Find(produtos, p => p.Unidade == "KG");
            }

            return resultado ?? produtos.FirstOrDefault();
        }

        public static ProdutoVW GetProdutoByCodigo(double produtoId, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetProdutoByCodigo(em, produtoId, tabelaPrecoId, expressionsUsed);
            }
        }

        /// <summary>
        /// Exact lookup by Id within one price table; duplicates throw through GetProdutoVW.
        /// </summary>
        public static ProdutoVW GetProdutoByCodigo(IEntityManager em, double produtoId, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var produto = new ProdutoVW();
            return GetProdutoVW(em, produto, DetachedCriteria.New(() => produto.Id == produtoId
                , () => produto.TabelaPrecoId == tabelaPrecoId), expressionsUsed);
        }

        public static ProdutoVW GetProdutoByCodigoOrEan(string codigo, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetProdutoByCodigoOrEan(em, codigo, tabelaPrecoId, expressionsUsed);
            }
        }

        /// <summary>
        /// Takes the first entry of the code-or-EAN search; when the code is not a valid EAN and no
        /// product has that id, the list holds a single null entry and the result is null.
        /// </summary>
        public static ProdutoVW GetProdutoByCodigoOrEan(IEntityManager em, string codigo, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            return GetProdutosByCodigoOrEanOrReferencia(em, codigo, tabelaPrecoId, CampoPrioridadePesquisaProdutoEnum.CodigoEan, expressionsUsed).FirstOrDefault();
        }

        public static IList<ProdutoVW> GetProdutosByCodigoOrEanOrReferencia(string codigo, double tabelaPrecoId, CampoPrioridadePesquisaProdutoEnum campoPrioridadePesquisa, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetProdutosByCodigoOrEanOrReferencia(em, codigo, tabelaPrecoId, campoPrioridadePesquisa, expressionsUsed);
            }
        }

        /// <summary>
        /// Empty input gives an empty array. With CodigoEan priority the code is tried as an EAN
        /// only when it has EAN length and a valid check digit; otherwise it is converted to a
        /// number and looked up as an Id, so a non-numeric code throws here. Any other priority
        /// searches references, ids and EANs together through GetProdutosByReferencia.
        /// </summary>
        public static IList<ProdutoVW> GetProdutosByCodigoOrEanOrReferencia(IEntityManager em, string codigo, double tabelaPrecoId, CampoPrioridadePesquisaProdutoEnum campoPrioridadePesquisa, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (string.IsNullOrEmpty(codigo))
                return new ProdutoVW[] { };

            if (campoPrioridadePesquisa == CampoPrioridadePesquisaProdutoEnum.CodigoEan)
            {
                if (!EanUtils.IsEanLength(codigo) || !ValidatorHelper.ValidarEan(codigo))
                    return new ProdutoVW[]
                    {
                        GetProdutoByCodigo(em, Convert.ToDouble(codigo), tabelaPrecoId, expressionsUsed)
                    };


                ProdutoVW produto = null;
                if (EanUtils.IsEanLength(codigo) && ValidatorHelper.ValidarEan(codigo))
                {
                    produto = GetProdutoByEan(em, codigo, tabelaPrecoId, expressionsUsed);
                }

                // When the exact EAN lookup finds nothing, the search widens to the partial EAN
                // match, which can return several products or an empty array.
                if(produto == null)
                {
                    return GetProdutosByEan(em, codigo, tabelaPrecoId, expressionsUsed);
                }
                return new ProdutoVW[]
                        {
                    produto
                        };
            }

            return GetProdutosByReferencia(em, codigo, tabelaPrecoId, expressionsUsed);
        }

        /// <summary>
        /// Exact lookup by the delivery code within one price table; a code shared by two products
        /// in the same table throws through GetProdutoVW.
        /// </summary>
        public static ProdutoVW GetProdutoByCodigoZeDelivery(IEntityManager em, string codigoZeDelivery, double tabelaPrecoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var produto = new ProdutoVW();
            return GetProdutoVW(em, produto, DetachedCriteria.New(() => produto.CodigoZeDelivery == codigoZeDelivery
                , () => produto.TabelaPrecoId == tabelaPrecoId), expressionsUsed);
        }

        public static ProdutoVO GetProdutoVOById(double produtoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetProdutoVOById(em, produtoId, expressionsUsed);
            }
        }

        /// <summary>
        /// Same one-or-none rule as GetProdutoVW, but on the product entity itself without a
        /// price-table filter, and the duplicate case throws a plain Exception.
        /// </summary>
        public static ProdutoVO GetProdutoVOById(IEntityManager em, double produtoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var produtoVO = new ProdutoVO();
            var produtos = em.GetAllArray(produtoVO, expressionsUsed, DetachedCriteria.New(() => produtoVO.Id == produtoId));
            if (produtos.Length == 0)
                return null;

            if (produtos.Length > 1)
                throw new Exception(string.Format("Produto '{0}' com duplicidade.\nVerifique o cadastro no Sistema Gestor.", produtos.FirstOrDefault().Id));

            return produtos.FirstOrDefault();
        }

        /// <summary>
        /// A null product gives null before any connection is opened. When the caller passes no
        /// column list, ProdutoId and Imagem are loaded; the result may be null when the product
        /// has no image row.
        /// </summary>
        public static ProdutoImagemVO GetProdutoImagem(ProdutoVO produto, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (produto == null)
                return null;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var produtoImagem = new ProdutoImagemVO();
                produtoImagem = EntityUtils.GetEntityByCriteria(em, produtoImagem, expressionsUsed
                    ?? ExpressionList.New(() => produtoImagem.ProdutoId
                        , () => produtoImagem.Imagem),
                    DetachedCriteria.New(() => produtoImagem.ProdutoId == produto.Id));

                return produtoImagem;
            }
        }

        /// <summary>
        /// Loads only the Imagem column; the null-conditional returns null when the product has no
        /// image row.
        /// </summary>
        public static byte[] GetImagem(ProdutoVO produto)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var produtoImagem = new ProdutoImagemVO();
                produtoImagem = EntityUtils.GetEntityByCriteria(em, produtoImagem, ExpressionList.New(() => produtoImagem.Imagem)
                    , DetachedCriteria.New(() => produtoImagem.ProdutoId == produto.Id));


                return produtoImagem?.Imagem;
            }
        }

        /// <summary>
        /// The image row is saved with only ProdutoId and Imagem listed, and the product is rebuilt
        /// from the image's ProdutoId with only ImagemChecksum set and saved, so other product
        /// columns are not written here.
        /// </summary>
        public static void AlterarImagem(ProdutoImagemVO produtoImagem, byte[] imagem, string checksum)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    produtoImagem.Imagem = imagem;
                    // The image and the product's checksum are saved in one transaction, so they
                    // change together or not at all. Any exception rolls both back and is
                    // rethrown, so the caller learns that the save failed.
                    em.Save(produtoImagem, () => produtoImagem.ProdutoId, () => produtoImagem.Imagem);

                    var produto = EntityUtils.NewLoaded<ProdutoVO>(produtoImagem.ProdutoId);
                    produto.ImagemChecksum = checksum;
                    em.Save(produto, () => produto.ImagemChecksum);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// When isGourmet is false no filter is added and every group is returned; only Id and
        /// Descricao are loaded for the grid.
        /// </summary>
        public static IList<ProdutoGrupoVO> GetAllProdutoGrupoGridPanelDataSource(bool isGourmet)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var produtoGrupoVO = new ProdutoGrupoVO();

                var criteria = DetachedCriteria.New();
                if (isGourmet)
                {
                    criteria.Add(() => produtoGrupoVO.IsGourmet == true);
                }

                var dataSource = em.GetAllArray(produtoGrupoVO
                                   , ExpressionList.New(() => produtoGrupoVO.Id
                                                      , () => produtoGrupoVO.Descricao)
                                   , criteria);

                return dataSource;
            }
        }

        /// <summary>
        /// Builds the product grid: price table, group, gourmet and favorite filters are ANDed, and
        /// a non-empty search text adds an OR of description prefix, id, EAN and reference. The
        /// text always contributes the description term, so that OR is never empty here.
        /// </summary>
        public static IList<ProdutoVW> GetAllProdutoGridPanelDataSource(double tabelaPrecoId, string texto, double? grupoId, bool isGourmet, bool isFavorito, int max)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var produtoVW = new ProdutoVW();
                
                var criteria = DetachedCriteria.New(() => produtoVW.TabelaPrecoId == tabelaPrecoId);
                if (grupoId.HasValue)
                {
                    criteria.Add(() => produtoVW.GrupoId == grupoId);
                }

                if (isGourmet)
                {
                    criteria.Add(() => produtoVW.IsGourmet == true);
                }

                if (isFavorito)
                {
                    criteria.Add(() => produtoVW.IsFavorito == true);
                }

                if (!string.IsNullOrEmpty(texto))
                {
                    var disjunction = Restrictions.Disjunction();
                    // The description match is a prefix match on the upper-cased text as typed,
                    // while the other terms use the text with "%" removed. Example: "12%" searches
                    // descriptions starting with "12%" and also product id 12.
                    disjunction.Add(() => produtoVW.Descricao.IsLike(texto.ToUpper(), MatchMode.Start));

                    double idOut;
                    var temp = StringUtils.RemoveCharacters(texto, "%");
                    if (double.TryParse(temp, out idOut))
                        disjunction.Add(() => produtoVW.Id == idOut);

                    if (EanUtils.IsEanLength(temp))
                        disjunction.Add(() => produtoVW.Ean == temp);

                    var produtoReferencia = new ProdutoReferenciaVO();
                    var produtoIdList = QueryCommand.Of(em, produtoReferencia)
                        .Select(() => produtoReferencia.ProdutoId)
                        .Where(DetachedCriteria.New(() => produtoReferencia.Referencia == temp.ToUpper()))
                        .ToList<ProdutoReferenciaVO>()
                        .Select(x => x.ProdutoId)
                        .Distinct();

                    foreach (var id in produtoIdList)
                    {
                        disjunction.Add(() => produtoVW.Id == id);
                    }

                    criteria.Conjunction.Add(disjunction);
                }

                // Only the columns the grid shows are selected, and Max caps the row count at the
                // caller's limit.
                var result = QueryCommand.Of(em, produtoVW)
                        .Select(() => produtoVW.Id
                            , () => produtoVW.Ean
                            , () => produtoVW.Descricao
                            , () => produtoVW.PrecoTabela
                            , () => produtoVW.Unidade
                            , () => produtoVW.IsEstoqueFracionado
                            , () => produtoVW.ProdutoAdicionalCategoriaId
                            , () => produtoVW.DescontoMaximoPercentual
                            , () => produtoVW.EstoqueAtual
                            , () => produtoVW.IsFavorito
                            , () => produtoVW.FavoritoOrdem
                        ).Where(criteria)
                        .Max(max);

                // Favorites are listed in their configured order, everything else alphabetically
                // by description.
                if (isFavorito)
                {
                    result = result.OrderBy(OrderBy.New(() => produtoVW.FavoritoOrdem));
                }
                else
                {
                    result = result.OrderBy(OrderBy.New(() => produtoVW.Descricao));
                }

                return result.ToArray<ProdutoVW>();
            }
        }

        public static decimal GetEstoqueParcial(ProdutoVO produto)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetEstoqueParcial(em, produto);
            }
        }

        /// <summary>
        /// Subtracts the pending quantity from current stock when a pending row exists. Example:
        /// EstoqueAtual 10 and QuantidadePendente 3 give 7; with no pending row the result is 10.
        /// </summary>
        public static decimal GetEstoqueParcial(IEntityManager em, ProdutoVO produto)
        {
            var produtoQuantidadePendente = new ProdutoQuantidadePendenteVW();
            produtoQuantidadePendente = EntityUtils.GetEntityByCriteria(em, produtoQuantidadePendente, ExpressionList.New(() => produtoQuantidadePendente.QuantidadePendente),
                DetachedCriteria.New(() => produtoQuantidadePendente.ProdutoId == produto.Id));

            if (produtoQuantidadePendente != null)
                return produto.EstoqueAtual - produtoQuantidadePendente.QuantidadePendente;

            return produto.EstoqueAtual;
        }

        /// <summary>
        /// Asks for at most one row with only the Id column, so the check stays cheap on a large
        /// product table.
        /// </summary>
        public static bool ContemProduto(IEntityManager em)
        {
            var produto = new ProdutoVO();
            var query = em.Query(produto, ExpressionList.New(() => produto.Id), 0, 1);
            return DataUtils.Any(em, query);
        }

        /// <summary>
        /// Each item must carry "Id" and "EstoqueAtual" keys; a missing key or an unconvertible
        /// value throws inside the try. All updates share one transaction, so one bad item rolls
        /// back the whole list, and the exception is caught here rather than rethrown.
        /// </summary>
        public static void AlterarEstoqueAtual(IList<ExpandoObject> produtoEstoqueList)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    foreach (ExpandoObject obj in produtoEstoqueList)
                    {
                        double id = Convert.ToDouble(((IDictionary<String, Object>)obj)["Id"]);
                        decimal estoqueAtual = Convert.ToDecimal(((IDictionary<String, Object>)obj)["EstoqueAtual"]);

                        // The product is built from the id alone and saved with only EstoqueAtual
                        // listed, so only that column is written.
                        var produto = EntityUtils.NewLoaded<ProdutoVO>(id);
                        produto.EstoqueAtual = estoqueAtual;
                        em.Save(produto, () => produto.EstoqueAtual);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// A null produtoId applies no filter and returns every product's price rows; either way
        /// the rows come sorted by TabelaPrecoId.
        /// </summary>
        public static IList<ProdutoTabelaPrecoVW> GetProdutoTabelaPrecoList(double? produtoId = null)
        {
            var produtoTabelaPrecoVO = new ProdutoTabelaPrecoVW();

            var criteria = !produtoId.HasValue ? null : DetachedCriteria.New(() => produtoTabelaPrecoVO.ProdutoId == produtoId);

            return EntityUtils.GetAllSorted(produtoTabelaPrecoVO, OrderBy.New(() => produtoTabelaPrecoVO.TabelaPrecoId), criteria);
        }

        /// <summary>
        /// A null, zero or negative id returns without touching the database. Otherwise one UPDATE
        /// sets PrecoVenda to 0 in every price-table row of the product; an exception rolls it back
        /// and is not rethrown.
        /// </summary>
        public static void ZerarPrecoVendaProdutoDiverso(double? produtoId)
        {
            if (!produtoId.HasValue || produtoId <= 0)
                return;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var produtoTabelaPreco = new ProdutoTabelaPrecoVO { PrecoVenda = 0m };
                    var update = UpdateCommand.Update(em, produtoTabelaPreco, true)
                        .Set(() => produtoTabelaPreco.PrecoVenda)
                        .Where(DetachedCriteria.New(() => produtoTabelaPreco.ProdutoId == produtoId));

                    update.Execute();

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Deletes image rows whose product id has no matching product. The same column name is
        /// used in both tables, so the image table's product column must be named like the product
        /// table's id column.
        /// </summary>
        public static void DeleteAllProdutoImagemOrfao(IEntityManager em)
        {
            var produtoImagem = new ProdutoImagemVO();
            var produto = new ProdutoVO();

            var produtoIdColumn = ManagedEntityUtils.GetColumnAttribute(() => produto.Id).Name;
            var sql = string.Format("DELETE FROM {0} WHERE NOT EXISTS (SELECT {2} FROM {1} WHERE {1}.{2} = {0}.{2})",
                produtoImagem.TableAttribute.Name, produto.TableAttribute.Name, produtoIdColumn);
            em.ExecuteStatement(sql);
        }

        /// <summary>
        /// Removes every price-table row with no filter, using the caller's entity manager and
        /// whatever transaction it holds.
        /// </summary>
        public static void DeleteAllProdutoTabelaPreco(IEntityManager em)
        {
            var produtoTabelaPreco = new ProdutoTabelaPrecoVO();
            var sql = string.Format("DELETE FROM {0}", produtoTabelaPreco.TableAttribute.Name);
            em.ExecuteStatement(sql);
        }

        /// <summary>
        /// Returns the kit components whose ProdutoPrincipalId is the given product.
        /// </summary>
        public static IList<ProdutoKitVO> GetAllProdutoKiCollection(IEntityManager em, double produtoId)
        {
            var produtoKit = new ProdutoKitVO();
            return em.GetAllArray(produtoKit, ExpressionList.New(() => produtoKit),
                DetachedCriteria.New(() => produtoKit.ProdutoPrincipalId == produtoId));
        }

        /// <summary>
        /// Returns the latest DataHoraUltimaAlteracao over all products, or null when the scalar
        /// comes back null.
        /// </summary>
        public static DateTime? GetMaxDataHoraUltimaAtualizacao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var produto = new ProdutoVO();
                var colunaDataHoraAlteracao = ManagedEntityUtils.GetColumnAttribute(() => produto.DataHoraUltimaAlteracao).Name;
                var sql = string.Format("SELECT MAX({0}) AS {0} FROM {1}", colunaDataHoraAlteracao, produto.TableAttribute.Name);
                var obj = DataUtils.ExecuteScalar<object>(em, sql);

                return obj == null ? null : new DateTime?(Convert.ToDateTime(obj));
            }
        }

        /// <summary>
        /// Finds the items of the given sale whose product is not allowed on credit; the out list
        /// holds each such product once, in the order of the first item that uses it, and the
        /// method returns true when the list is not empty.
        /// </summary>
        public static bool ContemProdutoImpedidoDeVenderAPrazo(VendaVO venda, out IList<ProdutoVO> produtos)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItem = new VendaItemVW();

                var vendaItemList = em.Query(vendaItem)
                    .Select(() => vendaItem.Produto.Id
                        , () => vendaItem.Produto.Descricao
                        , () => vendaItem.Produto.IsPermiteVendaPrazo
                        , () => vendaItem.Produto.PrecoVenda)
                    .Where(DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id
                        , () => vendaItem.Produto.IsPermiteVendaPrazo == false))
                    .OrderBy(OrderBy.New(() => vendaItem.Id))
                    .ToArray<VendaItemVW>();

                // ProdutoComparer makes Distinct compare by Id, so a product sold on several items
                // appears only once even though each item loads its own product object.
                produtos = vendaItemList.Select(i => i.Produto)
                    .Distinct(new ProdutoComparer())
                    .ToArray();
            }

            var result = produtos.Count > 0;
            return result;
        }

        /// <summary>
        /// A null product gives false; otherwise stock must be fractional and the unit exactly
        /// "KG", so a unit stored as "kg" does not qualify.
        /// </summary>
        public static bool PodeVenderPorKilo(ProdutoVO produto)
        {
            if (produto == null)
                return false;

            return produto.IsEstoqueFracionado && produto.Unidade == "KG";
        }

        #region Comparer

        /// <summary>
        /// Treats two products as equal when their Ids are equal, with nulls equal only to each
        /// other.
        /// </summary>
        private sealed class ProdutoComparer : IEqualityComparer<ProdutoVO>
        {
            public bool Equals(ProdutoVO x, ProdutoVO y)
            {
                if (ReferenceEquals(x, y))
                    return true;

                if (x == null || y == null)
                    return false;

                return x.Id == y.Id;
            }

            /// <summary>
            /// Hashes by Id to stay consistent with Equals; a null product hashes to 0.
            /// </summary>
            public int GetHashCode(ProdutoVO obj)
            {
                if (obj == null)
                    return 0;

                return obj.Id.GetHashCode();
            }
        }

        #endregion
    }
}
