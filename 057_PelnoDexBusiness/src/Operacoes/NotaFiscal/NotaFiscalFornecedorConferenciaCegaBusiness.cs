/*
 * Opens, looks up and counts blind checks against supplier invoices, where each check is stored
 * together with its own Operacao record. Every public method comes in two overloads: one creates
 * an entity manager and delegates, and the other takes an IEntityManager so the caller can share
 * its session or transaction. Opening a check saves the Operacao, then the check, then (when
 * counting by quantity) one item per invoice line. The check lookups identify an invoice by its
 * company, Pessoa, model, series and number, while the item queries match the check through its
 * Operacao id.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Operacao;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Operacoes.Estoque;
using Veltatec.Data;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using System;
using System.Linq;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Stateless holder of static methods; every call either works on the entity manager it is
    /// given or on one it creates and disposes.
    /// </summary>
    public class NotaFiscalFornecedorConferenciaCegaBusiness
    {
        /// <summary>
        /// Runs the inner overload inside a transaction of its own, so the Operacao, the check and
        /// its items are committed together or not at all.
        /// </summary>
        public static NotaFiscalFornecedorConferenciaCegaVO InciarNotaFiscalFornecedorConferenciaCega(EmpresaVW empresaVW, UsuarioVO usuario, NotaFiscalFornecedorVO notaFiscalFornecedorVO, bool isConferenciaPorQuantidade)
        {
            NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCega = null;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {

                try
                {
                    em.BeginTransaction();
                    notaFiscalFornecedorConferenciaCega = InciarNotaFiscalFornecedorConferenciaCega(em, empresaVW, usuario, notaFiscalFornecedorVO, isConferenciaPorQuantidade);
                    em.CommitTransaction();
                }
                catch
                {
                    // Any exception undoes every save made so far, then is rethrown unchanged to
                    // the caller.
                    em.RollbackTransaction();
                    throw;
                }
            }
            return notaFiscalFornecedorConferenciaCega;
        }


        /// <summary>
        /// Begins and commits no transaction, so the caller owns it; on failure, the saves made so
        /// far stay pending in the caller's transaction.
        /// </summary>
        public static NotaFiscalFornecedorConferenciaCegaVO InciarNotaFiscalFornecedorConferenciaCega(IEntityManager em, EmpresaVW empresaVW, UsuarioVO usuario, NotaFiscalFornecedorVO notaFiscalFornecedorVO, bool isConferenciaPorQuantidade)
        {
            NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();
            // The check gets a new Operacao for this company and user; later item queries and the
            // lookup by check all match on this Operacao's id.
            notaFiscalFornecedorConferenciaCega.Operacao = OperacaoBusiness.GerarOperacao(empresaVW, usuario, true);
            notaFiscalFornecedorConferenciaCega.Operacao.Descricao = $"Conferência Cega em Nota Fiscal de Fornecedor: {notaFiscalFornecedorVO.DefaultText}";
            notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor = notaFiscalFornecedorVO;
            // The four flags all start false, and GetNotaFiscalFornecedorConferenciaCegaAberta
            // searches for IsConfirmada == false, so a freshly opened check is found as the open
            // one for its invoice.
            notaFiscalFornecedorConferenciaCega.IsConfirmada = false;
            notaFiscalFornecedorConferenciaCega.IsDivergente = false;
            notaFiscalFornecedorConferenciaCega.IsSupervisionada = false;
            notaFiscalFornecedorConferenciaCega.IsAceita = false;
            notaFiscalFornecedorConferenciaCega.Observacao = "";
            // The Operacao is saved before the check that refers to it, and the check is saved
            // before its items, which refer to the check.
            em.Save(notaFiscalFornecedorConferenciaCega.Operacao);
            em.Save(notaFiscalFornecedorConferenciaCega);

            // When false, no items are created, so a count of items for this check returns 0 until
            // items are saved some other way.
            if (isConferenciaPorQuantidade)
            {
                NotaFiscalFornecedorItemVO notaFiscalFornecedorItemVO = new NotaFiscalFornecedorItemVO();
                // Invoice lines are matched by the five invoice key fields rather than by an
                // invoice id, and only Id, ProdutoEmbalagem.Id and Quantidade are loaded, so nfci
                // carries nothing else.
                NotaFiscalFornecedorItemVO[] notaFiscalFornecedorItems = em.GetAllArray<NotaFiscalFornecedorItemVO>(notaFiscalFornecedorItemVO, ExpressionList.New(
                () => notaFiscalFornecedorItemVO.Id,
                () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Id,
                () => notaFiscalFornecedorItemVO.Quantidade), DetachedCriteria.New(
                () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Empresa.Id,
                () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa.Id,
                () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo.Id,
                () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Serie == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Serie,
                () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Numero == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Numero));

                // One check item per invoice line: an invoice with 3 lines yields 3 items, and two
                // lines for the same ProdutoEmbalagem yield two separate items.
                foreach (NotaFiscalFornecedorItemVO nfci in notaFiscalFornecedorItems)
                {
                    NotaFiscalFornecedorConferenciaCegaItemVO notaFiscalFornecedorConferenciaCegaItem = new NotaFiscalFornecedorConferenciaCegaItemVO();
                    notaFiscalFornecedorConferenciaCegaItem.NotaFiscalFornecedorConferenciaCega = notaFiscalFornecedorConferenciaCega;
                    notaFiscalFornecedorConferenciaCegaItem.ProdutoEmbalagem = nfci.ProdutoEmbalagem;
                    // The expected quantity of each line is copied from nfci.Quantidade when the
                    // check opens, while the registered count starts at zero.
                    notaFiscalFornecedorConferenciaCegaItem.QuantidadeEsperada = nfci.Quantidade;
                    notaFiscalFornecedorConferenciaCegaItem.QuantidadeRegistrada = 0;
                    // Every item starts as not divergent; nothing in this method compares the
                    // expected and registered quantities.
                    notaFiscalFornecedorConferenciaCegaItem.IsDivergente = false;
                    em.Save(notaFiscalFornecedorConferenciaCegaItem);
                }
            }
            return notaFiscalFornecedorConferenciaCega;
        }

        /// <summary>
        /// Uses a fresh entity manager with no transaction, so it only sees data already committed
        /// by others.
        /// </summary>
        public static bool HasNotaFiscalFornecedorConferenciaCegaAceita(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return HasNotaFiscalFornecedorConferenciaCegaAceita(em, notaFiscalFornecedor);
            }
        }

        public static bool HasNotaFiscalFornecedorConferenciaCegaAceita(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {

            NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCegaVO = new NotaFiscalFornecedorConferenciaCegaVO();

            // Projects only IsAceita and filters on the invoice key plus IsAceita == true; the
            // result is read only to test for null.
            var notaFiscalFornecedorConferenciaCega = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorConferenciaCegaVO>(em, notaFiscalFornecedorConferenciaCegaVO, ExpressionList.New(
                    () => notaFiscalFornecedorConferenciaCegaVO.IsAceita),
                    DetachedCriteria.New(
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero,
                    () => notaFiscalFornecedorConferenciaCegaVO.IsAceita == true
                    ));

            // True when a matching accepted check was found for this invoice; false when the
            // lookup returns null.
            return notaFiscalFornecedorConferenciaCega != null;
        }

        /// <summary>
        /// Read-only lookup in a fresh entity manager; the optional check switches the search mode
        /// as described in the inner overload.
        /// </summary>
        public static NotaFiscalFornecedorConferenciaCegaVO GetNotaFiscalFornecedorConferenciaCegaAberta(NotaFiscalFornecedorVO notaFiscalFornecedor, NotaFiscalFornecedorConferenciaCegaVO conferenciaCega = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetNotaFiscalFornecedorConferenciaCegaAberta(em, notaFiscalFornecedor, conferenciaCega);
            }
        }

        /// <summary>
        /// Finds a check either as the unconfirmed one for an invoice or as the given check
        /// reloaded; the result may be null, which the other methods here treat as not found.
        /// </summary>
        public static NotaFiscalFornecedorConferenciaCegaVO GetNotaFiscalFornecedorConferenciaCegaAberta(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor, NotaFiscalFornecedorConferenciaCegaVO conferenciaCega = null)
        {

            NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCegaVO = new NotaFiscalFornecedorConferenciaCegaVO();

            DetachedCriteria detachedCriteria;

            // Without a check, the search uses the invoice key and IsConfirmada == false, so a
            // confirmed check of that invoice is not returned.
            if (conferenciaCega == null)
            {
                detachedCriteria = DetachedCriteria.New(
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                    () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero,
                    () => notaFiscalFornecedorConferenciaCegaVO.IsConfirmada == false);
            }
            else
            {
                // With a check, only its Operacao id is matched: the invoice argument and the
                // confirmation flag are ignored, so a confirmed check can be returned here.
                detachedCriteria = DetachedCriteria.New(() => notaFiscalFornecedorConferenciaCegaVO.Operacao.Id == conferenciaCega.Operacao.Id);
            }

            // Only the user's id and name, the operation date, Observacao and the Operacao id are
            // loaded; flags such as IsConfirmada or IsAceita are not filled on the returned
            // object.
            var notaFiscalFornecedorConferenciaCega = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorConferenciaCegaVO>(em, notaFiscalFornecedorConferenciaCegaVO, ExpressionList.New(
                    () => notaFiscalFornecedorConferenciaCegaVO.Operacao.Usuario.Id,
                    () => notaFiscalFornecedorConferenciaCegaVO.Operacao.Usuario.Nome,
                    () => notaFiscalFornecedorConferenciaCegaVO.Operacao.Data,
                    () => notaFiscalFornecedorConferenciaCegaVO.Observacao,
                    () => notaFiscalFornecedorConferenciaCegaVO.Operacao.Id),
                    detachedCriteria);

            return notaFiscalFornecedorConferenciaCega;
        }  

        public static int DivergenciaNotaFiscalFornecedorConferenciaCegaCount(NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCegaVO)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return DivergenciaNotaFiscalFornecedorConferenciaCegaCount(em, notaFiscalFornecedorConferenciaCegaVO);
            }
        }

        /// <summary>
        /// Counts every item row whose check has this Operacao id; only Id is projected and no
        /// filter on IsDivergente is applied.
        /// </summary>
        public static int DivergenciaNotaFiscalFornecedorConferenciaCegaCount(IEntityManager em, NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCegaVO)
        {

            var notaFiscalFornecedorConferenciaCegaItemVO = new NotaFiscalFornecedorConferenciaCegaItemVO();

            //quantidade de itens da NotaFiscalFornecedorConferenciaCega
            var notaFiscalFornecedorConferenciaCegaItemList = em.GetAll(notaFiscalFornecedorConferenciaCegaItemVO,
                ExpressionList.New(() => notaFiscalFornecedorConferenciaCegaItemVO.Id),
                DetachedCriteria.New(
                    () => notaFiscalFornecedorConferenciaCegaItemVO.NotaFiscalFornecedorConferenciaCega.Operacao.Id == notaFiscalFornecedorConferenciaCegaVO.Operacao.Id));

            // Counts in memory over the loaded rows: 0 for a check opened without quantity
            // counting, and one per invoice line otherwise.
            return notaFiscalFornecedorConferenciaCegaItemList.Count();
        }

        /// <summary>
        /// Opens its own entity manager for a single read, then delegates to the overload below.
        /// </summary>
        public static bool HasProdutoEmConferencia(ProdutoEmbalagemVO produtoEmbalagem, NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCegaVO)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return HasProdutoEmConferencia(em, produtoEmbalagem, notaFiscalFornecedorConferenciaCegaVO);
            }
        }

        /// <summary>
        /// Tells whether the check, found by its Operacao id, already holds an item for this
        /// ProdutoEmbalagem.
        /// </summary>
        public static bool HasProdutoEmConferencia(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem, NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCegaVO)
        {
            var notaFiscalFornecedorConferenciaCegaItemVO = new NotaFiscalFornecedorConferenciaCegaItemVO();

            var resultListItensVO = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorConferenciaCegaItemVO>(em, notaFiscalFornecedorConferenciaCegaItemVO,
                ExpressionList.New(() => notaFiscalFornecedorConferenciaCegaItemVO.Id),
                DetachedCriteria.New(
                    () => notaFiscalFornecedorConferenciaCegaItemVO.NotaFiscalFornecedorConferenciaCega.Operacao.Id == notaFiscalFornecedorConferenciaCegaVO.Operacao.Id,
                    () => notaFiscalFornecedorConferenciaCegaItemVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id));

            // True when at least one matching item was found; only its Id is loaded, and the row
            // itself is discarded.
            return resultListItensVO != null;
        }
    }
}
