/*
 * Wraps the attendance-record operations of AtendimentoBusiness for pre-sales. Before delegating,
 * it turns an integer type id into PreVendaTipoEnum, or a VendaVO into its pre-sale id and type.
 * Each method that takes no IEntityManager opens one for PdvEntity and disposes it afterwards. The
 * delete pairs work the same way: the outer form begins a transaction, calls the overload taking
 * em, then commits, or rolls back and rethrows on any exception. Callers already inside a
 * transaction should use the em overloads so the work joins it.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Business.Operacoes.PreVenda
{
    public static class PreVendaBusiness
    {
        /// <summary>
        /// Converts tipoId with EnumUtils and asks AtendimentoBusiness for that one record. The
        /// local atendimento instance exists only as the target of the three member expressions,
        /// which name the record itself, the seller's Descricao and the client's NomeRazao.
        /// </summary>
        public static AtendimentoTempVW GetPreVenda(double preVendaId, int tipoId)
        {
            AtendimentoTempVW atendimento = new AtendimentoTempVW();

            var tipo = EnumUtils.GetEnumByValue<PreVendaTipoEnum>(tipoId);

            return AtendimentoBusiness.GetAtendimento(preVendaId, tipo, ExpressionList.New(
                () => atendimento,
                () => atendimento.Vendedor.Descricao,
                () => atendimento.Cliente.NomeRazao));
        }
        /// <summary>
        /// Same as GetPreVenda but for a list of ids that share one type, passing the same three
        /// expressions.
        /// </summary>
        public static IList<AtendimentoTempVW> GetPreVendas(IList<double> preVendaIds, int tipoId)
        {
            AtendimentoTempVW atendimento = new AtendimentoTempVW();

            var tipo = EnumUtils.GetEnumByValue<PreVendaTipoEnum>(tipoId);

            return AtendimentoBusiness.GetAtendimentos(preVendaIds, tipo,
                ExpressionList.New(
                () => atendimento,
                () => atendimento.Vendedor.Descricao,
                () => atendimento.Cliente.NomeRazao));
        }
        /// <summary>
        /// Opens its own entity manager for this call and disposes it afterwards, so the list is
        /// read outside any caller transaction.
        /// </summary>
        public static IList<AtendimentoFaturamentoTempVO> GetPreVendaFaturamentos(VendaVO venda, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetPreVendaFaturamentos(em, venda, expressionsUsed);
            }
        }
        public static IList<AtendimentoFaturamentoTempVO> GetPreVendaFaturamentos(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            // Both the pre-sale id and the type come from the sale; AtendimentoBusiness derives
            // the type from venda rather than taking it as a parameter.
            var preVendaId = (double)venda.PreVendaId;
            var tipo = AtendimentoBusiness.GetAtendimentoTipoByVenda(venda);
            return AtendimentoBusiness.GetAtendimentoFaturamentos(em, preVendaId, tipo, expressionsUsed);
        }
        /// <summary>
        /// Returns false at once for a sale that VendaBusiness treats as a pre-sale. Otherwise it
        /// checks whether any billing row points at venda.PreVendaId, requesting only the
        /// Atendimento.Id column with range arguments 0 and 1.
        /// </summary>
        internal static bool ContemPreVendaFaturamento(IEntityManager em, VendaVO venda)
        {
            if (VendaBusiness.IsPreVenda(venda))
                return false;

            AtendimentoFaturamentoTempVO atendimentoFaturamento = new AtendimentoFaturamentoTempVO();

            var query = em.Query(atendimentoFaturamento, ExpressionList.New(() => atendimentoFaturamento.Atendimento.Id),
                DetachedCriteria.New(() => atendimentoFaturamento.Atendimento.Id == venda.PreVendaId), 0, 1);

            return DataUtils.Any(em, query);
        }

        public static void ValidarPreVenda(AtendimentoTempVW preVenda)
        {
            ValidarPreVendas(new AtendimentoTempVW[] { preVenda });
        }
        public static void ValidarPreVendas(IList<AtendimentoTempVW> preVendas)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                AtendimentoBusiness.ValidarAtendimentos(em, preVendas);
            }
        }

        public static void ExcluirPreVendas()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ExcluirPreVendas(em);

                    em.CommitTransaction();
                }
                catch
                {
                    // Undoes everything ExcluirPreVendas(em) did before rethrowing, so a partial
                    // delete is not committed.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        public static void ExcluirPreVendas(IEntityManager em)
        {
            // Only the OrcamentoSimplificado and Venda types are passed for deletion; records of
            // any other PreVendaTipoEnum value are left alone.
            AtendimentoBusiness.ExcluirAtendimentos(em, new PreVendaTipoEnum[] { PreVendaTipoEnum.OrcamentoSimplificado, PreVendaTipoEnum.Venda } );
        }
        public static void ExcluirPreVendaFaturamentos(VendaVO venda)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ExcluirPreVendaFaturamentos(em, venda);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        public static void ExcluirPreVendaFaturamentos(IEntityManager em, VendaVO venda)
        {
            // Both steps share em, so through the wrapper they commit or roll back together;
            // AtribuirPreVendaAlterada runs on the sale before its billing rows are removed.
            VendaBusiness.AtribuirPreVendaAlterada(em, venda);
            AtendimentoBusiness.ExcluirAtendimentoFaturamentos(em, venda);
        }
    }
}
