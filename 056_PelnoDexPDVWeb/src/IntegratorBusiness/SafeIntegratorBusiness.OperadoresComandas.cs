/*
 * Static helpers that move point-of-sale data in and out of a back-office database through an
 * IEntityManager: find-or-create card brands, fetch or create free MesaVO/MesaVW comandas, read
 * single records by id, and write or clear per-operator load flags. Most lookups build an empty
 * entity, use it as the anchor for lambda column and filter expressions, and hand it to
 * EntityUtils.GetEntityByCriteria or a QueryCommand. Methods that take an em save within whatever
 * transaction the caller holds on it. The two load methods open their own manager for an empresaId
 * and run their own transaction.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Abastecimento;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Cadastro.Produto;
using Safe.Domain.Entities.Operacao.Abastecimento;
using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.Estoque;
using Safe.Domain.Entities.Operacao.Financeiro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.NFe.Model;
using Veltatec.Serialization;
using Newtonsoft.Json;
using PelnoDex.PDV.Web.Utils;
using static PelnoDex.PDV.Model.Models.Cadastros.Operador.OperadorCarga;
using FinanceiroBandeiraCartaoVO = Safe.Domain.Entities.Cadastro.Financeiro.FinanceiroBandeiraCartaoVO;
using PdvFinanceiroBandeiraCartaoVO = PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroBandeiraCartaoVO;
using ProdutoVO = Safe.Domain.Entities.Cadastro.Produto.ProdutoVO;
namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        /// <summary>
        /// Returns null when administradora is empty or equals the brand name. Otherwise it returns
        /// the first card brand whose Descricao or ChaveTEF starts with administradora, or saves a
        /// new one with both fields set to it. For example, with administradora "ABC" and a stored
        /// brand "ABCD", "ABCD" is returned and nothing is created.
        /// </summary>
        public static FinanceiroBandeiraCartaoVO CadastrarBandeiraCartaoSeNaoExistir(IEntityManager em, PdvFinanceiroBandeiraCartaoVO bandeiraPdv, string administradora)
        {
            if (string.IsNullOrEmpty(administradora))
                return null;
            // Bandeira is preferred and Descricao is only the fallback. A null bandeiraPdv leaves
            // bandeira null, which never equals a non-empty administradora, so the search still
            // runs.
            var bandeira = bandeiraPdv?.Bandeira;
            if (string.IsNullOrEmpty(bandeira))
                bandeira = bandeiraPdv?.Descricao;
            if (bandeira == administradora)
                return null;
            var bandeiraCartao = new FinanceiroBandeiraCartaoVO();

            // The two prefix matches are ORed together and then wrapped in the criteria's AND
            // group, so a record matches on either field.
            var or = Restrictions.Disjunction();
            or.Add(() => bandeiraCartao.Descricao.IsLike(administradora, MatchMode.Start));
            or.Add(() => bandeiraCartao.ChaveTEF.IsLike(administradora, MatchMode.Start));
            DetachedCriteria criteria = new DetachedCriteria { Conjunction = Restrictions.Conjunction() };
            criteria.Conjunction.Add(or);
            OrderBy[] orderBys = OrderBy.NewArray(
                OrderBy.New(() => bandeiraCartao.Descricao),
                OrderBy.New(() => bandeiraCartao.ChaveTEF)
            );
            // The ordering by Descricao then ChaveTEF, with the 0, 1 arguments and FirstOrDefault,
            // decides which of several prefix matches wins. The instance created above is replaced
            // by the result, which may be null.
            bandeiraCartao = em.Query(bandeiraCartao, criteria, orderBys, 0, 1).ToArray<FinanceiroBandeiraCartaoVO>().FirstOrDefault();

            if (bandeiraCartao == null)
            {
                bandeiraCartao = new FinanceiroBandeiraCartaoVO
                {
                    Descricao = administradora,
                    ChaveTEF = administradora
                };

                // The record is saved on the caller's em, so it is committed or rolled back with
                // the caller's transaction.
                em.Save(bandeiraCartao);
            }
            return bandeiraCartao;
        }

        public static PdvVendedorVO NewVendedorLoaded(object vendedorId)
        {
            // Only passes the id through to EntityUtils.NewLoaded. No entity manager is involved
            // here.
            return EntityUtils.NewLoaded<PdvVendedorVO>(vendedorId);
        }

        public static PdvVendedorVO GetVendedor(IEntityManager em, double vendedorId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            PdvVendedorVO vendedor = new PdvVendedorVO();
            // When no expressions are given, only Id and Descricao are selected. Other properties
            // of the returned seller stay at their defaults.
            vendedor = EntityUtils.GetEntityByCriteria(em, vendedor, expressions = expressions ?? ExpressionList.New(
                () => vendedor.Id,
                () => vendedor.Descricao),
                DetachedCriteria.New(() => vendedor.Id == vendedorId));

            return vendedor;
        }
        /// <summary>
        /// Replaces each operator's CargaEcfVO row with one holding the four receive flags, all in
        /// a single transaction. Any exception rolls back every operator in the list and is
        /// rethrown. An empty list commits an empty transaction. If an OperadorId appears twice,
        /// the later entry deletes the earlier one, so the last one wins.
        /// </summary>
        public static void GerarCargaOperadores(int empresaId, IList<OperadorCarga> operadoresCarga)
        {
            using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                try
                {
                    em.BeginTransaction();
                    foreach (var carga in operadoresCarga)
                    {
                        CargaEcfVO cargaSafe = new CargaEcfVO();
                        // Deleting by Codigo before saving stops repeated calls from piling up
                        // rows for the same operator.
                        em.Delete(cargaSafe, DetachedCriteria.New(() => cargaSafe.Codigo == carga.OperadorId));
                        cargaSafe.Codigo = carga.OperadorId;
                        cargaSafe.Configuracoes = carga.IsReceberConfiguracoes;
                        cargaSafe.Produtos = carga.IsReceberProdutos;
                        cargaSafe.Clientes = carga.IsReceberClientes;
                        cargaSafe.IsApenasAlterados = carga.IsRecebimentoParcial;
                        em.Save(cargaSafe);
                    }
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
        /// Clears the pending load for one operator by deleting its CargaEcfVO rows, undoing what
        /// GerarCargaOperadores saved. If no row matches, the delete removes nothing and the
        /// transaction still commits.
        /// </summary>
        public static void ConfirmarRecebimentoCargaOperador(int empresaId, double operadorId)
        {
            using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                try
                {
                    CargaEcfVO operadorCarga = new CargaEcfVO();
                    em.BeginTransaction();
                    em.Delete(operadorCarga, DetachedCriteria.New(() => operadorCarga.Codigo == operadorId));
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        public static MesaVO GetComanda(IEntityManager em, double comandaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            MesaVO comanda = new MesaVO();
            // The default selection is Id and Descricao, the same as GetVendedor.
            comanda = EntityUtils.GetEntityByCriteria(em, comanda, expressions = expressions ?? ExpressionList.New(
                () => comanda.Id,
                () => comanda.Descricao),
                DetachedCriteria.New(() => comanda.Id == comandaId));
            return comanda;
        }
        public static MesaVW GetComandaVW(IEntityManager em, double comandaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            MesaVW comanda = new MesaVW();
            // Same lookup as GetComanda, but it reads the MesaVW type instead of MesaVO.
            comanda = EntityUtils.GetEntityByCriteria(em, comanda, expressions = expressions ?? ExpressionList.New(
                () => comanda.Id,
                () => comanda.Descricao),
                DetachedCriteria.New(() => comanda.Id == comandaId));
            return comanda;
        }
        /// <summary>
        /// Returns the lowest-Id MesaVW with Entrega false, not Bloqueada and no AtendimentoMesa.
        /// When none exists, it creates a comanda on the caller's em and returns it.
        /// </summary>
        public static MesaVW GetAnyComandaFastFoodLivre(IEntityManager em, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var comanda = new MesaVW();
            expressions = expressions = expressions ?? ExpressionList.New(
                () => comanda.Id,
                () => comanda.Descricao
                );
            // Ordering by Id with Max(1) makes the choice repeatable: the free comanda with the
            // smallest Id is always picked.
            comanda = QueryCommand.Of(em, comanda)
                .Select(expressions)
                .Where(DetachedCriteria.New(() => comanda.Entrega == false, () => comanda.Bloqueada == false, () => comanda.AtendimentoMesa.Id == null))
                .OrderBy(OrderBy.New(() => comanda.Id))
                .Max(1)
                .ToList<MesaVW>()
                .FirstOrDefault();

            if (comanda == null)
            {
                MesaVO comandaVO = new MesaVO();
                comandaVO.Descricao = "Comanda";
                comandaVO.Bloqueada = false;
                comandaVO.Entrega = false;
                // The first save is needed to obtain the Id that goes into the description.
                em.Save(comandaVO);
                // For example, Id 42 gives "Comanda 42". Only Descricao is written back by the
                // second save.
                comandaVO.Descricao = string.Format("{0} {1}", comandaVO.Descricao, comandaVO.Id);
                em.Save(comandaVO, () => comandaVO.Descricao);
                comanda = new MesaVW();
                // Rereads the new record as MesaVW by its key, using the same expressions. This
                // way the caller gets the same type and columns as in the found case.
                comanda = EntityUtils.GetEntityByCriteria(em, comanda, expressions,
                    DetachedCriteria.NewFromKeys(comanda, EntityUtils.SerializeFirstKeyValue(comandaVO.Id)));
            }
            return comanda;
        }
        public static MesaVO NewComandaLoaded(object comandaId, string descricao = null)
        {
            // Descricao is set even when null, so omitting it leaves the loaded comanda without a
            // description.
            MesaVO comanda = EntityUtils.NewLoaded<MesaVO>(comandaId);
            comanda.Descricao = descricao;
            return comanda;
        }
        /// <summary>
        /// Delivery version of GetAnyComandaFastFoodLivre. It filters on Entrega true, and a
        /// created record is named like "Comanda Delivery 42".
        /// </summary>
        public static MesaVW GetAnyComandaDeliveryLivre(IEntityManager em, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var comanda = new MesaVW();

            expressions = expressions = expressions ?? ExpressionList.New(
                () => comanda.Id,
                () => comanda.Descricao
                );
            comanda = QueryCommand.Of(em, comanda)
                .Select(expressions)
                .Where(DetachedCriteria.New(() => comanda.Entrega == true, () => comanda.Bloqueada == false, () => comanda.AtendimentoMesa.Id == null))
                .OrderBy(OrderBy.New(() => comanda.Id))
                .Max(1)
                .ToList<MesaVW>()
                .FirstOrDefault();

            if (comanda == null)
            {
                MesaVO comandaVO = new MesaVO();
                comandaVO.Descricao = "Comanda Delivery";
                comandaVO.Bloqueada = false;
                comandaVO.Entrega = true;
                em.Save(comandaVO);
                comandaVO.Descricao = string.Format("{0} {1}", comandaVO.Descricao, comandaVO.Id);
                em.Save(comandaVO, () => comandaVO.Descricao);
                comanda = new MesaVW();
                comanda = EntityUtils.GetEntityByCriteria(em, comanda, expressions,
                    DetachedCriteria.NewFromKeys(comanda, EntityUtils.SerializeFirstKeyValue(comandaVO.Id)));
            }

            return comanda;
        }

        public static MunicipioVO GetMunicipio(IEntityManager em, double municipioId)
        {
            MunicipioVO municipioVO = new MunicipioVO();
            // No column list is passed, so this uses the GetEntityByCriteria overload that takes
            // only the entity and the criteria.
            return EntityUtils.GetEntityByCriteria(em, municipioVO,
                DetachedCriteria.New(() => municipioVO.Id == municipioId));
        }
        public static AbastecimentoBicoVO GetBombaBico(IEntityManager em, double bicoId)
        {
            AbastecimentoBicoVO bico = new AbastecimentoBicoVO();
            // The columns are fixed to Id, Bico and ProdutoId. Callers cannot ask for more.
            bico = EntityUtils.GetEntityByCriteria(em, bico, expressions: ExpressionList.New(
                () => bico.Id,
                () => bico.Bico,
                () => bico.ProdutoId),
                criteria: DetachedCriteria.New(() => bico.Id == bicoId));
            return bico;
        }
        public static AbastecimentoVO GetAbastecimento(IEntityManager em, double abastecimentoId, ICollection<Expression<Func<object>>> expressions = null)
        {
            AbastecimentoVO abastecimentoSafeVO = new AbastecimentoVO();
            // The default selects only Id. The parameter is an ICollection, unlike the IEnumerable
            // used by the other lookups.
            expressions = expressions ?? ExpressionList.New(
                () => abastecimentoSafeVO.Id
                );
            return EntityUtils.GetEntityByCriteria(em, abastecimentoSafeVO, expressions,
                DetachedCriteria.New(() => abastecimentoSafeVO.Id == abastecimentoId));
        }
        public static ProdutoVO GetProduto(IEntityManager em, double produtoId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            ProdutoVO produto = new ProdutoVO();
            // Unlike the other lookups, expressions gets no default and is forwarded exactly as
            // received, null included.
            produto = EntityUtils.GetEntityByCriteria(em, produto, expressions,
                DetachedCriteria.New(() => produto.Id == produtoId));
            return produto;

        }
    }
}
