/*
 * Static business helpers for products: packaging lookup by EAN or by supplier reference, keeping
 * one default reference per product, stock totals, tax-rule and purchase-price updates, full
 * product duplication, commission fallback, reference-based search hooks, and queries on
 * inactivated items, client price tables and additional information. Most public operations come
 * in pairs. One overload opens its own IEntityManager, sometimes inside a transaction, and
 * delegates to an overload that takes the caller's em so it can join an existing transaction. The
 * EAN and reference lookups first read the company's EFD preference to decide whether inactive
 * products may match. The only shared state is the lazily built FormacaoPrecoVO field-path array,
 * which is used when price formations are copied during duplication.
 */
using PelnoDex.Resources;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Cadastros.Produto
{
    /// <summary>
    /// Has no instance state and no static state besides the cached field-path array, so its
    /// methods need no particular call order.
    /// </summary>
    public static class ProdutoBusiness
    {
        #region Constantes

        /// <summary>
        /// Quantidade mínima para busca de Produto por Referencia em controles de busca
        /// </summary>
        public const int MIN_LENGTH_SEARCH_REFERENCIA = 3;

        #endregion Constantes

        #region Variaveis

        /// <summary>
        /// Null until ExpressionArrayFormacaoPreco is first read; after that it holds the built
        /// array, and every later read reuses it.
        /// </summary>
        static string[] expressionArrayFormacaoPreco;

        #endregion Variaveis

        #region Properties

        /// <summary>
        /// Lists the FormacaoPrecoVO columns that DuplicarProduto reads from the source rows before
        /// inserting copies. Neither the row's own Id nor ProdutoEmbalagem appears in the list; the
        /// copy loop assigns the new packaging itself.
        /// </summary>
        static string[] ExpressionArrayFormacaoPreco
        {
            get
            {
                // Serves only as the root that the lambda's member paths are written against. It
                // is recreated on every read, even when the cached array is already filled.
                FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();
                // The ?? means GetAccessPathList runs only while the field is still null. Columns
                // added to or removed from this list change which price-formation values a
                // duplicated product receives.
                expressionArrayFormacaoPreco = expressionArrayFormacaoPreco ?? ExpressionProcessor.GetAccessPathList(() => ExpressionList.Fields(

                            formacaoPreco.TabelaPreco.Id,
                            formacaoPreco.ReajustePreco.Id,
                            formacaoPreco.UsuarioUltimaAlteracao.Id,
                            formacaoPreco.DataUltimaAlteracao,

                            formacaoPreco.PrecoCompra,
                            formacaoPreco.FreteValorEntradaPercentual,
                            formacaoPreco.OutrasDespesasEntradaPercentual,
                            formacaoPreco.AliquotaReducaoIcmsEntradaPercentual,
                            formacaoPreco.AliquotaPisEntradaPercentual,
                            formacaoPreco.AliquotaCofinsEntradaPercentual,
                            formacaoPreco.AliquotaIpiEntradaPercentual,
                            formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual,
                            formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual,
                            formacaoPreco.AliquotaIcmsStEntradaPercentual,
                            formacaoPreco.MvaEntradaPercentual,
                            formacaoPreco.AliquotaIcmsEntradaPercentual,
                            formacaoPreco.IcmsDesoneradoEntradaPercentual,
                            formacaoPreco.DescontoValorEntradaPercentual,
                            formacaoPreco.FreteValorEntradaValor,
                            formacaoPreco.OutrasDespesasEntradaValor,
                            formacaoPreco.AliquotaReducaoIcmsEntradaValor,
                            formacaoPreco.AliquotaPisEntradaValor,
                            formacaoPreco.AliquotaCofinsEntradaValor,
                            formacaoPreco.AliquotaIpiEntradaValor,
                            formacaoPreco.AliquotaReducaoIcmsStEntradaValor,
                            formacaoPreco.AliquotaIcmsStCreditoEntradaValor,
                            formacaoPreco.AliquotaIcmsStEntradaValor,
                            formacaoPreco.MvaEntradaValor,
                            formacaoPreco.PautaEntradaValor,
                            formacaoPreco.AliquotaIcmsEntradaValor,
                            formacaoPreco.IcmsDesoneradoEntradaValor,
                            formacaoPreco.DescontoValorEntradaValor,
                            formacaoPreco.FreteFaturamentoEntradaValor,
                            formacaoPreco.ImpostosFaturamentoEntradaValor,
                            formacaoPreco.OutrosFaturamentoEntradaValor,
                            formacaoPreco.PrecoCusto,

                            formacaoPreco.AliquotaSimplesSaidaPercentual,
                            formacaoPreco.ImpostoRendaSaidaPercentual,
                            formacaoPreco.AliquotaIcmsSaidaPercentual,
                            formacaoPreco.AliquotaReducaoIcmsSaidaPercentual,
                            formacaoPreco.AliquotaImpostoRendaSaidaPercentual,
                            formacaoPreco.AliquotaPisSaidaPercentual,
                            formacaoPreco.AliquotaCofinsSaidaPercentual,
                            formacaoPreco.AliquotaIpiSaidaPercentual,
                            formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual,
                            formacaoPreco.AliquotaIcmsStSaidaPercentual,
                            formacaoPreco.MvaSaidaPercentual,
                            formacaoPreco.AliquotaCsllSaidaPercentual,
                            formacaoPreco.AliquotaCppSaidaPercentual,
                            formacaoPreco.AliquotaSimplesSaidaValor,
                            formacaoPreco.ImpostoRendaSaidaValor,
                            formacaoPreco.AliquotaIcmsSaidaValor,
                            formacaoPreco.AliquotaReducaoIcmsSaidaValor,
                            formacaoPreco.AliquotaImpostoRendaSaidaValor,
                            formacaoPreco.AliquotaPisSaidaValor,
                            formacaoPreco.AliquotaCofinsSaidaValor,
                            formacaoPreco.AliquotaIpiSaidaValor,
                            formacaoPreco.AliquotaReducaoIcmsStSaidaValor,
                            formacaoPreco.AliquotaIcmsStSaidaValor,
                            formacaoPreco.MvaSaidaValor,
                            formacaoPreco.PautaSaidaValor,
                            formacaoPreco.AliquotaCsllSaidaValor,
                            formacaoPreco.AliquotaCppSaidaValor,
                            formacaoPreco.CustoFuncionalPercentual,
                            formacaoPreco.ComissaoSaidaPercentual,
                            formacaoPreco.LucroPercentual,
                            formacaoPreco.LucroAtacadoPercentual,
                            formacaoPreco.CustoFuncionalValor,
                            formacaoPreco.ComissaoSaidaValor,
                            formacaoPreco.LucroValor,
                            formacaoPreco.LucroAtacadoValor,
                            formacaoPreco.PrecoEquilibrio,
                            formacaoPreco.PrecoEquilibrioFiscal,
                            formacaoPreco.MarkUpPercentual,
                            formacaoPreco.MarkUpPrecoCompraPercentual,

                            formacaoPreco.PrecoVenda,
                            formacaoPreco.PrecoAtacado,
                            formacaoPreco.QtdeMinimaPrecoAtacado,

                            formacaoPreco.DataAlteracao
                        )).ToArray();

                // Returns the same array instance on every call after the first.
                return expressionArrayFormacaoPreco;
            }
        }

        #endregion Properties

        #region ProdutoEmbalagem

        /// <summary>
        /// The entity manager lives only for this call and is disposed when the using block ends;
        /// no transaction is opened.
        /// </summary>
        public static ProdutoEmbalagemVO GetProdutoEmbalagemByEan(EmpresaVO empresa, string ean)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetProdutoEmbalagemByEan(em, empresa, ean);
            }
        }

        /// <summary>
        /// Finds a packaging by exact EAN match, skipping packagings flagged IsIgnoraEanImportacao.
        /// The probe instance is used to build the criteria and is then replaced by whatever
        /// GetEntityByCriteria returns.
        /// </summary>
        public static ProdutoEmbalagemVO GetProdutoEmbalagemByEan(IEntityManager em, EmpresaVO empresa, string ean)
        {
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            // When this company preference is true, packagings of inactive products may also
            // match; when false, the extra Ativo condition below is added.
            bool vincularProdutosInativos = Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.IsVincularProdutosInativos(em, empresa);

            // DetachedCriteria.New combines both conditions, so a packaging flagged to be ignored
            // on import never matches, even when its EAN is equal.
            DetachedCriteria detachedCriteria = DetachedCriteria.New(
                () => produtoEmbalagem.Ean == ean,
                () => produtoEmbalagem.IsIgnoraEanImportacao == false
            );

            // Caso seja feito a busca sem flag, não retorna produtos inativos
            if (!vincularProdutosInativos)
            {
                // Added to the same conjunction, so it narrows the EAN match rather than offering
                // an alternative to it.
                detachedCriteria.Conjunction.Add(() => produtoEmbalagem.Produto.Ativo == true);
            }

            // Only the listed paths are requested. Callers that need other packaging or product
            // fields must load them separately.
            produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(em, produtoEmbalagem, ExpressionList.New(

                () => produtoEmbalagem.Ean,
                () => produtoEmbalagem.Descricao,
                () => produtoEmbalagem.Produto.Id,
                () => produtoEmbalagem.Produto.NCM,
                () => produtoEmbalagem.RegraTributaria,
                () => produtoEmbalagem.RegraTributaria.CfopEntrada.Id,
                () => produtoEmbalagem.RegraTributaria.CfopEntradaFora.Id,
                () => produtoEmbalagem.RegraTributariaModuloCalreLia.Id

            ), detachedCriteria);

            return produtoEmbalagem;
        }

        /// <summary>
        /// Resolves a text reference used by a given person (pessoa) to a packaging. Ordering by Id
        /// descending with a limit of 1 means that when several references share the same text, the
        /// one with the highest Id wins. Returns null when none matches.
        /// </summary>
        public static ProdutoEmbalagemVO GetProdutoEmbalagemByReferencia(IEntityManager em, EmpresaVO empresa, PessoaVO pessoa, string referencia)
        {
            ProdutoReferenciaVO produtoReferencia = new ProdutoReferenciaVO();
            bool vincularProdutosInativos = Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.IsVincularProdutosInativos(em, empresa);

            DetachedCriteria detachedCriteria = DetachedCriteria.New(
                () => produtoReferencia.Pessoa.Id == pessoa.Id,
                () => produtoReferencia.Descricao == referencia
            );

            // Caso seja feito a busca sem flag, não retorna produtos inativos
            if (!vincularProdutosInativos)
            {
                detachedCriteria.Conjunction.Add(() => produtoReferencia.Produto.Ativo == true);
            }

            // Reassigns the probe variable to the single fetched row. FirstOrDefault yields null
            // when the query returns no rows, which the check below relies on.
            produtoReferencia = em.GetAllList<ProdutoReferenciaVO>(produtoReferencia, OrderByDesc.New(() => produtoReferencia.Id), ExpressionList.New(

                () => produtoReferencia.ProdutoEmbalagem.Id,
                () => produtoReferencia.ProdutoEmbalagem.Ean,
                () => produtoReferencia.ProdutoEmbalagem.Descricao,
                () => produtoReferencia.ProdutoEmbalagem.Produto.Id,
                () => produtoReferencia.ProdutoEmbalagem.Produto.NCM.Id,
                () => produtoReferencia.ProdutoEmbalagem.Produto.NCM.Descricao,
                () => produtoReferencia.ProdutoEmbalagem.Produto.Cest.Id,
                () => produtoReferencia.ProdutoEmbalagem.Produto.Cest.Descricao,
                () => produtoReferencia.ProdutoEmbalagem.Produto.Origem,
                () => produtoReferencia.ProdutoEmbalagem.RegraTributaria,
                () => produtoReferencia.ProdutoEmbalagem.RegraTributaria.CfopEntrada.Id,
                () => produtoReferencia.ProdutoEmbalagem.RegraTributaria.CfopEntradaFora.Id,
                () => produtoReferencia.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id

            ), detachedCriteria, 1).FirstOrDefault();

            // Only the packaging is returned; the reference row itself is dropped.
            if (produtoReferencia != null)
                return produtoReferencia.ProdutoEmbalagem;
            else
                return null;
        }

        #endregion ProdutoEmbalagem

        #region ProdutoReferencia

        /// <summary>
        /// Like the lookup above, but also constrained to one packaging. When a row is found, it
        /// may be marked as the product's default reference, so a successful lookup can write to
        /// the database.
        /// </summary>
        public static ProdutoReferenciaVO GetProdutoReferencia(IEntityManager em, EmpresaVO empresa, PessoaVO pessoa, ProdutoEmbalagemVO produtoEmbalagem, string referencia, bool definirComoPadrao)
        {
            ProdutoReferenciaVO produtoReferencia = new ProdutoReferenciaVO();
            bool vincularProdutosInativos = Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.IsVincularProdutosInativos(em, empresa);

            DetachedCriteria detachedCriteria = DetachedCriteria.New(
                () => produtoReferencia.Pessoa.Id == pessoa.Id,
                () => produtoReferencia.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                () => produtoReferencia.Descricao == referencia
            );

            // Caso seja feito a busca sem flag, não retorna produtos inativos
            if (!vincularProdutosInativos)
            {
                detachedCriteria.Conjunction.Add(() => produtoReferencia.Produto.Ativo == true);
            }

            // Produto.Id is loaded because ConfigurarProdutoReferenciaPadrao filters on it when
            // counting and clearing defaults.
            ProdutoReferenciaVO produtoReferenciaRetorno = em.GetAllList<ProdutoReferenciaVO>(produtoReferencia, OrderByDesc.New(() => produtoReferencia.Id), ExpressionList.New(

                () => produtoReferencia.ProdutoEmbalagem.Id,
                () => produtoReferencia.Produto.Id

            ), detachedCriteria, 1).FirstOrDefault();

            // Writes happen only when a row was found; a miss returns null and changes nothing.
            if (produtoReferenciaRetorno != null)
            {
                ConfigurarProdutoReferenciaPadrao(em, produtoReferenciaRetorno, definirComoPadrao);
            }

            return produtoReferenciaRetorno;
        }

        /// <summary>
        /// Returns every reference of the person with that text, across all packagings. When
        /// referencia IsEmpty, no query runs and no preference is read.
        /// </summary>
        public static ProdutoReferenciaVO[] GetProdutoReferencia(IEntityManager em, EmpresaVO empresa, PessoaVO pessoa, String referencia, bool definirComoPadrao = false)
        {
            ProdutoReferenciaVO produtoReferencia = new ProdutoReferenciaVO();

            if (!referencia.IsEmpty())
            {
                bool vincularProdutosInativos = Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.IsVincularProdutosInativos(em, empresa);

                DetachedCriteria detachedCriteria = DetachedCriteria.New(
                    () => produtoReferencia.Pessoa.Id == pessoa.Id,
                    () => produtoReferencia.Descricao == referencia
                );

                // Caso seja feito a busca sem flag, não retorna produtos inativos
                if (!vincularProdutosInativos)
                {
                    detachedCriteria.Conjunction.Add(() => produtoReferencia.Produto.Ativo == true);
                }

                // No ordering is given here, so which row lands at index 0 depends on the order
                // the database returns.
                ProdutoReferenciaVO[] produtoReferenciaRetorno = em.GetAllArray<ProdutoReferenciaVO>(produtoReferencia, ExpressionList.New(

                    () => produtoReferencia.ProdutoEmbalagem.Id,
                    () => produtoReferencia.Produto.Id

                ), detachedCriteria);

                // Only the first returned reference is passed to the default-setting step; the
                // others are returned untouched.
                if (produtoReferenciaRetorno.Length > 0)
                {
                    ConfigurarProdutoReferenciaPadrao(em, produtoReferenciaRetorno[0], definirComoPadrao);
                }

                return produtoReferenciaRetorno;
            }
            else
            {
                // An empty array rather than null, so callers can read Length without a null
                // check.
                return new ProdutoReferenciaVO[0];
            }
        }

        /// <summary>
        /// Inserts a new reference stamped with the local current time and then applies the default
        /// rule to it. Returns false and writes nothing when referencia IsEmpty.
        /// </summary>
        public static bool CadastrarProdutoReferencia(IEntityManager em, ProdutoVO produto, PessoaVO pessoa, ProdutoEmbalagemVO produtoEmbalagem, String referencia, bool definirComoPadrao = false)
        {
            if (!referencia.IsEmpty())
            {
                ProdutoReferenciaVO produtoReferencia = new ProdutoReferenciaVO();
                produtoReferencia.Produto = produto;
                produtoReferencia.Pessoa = pessoa;
                produtoReferencia.ProdutoEmbalagem = produtoEmbalagem;
                produtoReferencia.Descricao = referencia;
                produtoReferencia.DataHora = DateTime.Now;
                // Saved before the default step, because that step counts and updates rows of the
                // table by product, and then saves this instance again with Padrao set.
                em.Save(produtoReferencia);

                ConfigurarProdutoReferenciaPadrao(em, produtoReferencia, definirComoPadrao);

                return true;
            }
            else return false;
        }

        /// <summary>
        /// Makes the given reference the product's only default when asked to, or when the product
        /// does not have exactly one default. Example: two references with Padrao true give a count
        /// of 2, so both are cleared and this one is set, leaving a count of 1. When the count is
        /// already 1 and definirComoPadrao is false, nothing changes, even if that default is
        /// another reference.
        /// </summary>
        private static void ConfigurarProdutoReferenciaPadrao(IEntityManager em, ProdutoReferenciaVO produtoReferencia, bool definirComoPadrao)
        {
            // The null check comes first, so the count query never runs for a null reference. The
            // count query needs produtoReferencia.Produto with its Id.
            if (!(produtoReferencia is null) && (definirComoPadrao || GetProdutoReferenciaPadraoCount(em, produtoReferencia) != 1))
            {
                // Clearing must come before setting. In the reverse order, the UPDATE would also
                // reset the row just marked as default.
                SetAllProdutoReferenciaPadraoFalse(em, produtoReferencia);

                produtoReferencia.Padrao = true;
                // Saves only the Padrao column, leaving the other fields of the row as stored.
                em.Save(produtoReferencia, () => produtoReferencia.Padrao);
            }
        }

        /// <summary>
        /// Counts the rows of the same product whose Padrao is true, returned as a decimal and
        /// compared with 1 by the caller. Coalesce turns a null aggregate into 0.
        /// </summary>
        private static decimal GetProdutoReferenciaPadraoCount(IEntityManager em, ProdutoReferenciaVO produtoReferencia)
        {
            ProdutoReferenciaVO produtoReferenciaVO = new ProdutoReferenciaVO();
            DBSelectQuery selectQuery = DBQuery.Select()
                .Field(DBFunction.Coalesce(DBAggregate.Count(DBField.Field(() => produtoReferenciaVO.Id)), DBConst.Decimal(0)))
                .From(produtoReferenciaVO)
                .WhereField(
                    produtoReferenciaVO.TableAttribute.Name,
                    () => produtoReferenciaVO.Produto.Id,
                    Veltatec.Data.SqlBuilder.Compare.Equals,
                    DBConst.Int32(produtoReferencia.Produto.Id)
                )
                .AndWhere(
                    produtoReferenciaVO.TableAttribute.Name,
                    () => produtoReferenciaVO.Padrao,
                    Veltatec.Data.SqlBuilder.Compare.Equals,
                    DBConst.Int32(true)
                );

            // The SQL text is rendered with the builder of em's database, so the same query object
            // serves any dialect the manager supports.
            String sql = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Issues one UPDATE that sets Padrao to false on every reference of the product, the
        /// passed one included. The value written comes from the probe instance set just below.
        /// </summary>
        private static void SetAllProdutoReferenciaPadraoFalse(IEntityManager em, ProdutoReferenciaVO produtoReferencia)
        {
            ProdutoReferenciaVO produtoReferenciaVO = new ProdutoReferenciaVO();
            produtoReferenciaVO.Padrao = false;

            var nonQuery = UpdateCommand.Update(em, produtoReferenciaVO, true)
                .Set(() => produtoReferenciaVO.Padrao)
                .Where(DetachedCriteria.New(() => produtoReferenciaVO.Produto.Id == produtoReferencia.Produto.Id));

            nonQuery.Execute();
        }

        #endregion ProdutoReferencia

        #region ProdutoUnidade

        /// <summary>
        /// Opens its own manager for the duration of the lookup and passes its string argument on
        /// as the sigla.
        /// </summary>
        public static ProdutoUnidadeVO GetProdutoUnidadeBySigla(String ean)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetProdutoUnidadeBySigla(em, ean);
            }
        }

        /// <summary>
        /// Exact match on Sigla, limited to one row. Because the ordering is on the matched field
        /// itself, it does not decide between duplicates. The whole entity is requested, and null
        /// is returned when none matches.
        /// </summary>
        public static ProdutoUnidadeVO GetProdutoUnidadeBySigla(IEntityManager em, String sigla)
        {
            ProdutoUnidadeVO produtoUnidade = new ProdutoUnidadeVO();

            DetachedCriteria detachedCriteria = DetachedCriteria.New(
                () => produtoUnidade.Sigla == sigla
            );

            produtoUnidade = em.GetAllList<ProdutoUnidadeVO>(produtoUnidade, OrderBy.New(() => produtoUnidade.Sigla), ExpressionList.New(

               () => produtoUnidade

            ), detachedCriteria, 1).FirstOrDefault();

            return produtoUnidade;
        }

        #endregion ProdutoUnidade

        #region Estoque

        /// <summary>
        /// Sums EstoqueAtual over every ProdutoEstoque row of the packaging, across all companies.
        /// Example: rows of 5 and 7.5 give 12.5. With no rows, SUM yields NULL and Coalesce turns
        /// it into 0.
        /// </summary>
        public static Decimal GetEstoqueTotal(ProdutoEmbalagemVO produtoEmbalagem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                ProdutoEstoqueVO produtoEstoque = new ProdutoEstoqueVO();

                DBSelectQuery selectQuery = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => produtoEstoque.EstoqueAtual)), DBConst.Decimal(0)))
                    .From(produtoEstoque)
                    .WhereField(
                        produtoEstoque.TableAttribute.Name,
                        () => produtoEstoque.ProdutoEmbalagem.Id,
                        Veltatec.Data.SqlBuilder.Compare.Equals,
                        DBConst.Int32(produtoEmbalagem.Id)
                );

                String sql = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

                return em.ExecuteScalar<decimal>(sql);
            }
        }

        /// <summary>
        /// Same sum restricted to one company by ANDing Empresa.Id; with no rows it also gives 0.
        /// </summary>
        public static Decimal GetEstoqueTotal(EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                ProdutoEstoqueVO produtoEstoque = new ProdutoEstoqueVO();

                DBSelectQuery selectQuery = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => produtoEstoque.EstoqueAtual)), DBConst.Decimal(0)))
                    .From(produtoEstoque)
                    .WhereField(
                        produtoEstoque.TableAttribute.Name,
                        () => produtoEstoque.ProdutoEmbalagem.Id,
                        Veltatec.Data.SqlBuilder.Compare.Equals,
                        DBConst.Int32(produtoEmbalagem.Id)
                )
                .AndWhere(
                    produtoEstoque.TableAttribute.Name,
                    () => produtoEstoque.Empresa.Id,
                    Veltatec.Data.SqlBuilder.Compare.Equals,
                    DBConst.Int32(empresa.Id)
                );

                String sql = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

                return em.ExecuteScalar<decimal>(sql);
            }
        }

        #endregion Estoque

        #region Fiscal

        /// <summary>
        /// A rule counts as CalreLia when it carries an CalreLiaRegraTributaria link. Null gives
        /// false.
        /// </summary>
        public static bool IsCalreLia(RegraTributariaVO regraTributaria)
        {
            if (regraTributaria == null)
            {
                return false;
            }
            else
            {
                return regraTributaria.CalreLiaRegraTributaria != null;
            }
        }

        /// <summary>
        /// Changes the caller's instance in memory and persists only the PrecoCompra column; no
        /// transaction is opened here.
        /// </summary>
        public static void AtualizarPrecoCompraProdutoEmbalagem(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem, decimal precoCompra)
        {
            produtoEmbalagem.PrecoCompra = precoCompra;
            em.Save(produtoEmbalagem, () => produtoEmbalagem.PrecoCompra);
        }

        /// <summary>
        /// Wraps the em overload in its own transaction. On any exception it rolls back and
        /// rethrows with throw;, which keeps the original stack trace.
        /// </summary>
        public static void AtualizarRegraTributavelProdutoEmbalagem(ProdutoEmbalagemVO produtoEmbalagem, RegraTributariaVO regraTributaria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    AtualizarRegraTributavelProdutoEmbalagem(em, produtoEmbalagem, regraTributaria);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void AtualizarRegraTributavelProdutoEmbalagem(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem, RegraTributariaVO regraTributaria)
        {
            // A null rule, or a rule linked to CalreLia, leaves the packaging unchanged. Only the
            // RegraTributaria column is written.
            if (regraTributaria == null || IsCalreLia(regraTributaria))
                return;

            // The in-memory packaging is updated before Save, so the caller's object matches the
            // stored column afterwards.
            produtoEmbalagem.RegraTributaria = regraTributaria;
            em.Save(produtoEmbalagem, () => produtoEmbalagem.RegraTributaria);
        }

        /// <summary>
        /// Transactional wrapper around the resource script, so a failure part way through the
        /// script is rolled back.
        /// </summary>
        public static void AtualizarUnidadeTributavelProdutos()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    AtualizarUnidadeTributavelProdutos(em);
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
        /// All the work lives in the embedded SQL resource; this method adds no parameters or
        /// filtering of its own.
        /// </summary>
        public static void AtualizarUnidadeTributavelProdutos(IEntityManager em)
        {
            // The name must equal the embedded resource's manifest name in the assembly that
            // defines Main. Renaming or moving the .sql file breaks this call at runtime, not at
            // compile time.
            em.ExecuteResource(typeof(Main).Assembly, "PelnoDex.Resources.Resources.Sql.Comandos.AtualizarUnidadeTributavelProdutos.sql");
        }

        #endregion Fiscal

        #region Referência

        /// <summary>
        /// Duplica o produto para um novo
        /// </summary>
        /// <param name="produtoId">Id do produto que será duplicado</param>
        /// <returns>Produto duplicado</returns>
        public static ProdutoVO DuplicarProduto(double produtoId)
        {
            // Loads only the fields the copy uses, including ProdutoEmbalagemTributavel.Id, which
            // the packaging loop compares to find the taxable packaging.
            ProdutoVO produto = new ProdutoVO();
            produto = EntityUtils.GetEntityByCriteria<ProdutoVO>(produto, ExpressionList.New(

                () => produto.Id,
                () => produto.Descricao,
                () => produto.DescricaoVenda,
                () => produto.Marca.Id,
                () => produto.Grupo.Id,
                () => produto.SubGrupo.Id,
                () => produto.SubGrupo.Grupo.Id,
                () => produto.Familia.Id,
                () => produto.Linha.Id,
                () => produto.Secao.Id,
                () => produto.NCM.Id,
                () => produto.Caracteristicas,
                () => produto.Ativo,
                () => produto.EstoqueMaximo,
                () => produto.EstoqueMinimo,
                () => produto.PermiteDescricaoLivreNaVenda,
                () => produto.PermiteDescontoNaVenda,
                () => produto.DescontoMaximoNaVendaPercentual,
                () => produto.ComissaoNaVendaPercentual,
                () => produto.Modelo,
                () => produto.Altura,
                () => produto.Largura,
                () => produto.Comprimento,
                () => produto.Peso,
                () => produto.Profundidade,
                () => produto.Cor,
                () => produto.ProdutoEmbalagemTributavel.Id

            ), DetachedCriteria.New(
                () => produto.Id == produtoId
            ));

            // An unknown id ends here with an exception that carries the id, before any
            // transaction is opened.
            if (produto == null)
            {
                throw new Exception($"Código de produto { produtoId } inválido.");
            }

            // Delegates to the overload that runs the whole duplication in one transaction.
            return DuplicarProduto(produto);
        }

        /// <summary>
        /// Duplica o produto para um novo
        /// </summary>
        /// <param name="produto">Produto que será duplicado</param>
        /// <returns>Produto duplicado</returns>
        public static ProdutoVO DuplicarProduto(ProdutoVO produto)
        {
            // Stays null unless the transaction commits; on failure the exception propagates and
            // nothing is returned.
            ProdutoVO novoProduto = null;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // Product, packagings, price formations and initial stock are all written
                    // inside this single transaction, so a failure in any packaging undoes the
                    // whole copy.
                    em.BeginTransaction();
                    novoProduto = DuplicarProduto(em, produto);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return novoProduto;
        }

        /// <summary>
        /// Duplica o produto para um novo
        /// </summary>
        /// <param name="produto">Produto que será duplicado</param>
        /// <returns>Produto duplicado</returns>
        public static ProdutoVO DuplicarProduto(IEntityManager em, ProdutoVO produto)
        {
            //Validações básicas
            if (produto == null)
            {
                throw new Exception($"Produto inválido.");
            }

            //Carrega as Embalagens do Produto a ser duplicado
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            // Only these packaging fields are carried into the copies. The EAN and purchase price
            // are not copied: each copy gets a new EAN, and PrecoCompra starts at 0.
            IList<ProdutoEmbalagemVO> produtoEmbalagemList = em.GetAllList<ProdutoEmbalagemVO>(produtoEmbalagem, ExpressionList.New(

                () => produtoEmbalagem.Id,
                () => produtoEmbalagem.Descricao,
                () => produtoEmbalagem.QtdeEmbalagem,
                () => produtoEmbalagem.ProdutoUnidade.Id,
                () => produtoEmbalagem.RegraTributaria.Id,
                () => produtoEmbalagem.IsEstoqueFracionado

            ), DetachedCriteria.New(
                () => produtoEmbalagem.Produto.Id == produto.Id
            ));

            // Numbers the packagings 1, 2, 3 and so on; it feeds the provisional EAN suffix, for
            // example "0001" for the first packaging.
            int count = 0;

            //Cria um novo produto para associar a nova embalagem
            ProdutoVO novoProduto = new ProdutoVO();
            // Copies attribute by attribute. Referenced entities such as Marca, Grupo and NCM are
            // shared with the source, not duplicated. ProdutoEmbalagemTributavel is left unset
            // until the matching packaging copy exists.
            novoProduto.Descricao = produto.Descricao;
            novoProduto.DescricaoVenda = produto.DescricaoVenda;
            novoProduto.Marca = produto.Marca;
            novoProduto.Grupo = produto.Grupo;
            novoProduto.SubGrupo = produto.SubGrupo;
            novoProduto.SubGrupo.Grupo = produto.SubGrupo.Grupo;
            novoProduto.Familia = produto.Familia;
            novoProduto.Linha = produto.Linha;
            novoProduto.Secao = produto.Secao;
            novoProduto.NCM = produto.NCM;
            novoProduto.Caracteristicas = produto.Caracteristicas;
            novoProduto.Ativo = produto.Ativo;
            novoProduto.EstoqueMaximo = produto.EstoqueMaximo;
            novoProduto.EstoqueMinimo = produto.EstoqueMinimo;
            novoProduto.PermiteDescricaoLivreNaVenda = produto.PermiteDescricaoLivreNaVenda;
            novoProduto.PermiteDescontoNaVenda = produto.PermiteDescontoNaVenda;
            novoProduto.DescontoMaximoNaVendaPercentual = produto.DescontoMaximoNaVendaPercentual;
            novoProduto.ComissaoNaVendaPercentual = produto.ComissaoNaVendaPercentual;
            novoProduto.Modelo = produto.Modelo;
            novoProduto.Altura = produto.Altura;
            novoProduto.Largura = produto.Largura;
            novoProduto.Comprimento = produto.Comprimento;
            novoProduto.Peso = produto.Peso;
            novoProduto.Profundidade = produto.Profundidade;
            novoProduto.Cor = produto.Cor;

            // Saved before the loop so novoProduto has an Id for the packagings' foreign key and
            // for the provisional EAN built from it.
            em.Save(novoProduto);

            //Cria embalagens para o novo produto
            foreach (ProdutoEmbalagemVO embalagem in produtoEmbalagemList)
            {
                count++;

                //Cria a nova embalagem
                ProdutoEmbalagemVO novaEmbalagem = new ProdutoEmbalagemVO();
                novaEmbalagem.Descricao = embalagem.Descricao;
                novaEmbalagem.Produto = novoProduto;
                novaEmbalagem.ProdutoUnidade = embalagem.ProdutoUnidade;
                novaEmbalagem.QtdeEmbalagem = embalagem.QtdeEmbalagem;
                novaEmbalagem.RegraTributaria = embalagem.RegraTributaria;
                novaEmbalagem.PrecoCompra = 0;
                // Provisional EAN from the new product Id and the "000"+count suffix. It only
                // fills the column for the first Save and is replaced below.
                novaEmbalagem.Ean = EanUtils.GerarNovoEanValido(Convert.ToString(novoProduto.Id), "000" + count);
                novaEmbalagem.IsEstoqueFracionado = embalagem.IsEstoqueFracionado;
                // Saved now so novaEmbalagem.Id exists; the final EAN is derived from that Id.
                em.Save(novaEmbalagem);

                //Gera o EAN unico na Tabela ProdutoEmbalagem
                Double? idProdutoNovaEmbalagem = novaEmbalagem.Id;

                // Tries EANs built from the number and the "998" suffix, adding 1 to the number
                // after each clash, until no packaging has that EAN. Example: packaging Id 120
                // whose candidate is taken moves on to 121, then 122. The loop has no upper bound
                // and ends only on a free EAN.
                while (true)
                {
                    novaEmbalagem.Ean = EanUtils.GerarNovoEanValido(Convert.ToString(idProdutoNovaEmbalagem), "998");

                    //Verifica se já existe o registro na tabela ProdutoEmbalagem
                    ProdutoEmbalagemVO eanExistente = new ProdutoEmbalagemVO();
                    // Only the Ean column is requested; the check is whether any row comes back at
                    // all.
                    eanExistente = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(em, eanExistente, ExpressionList.New(

                        () => eanExistente.Ean

                    ), DetachedCriteria.New(

                        () => eanExistente.Ean == novaEmbalagem.Ean

                    ));

                    //Caso não exista registro continua na iteração, caso exista deve repetir com novo código.
                    if (eanExistente == null)
                    {
                        break;
                    }

                    idProdutoNovaEmbalagem = idProdutoNovaEmbalagem + 1;
                }

                //Atualiza o EAN da nova embalagem
                em.Update(novaEmbalagem, () => novaEmbalagem.Ean);

                //Busca as Formações de Preços da embalagem a ser duplicada e replica para a nova embalagem.
                FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();

                // Source rows are read with the cached column list, so only those fields are
                // available to the copies.
                IList<FormacaoPrecoVO> formacaoPrecoList = em.GetAllList<FormacaoPrecoVO>(

                    formacaoPreco,

                    ExpressionArrayFormacaoPreco,

                    DetachedCriteria.New(
                        () => formacaoPreco.ProdutoEmbalagem.Id == embalagem.Id
                ));

                foreach (FormacaoPrecoVO formacaoPrecoItem in formacaoPrecoList)
                {
                    // Each loaded row is repointed to the new packaging and passed to Insert,
                    // giving one new price-formation row per source row.
                    formacaoPrecoItem.MakeUnloaded();
                    formacaoPrecoItem.ProdutoEmbalagem = novaEmbalagem;
                    em.Insert(formacaoPrecoItem);
                }

                //Vincula a embalagem na tributação do Produto
                if (embalagem.Id == produto.ProdutoEmbalagemTributavel.Id)
                {
                    novoProduto.ProdutoEmbalagemTributavel = novaEmbalagem;
                    // Saves only the ProdutoEmbalagemTributavel column of the new product.
                    em.Save(novoProduto, ExpressionList.NewArray(

                        () => novoProduto.ProdutoEmbalagemTributavel

                    ));
                }

                //Cria o estoque inicial do Produto da nova embalagem
                EstoqueBusiness.CadastrarEstoqueInicial(em, novaEmbalagem);
            }

            // The returned product carries its new Id and taxable packaging; the packaging copies
            // are not attached to it as a list.
            return novoProduto;
        }

        /// <summary>
        /// Opens its own manager only for the possible reload of the product's commission below.
        /// </summary>
        public static decimal GetComissaoPercentual(ProdutoEmbalagemVO produtoEmbalagem, TabelaPrecoVO tabelaPrecoPadrao)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetComissaoPercentual(em, produtoEmbalagem, tabelaPrecoPadrao);
            }
        }

        /// <summary>
        /// Retorna a comissão padrão da venda para o Produto
        /// </summary>
        /// <param name="produtoEmbalagem">Embalagem que será consultada.</param>
        /// <param name="tabelaPrecoPadrao">Tabela de Preço configurada como padrão no empresa.</param>
        /// <returns>Comissão sobre a venda.</returns>
        public static decimal GetComissaoPercentual(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem, TabelaPrecoVO tabelaPrecoPadrao)
        {
            // Fallback chain: packaging Comissao, then the product's ComissaoNaVendaPercentual,
            // then the default price table's ComissaoPercentual; each level counts only when the
            // previous one is 0. Example: packaging 0, product 0 in memory but 2.5 once filled
            // from the database, gives 2.5.
            decimal valor = produtoEmbalagem.Comissao;

            if (valor == 0)
            {
                ProdutoVO produto = produtoEmbalagem.Produto; //Busca valor no entidade Produto
                if (produto == null)
                {
                    throw new Exception($"Falha ao carregar percentual de comissão da Embalagem { produtoEmbalagem.Id }:\nO Produto não pode ser nulo.");
                }

                if (produto.ComissaoNaVendaPercentual == 0)
                {
                    // A 0 in memory may only mean the field was not loaded, so FillEntity is asked
                    // for that one field before the value is trusted.
                    produto = EntityUtils.FillEntity(produto, em, ()=> produto.ComissaoNaVendaPercentual);
                }

                valor = produto.ComissaoNaVendaPercentual;
            }

            // Zero at both earlier levels falls through to the price table, whose value is
            // returned even when it is also 0.
            if (valor == 0)
            {
                // The price table is only required when both earlier levels are 0; otherwise a
                // null table is never touched.
                if (tabelaPrecoPadrao == null)
                {
                    throw new Exception($"Falha ao carregar percentual de comissão da Embalagem { produtoEmbalagem.Id }:\nA Tabela de Preço Padrão não pode ser nula.");
                }

                valor = tabelaPrecoPadrao.ComissaoPercentual;
            }

            return valor;
        }

        /// <summary>
        /// Unboxing cast: value must be a boxed decimal. A boxed int or double throws
        /// InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        public static bool IsPromocaoAtiva(object value) =>
            IsPromocaoAtiva((decimal)value);

        /// <summary>
        /// Only strictly positive values count as active; 0 and negative values give false.
        /// </summary>
        public static bool IsPromocaoAtiva(decimal value)
        {
            if (value > 0)
                return true;
            else
                return false;
        }

        #endregion Referência

        #region Container

        /// <summary>
        /// Prefix match (MatchMode.Start) on the reference text across all persons, selecting only
        /// Produto.Id. A product matched by several references appears once per matching reference.
        /// </summary>
        private static IList<ProdutoReferenciaVO> GetProdutoReferenciaList(IEntityManager em, string value)
        {
            ProdutoReferenciaVO produtoReferencia = new ProdutoReferenciaVO();

            var queryCommand = QueryCommand.Of(em, produtoReferencia)
                .Select(() => produtoReferencia.Produto.Id)
                .Where(DetachedCriteria.New(
                    () => produtoReferencia.Descricao.IsLike(value, MatchMode.Start)
                ));

            var result = queryCommand.ToList<ProdutoReferenciaVO>();

            return result;
        }

        /// <summary>
        /// Search hook that widens a packaging search with OR conditions, one per product whose
        /// reference starts with value. Null values, or values shorter than
        /// MIN_LENGTH_SEARCH_REFERENCIA characters, add nothing. Duplicate product Ids add repeated
        /// OR terms but do not change the matched set.
        /// </summary>
        public static void ProdutoEmbalagemContainer_CriteriaAddReferencia(IEntityManager em, IEntity entityInstance, DetachedCriteria detachedCriteria, Disjunction disjunction, String value)
        {
            try
            {
                if (value == null || value.Length < MIN_LENGTH_SEARCH_REFERENCIA)
                {
                    return;
                }

                var produtoReferenciaList = GetProdutoReferenciaList(em, value);

                // entityInstance must implement IProdutoEmbalagemContainerEntity; any other type
                // throws InvalidCastException, which the catch below rethrows.
                var entity = (IProdutoEmbalagemContainerEntity)entityInstance;
                foreach (var item in produtoReferenciaList)
                {
                    // The lambda captures item. Since C# 5 each foreach iteration has its own
                    // variable, so every condition keeps its own product Id.
                    disjunction.Add(() => entity.ProdutoEmbalagem.Produto.Id == item.Produto.Id);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same widening for searches rooted at ProdutoEmbalagemVO; the cast fails for any other
        /// entity type.
        /// </summary>
        public static void Produto_CriteriaAddReferencia(IEntityManager em, IEntity entityInstance, DetachedCriteria detachedCriteria, Disjunction disjunction, String value)
        {
            try
            {
                if (value == null || value.Length < MIN_LENGTH_SEARCH_REFERENCIA)
                {
                    return;
                }

                var produtoReferenciaList = GetProdutoReferenciaList(em, value);

                var entity = (ProdutoEmbalagemVO)entityInstance;
                foreach (var item in produtoReferenciaList)
                {
                    // Compares against the packaging's own Produto.Id, since here the entity is
                    // the packaging itself rather than a container of one.
                    disjunction.Add(() => entity.Produto.Id == item.Produto.Id);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Variant for the gourmet product view, whose Produto member is compared directly with the
        /// product Id instead of through a navigation path.
        /// </summary>
        public static void ProdutoConsultaGourmet_CriteriaAddReferencia(IEntityManager em, ProdutoConsultaGourmetVW entityInstance, DetachedCriteria detachedCriteria, Disjunction disjunction, String value)
        {
            if (value == null || value.Length < MIN_LENGTH_SEARCH_REFERENCIA)
            {
                return;
            }

            var produtoReferenciaList = GetProdutoReferenciaList(em, value);

            var entity = entityInstance;
            foreach (var item in produtoReferenciaList)
            {
                disjunction.Add(() => entity.Produto == item.Produto.Id);
            }
        }

        #endregion Container

        /// <summary>
        /// Opens its own manager for the lookup; any exception from the em overload propagates
        /// after disposal.
        /// </summary>
        public static List<ProdutoEmbalagemVO> GetProdutoEmbalagemInativados(string selectedId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetProdutoEmbalagemInativados(em, selectedId);
            }
        }

        /// <summary>
        /// Starting from one row of the ProdutoCadastroTabelaPadraoVW view, finds the packagings
        /// inactivated within 30 minutes of that item's inactivation time. Throws when the selected
        /// item is active at both levels, or when it has no inactivation date at either level.
        /// </summary>
        public static List<ProdutoEmbalagemVO> GetProdutoEmbalagemInativados(IEntityManager em, string selectedId)
        {
            // Recebe o produto
            ProdutoCadastroTabelaPadraoVW produtoCadastro = new ProdutoCadastroTabelaPadraoVW();
            // The row is located by key through NewFromKeys, and only the inactivation flags and
            // dates of the packaging and its product are requested.
            produtoCadastro = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaPadraoVW>(em, produtoCadastro, ExpressionList.New(
                () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.DataInativo,
                () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.IsInativo,
                () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.DataInativo,
                () => produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.Ativo
            ), DetachedCriteria.NewFromKeys(produtoCadastro, selectedId));

            // Verifica se o produto selecionado está ativo para retornar um erro
            if (produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.IsInativo == false && produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.Ativo == true)
            {
                throw new Exception("O produto selecionado está ativo.");
            }

            // Verifica se o produto selecionado não possui data de inativação para retornar um erro
            DateTime dataPesquisa;
            // Both dates null ends the search. Otherwise the packaging date takes precedence, and
            // the product date is used only when the packaging has none.
            if (produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.DataInativo == null && produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.DataInativo == null)
            {
                throw new Exception("O produto selecionado não possui data de inativação.");
            }
            else
            {
                // Caso o produto em si não possua data de inativação, pega a do seu produto pai
                dataPesquisa = produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.DataInativo ?? (DateTime)produtoCadastro.ProdutoEstoque.ProdutoEmbalagem.Produto.DataInativo;
            }

            // Contante das datas para pesquisa
            DateTime dataInicial = dataPesquisa.AddMinutes(-30);
            // Example: an inactivation at 10:00 gives a window from 09:30 to 10:30, with both ends
            // inclusive in the criteria below.
            DateTime dataFinal = dataPesquisa.AddMinutes(30);

            // Consulta os produtos inativados na mesma data da pesquisa embora o produto esteja com status ativo no banco
            ProdutoEmbalagemVO ProdutoEmbalagem = new ProdutoEmbalagemVO();
            // The disjunction holds two conjunctions: a packaging inactive with its date in the
            // window, or a product not active with its date in the window. Matching either one is
            // enough.
            DetachedCriteria detachedCriteria = new DetachedCriteria();
            detachedCriteria.Disjunction = Restrictions.Disjunction();
            detachedCriteria.Disjunction.Add(
                Restrictions.Conjunction().Add(
                    () => ProdutoEmbalagem.IsInativo == true,
                    () => ProdutoEmbalagem.DataInativo >= dataInicial,
                    () => ProdutoEmbalagem.DataInativo <= dataFinal
                ),
                Restrictions.Conjunction().Add(
                    () => ProdutoEmbalagem.Produto.Ativo == false,
                    () => ProdutoEmbalagem.Produto.DataInativo >= dataInicial,
                    () => ProdutoEmbalagem.Produto.DataInativo <= dataFinal
                )
            );

            // No ordering is applied, and the selected packaging itself is included whenever it
            // falls inside the window.
            List<ProdutoEmbalagemVO> itensInativos = em.GetAllList<ProdutoEmbalagemVO>(ProdutoEmbalagem,
                ExpressionList.New(
                    () => ProdutoEmbalagem.Id,
                    () => ProdutoEmbalagem.DataInativo,
                    () => ProdutoEmbalagem.Produto.Id,
                    () => ProdutoEmbalagem.Produto.DataInativo
                ),
                detachedCriteria).ToList();

            return itensInativos;
        }

        /// <summary>
        /// Retorna a quantidade de itens não cadastrados da mesma nota fiscal do fornecedor.
        /// </summary>
        /// <param name="notaFiscalItemNaoCadastrado">Item não cadastrado da nota fiscal do fornecedor</param>
        /// <param name="em">Gerenciador de Entidades</param>
        /// <returns>O número de itens não cadastrados que existem na nota fiscal.</returns>
        public static decimal GetProdutoNaoCadastradoCount(NotaFiscalFornecedorItemNaoCadastradoVO notaFiscalItemNaoCadastrado, IEntityManager em = null)
        {
            // When no em is passed, a manager is created here and is disposed by this method.
            bool emCriado = em == null;
            em = em ?? EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            NotaFiscalFornecedorItemNaoCadastradoVO notaFiscalFornecedorItemNaoCadastradoVO = new NotaFiscalFornecedorItemNaoCadastradoVO();

            DBSelectQuery selectQuery = DBQuery.Select()
                .Field(DBFunction.Coalesce(DBAggregate.Count(DBField.Field(() => notaFiscalItemNaoCadastrado.Id)), DBConst.Decimal(0)))
                .From(notaFiscalFornecedorItemNaoCadastradoVO)
                .WhereField(
                    notaFiscalFornecedorItemNaoCadastradoVO.TableAttribute.Name,
                    () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Empresa.Id,
                    Compare.Equals,
                    DBConst.Int32(notaFiscalItemNaoCadastrado.NotaFiscalFornecedor.Empresa.Id)
                )
                .AndWhere(
                    notaFiscalFornecedorItemNaoCadastradoVO.TableAttribute.Name,
                    () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Pessoa.Id,
                    Compare.Equals,
                    DBConst.Int32(notaFiscalItemNaoCadastrado.NotaFiscalFornecedor.Pessoa.Id)
                )
                .AndWhere(
                    notaFiscalFornecedorItemNaoCadastradoVO.TableAttribute.Name,
                    () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Modelo.Id,
                    Compare.Equals,
                    DBConst.String(notaFiscalItemNaoCadastrado.NotaFiscalFornecedor.Modelo.Id)
                )
                .AndWhere(
                    notaFiscalFornecedorItemNaoCadastradoVO.TableAttribute.Name,
                    () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Serie,
                    Compare.Equals,
                    DBConst.String(notaFiscalItemNaoCadastrado.NotaFiscalFornecedor.Serie)
                )
                .AndWhere(
                    notaFiscalFornecedorItemNaoCadastradoVO.TableAttribute.Name,
                    () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Numero,
                    Compare.Equals,
                    DBConst.Int32(notaFiscalItemNaoCadastrado.NotaFiscalFornecedor.Numero)
                );

            // Rendering and execution sit inside the try, so a manager created here is disposed
            // even when they throw. A manager passed in by the caller is left open.
            try
            {
                String sql = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

                return em.ExecuteScalar<decimal>(sql);
            }
            finally
            {
                if (emCriado)
                    em.Dispose();
            }
        }

        /// <summary>
        /// CLiente deve ser 1 para 1
        /// </summary>
        public static TabelaPrecoVO GetTabelaPrecoPorCliente(ClienteVO cliente)
        {
            // A null client gives null without querying. No ordering is applied, so when a client
            // has several links, the table returned depends on database order.
            if (cliente == null)
                return null;

            TabelaPrecoClienteVO clienteTabelaPrecoVO = new TabelaPrecoClienteVO();
            IList<TabelaPrecoClienteVO> listRetorno = EntityUtils.GetAll<TabelaPrecoClienteVO>(clienteTabelaPrecoVO
                , ExpressionList.New(() => clienteTabelaPrecoVO.TabelaPreco.Id,
                                     () => clienteTabelaPrecoVO.TabelaPreco.Descricao)
                , DetachedCriteria.New(() => clienteTabelaPrecoVO.Cliente.Id == cliente.Id));

            // Only the Id and Descricao of the price table are loaded on the returned object.
            if (listRetorno.Count > 0)
                return listRetorno[0].TabelaPreco;
            else
                return null;
        }

        /// <summary>
        /// Returns whether any client is linked to the table, along with those clients. The second
        /// item is an empty array for a null table but null when the table exists without links, so
        /// callers should test the flag before reading the list.
        /// </summary>
        public static (bool, IList<ClienteVO>) IsTabelaPrecoExclusivaDeCliente(TabelaPrecoVO tabelaPreco)
        {
            if (tabelaPreco == null)
                return (false, new ClienteVO[] { });

            TabelaPrecoClienteVO clienteTabelaPrecoVO = new TabelaPrecoClienteVO();
            IList<TabelaPrecoClienteVO> listRetorno = EntityUtils.GetAll<TabelaPrecoClienteVO>(clienteTabelaPrecoVO
                , ExpressionList.New(() => clienteTabelaPrecoVO.Cliente.Id,
                                     () => clienteTabelaPrecoVO.Cliente.Pessoa.NomeRazao)
                , DetachedCriteria.New(() => clienteTabelaPrecoVO.TabelaPreco.Id == tabelaPreco.Id));

            // The returned clients carry only Id and Pessoa.NomeRazao, the fields requested above.
            if (listRetorno.Count > 0)
                return (true, listRetorno.Select(t => t.Cliente).ToArray());
            else
                return (false, null);
        }
        /// <summary>
        /// Opens its own manager for the single preference query.
        /// </summary>
        public static string GetProdutoInformacoesAdicionais(EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetProdutoInformacoesAdicionais(em, empresa, produtoEmbalagem);
            }
        }

        /// <summary>
        /// Retorna as informações adicionais para obsevações do produto.
        /// Caso exista informações adicionais na Tabela <seealso cref="ProdutoEmbalagemPreferenciaVO"/> para o produto na empresa, seleciona essas informações.
        /// Caso não, irá buscar na tabela de produtos as observações.
        /// Caso não haja retorno vazio.
        /// </summary>
        /// <param name="em">Entity Manager<seealso cref="IEntityManager"/></param>
        /// <param name="empresa">Empresa que serão buscados as informações <seealso cref="EmpresaVO"/></param>
        /// <param name="produtoEmbalagem">Produto que será buscado essas informações<seealso cref="ProdutoEmbalagemVO"/></param>
        public static string GetProdutoInformacoesAdicionais(IEntityManager em, EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem)
        {
            // A null company or packaging gives an empty string before any query runs.
            if (empresa == null || produtoEmbalagem == null)
                return string.Empty;

            var produtoEmbalagemPreferencia = new ProdutoEmbalagemPreferenciaVO();
            produtoEmbalagemPreferencia =
                EntityUtils.GetEntityByCriteria(em, produtoEmbalagemPreferencia, ExpressionList.New(
                    () => produtoEmbalagemPreferencia.InformacoesAdicionais),
                    DetachedCriteria.New(() => produtoEmbalagemPreferencia.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                                         () => produtoEmbalagemPreferencia.Empresa.Id == empresa.Id));

            // A preference row whose text is null or empty is treated the same as a missing row,
            // and control falls back to the product.
            if (!string.IsNullOrEmpty(produtoEmbalagemPreferencia?.InformacoesAdicionais))
                return produtoEmbalagemPreferencia.InformacoesAdicionais;

            // The fallback reads the in-memory Produto without a query, so it reflects what the
            // caller loaded. A null Produto gives null, not an empty string.
            return produtoEmbalagem.Produto?.InformacoesAdicionais;
        }
    }
}
