/*
 * Filters the temporary service records by pre-sale type. Both methods take the caller's entity
 * manager and never open or commit a transaction of their own. GetAtendimentos combines the type
 * with an OR over ids. ExcluirAtendimentos collects the records of any listed type and hands them
 * to the overload that does the deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Business.Operacoes.Atendimento
{
  public static partial class AtendimentoBusiness
  {
    /// <summary>
    /// Service records of one type among the given ids; an empty id list gives an empty list.
    /// </summary>
    internal static IList<AtendimentoTempVW> GetAtendimentos(IEntityManager em, IList<Double> atendimentoIds, PreVendaTipoEnum tipo, IEnumerable<Expression<Func<object>>> expressions = null)
    {
      if (atendimentoIds == null || atendimentoIds.Count == 0)
        return new AtendimentoTempVW[0];

      var atendimento = new AtendimentoTempVW();
      // When the caller passes no projection, the whole record is loaded.
      expressions = expressions ?? ExpressionList.New<object>(() => atendimento);

      var ids = new Disjunction();
      foreach (var id in atendimentoIds)
      {
        // Copied into a local so each lambda keeps its own id value.
        var atendimentoId = id;
        ids.Add(() => atendimento.Id == atendimentoId);
      }

      // The type condition is joined to the id group, for example Tipo = tipo AND (Id = 1 OR Id =
      // 2).
      var criteria = DetachedCriteria.New(() => atendimento.Tipo == tipo).Add(ids);
      return em.GetAllArray<AtendimentoTempVW>(atendimento, expressions, criteria);
    }

    /// <summary>
    /// Removes every service record of the given types, with its items and invoicing.
    /// </summary>
    internal static void ExcluirAtendimentos(IEntityManager em, IList<PreVendaTipoEnum> tipos)
    {
      var atendimento = new AtendimentoTempVO();
      var criteriaTipos = new Disjunction();
      foreach (var t in tipos)
      {
        var tipo = t;
        criteriaTipos.Add(() => atendimento.Tipo == tipo);
      }

      // Only Id and Tipo are loaded, because they are all the deletion overload is given here.
      var atendimentos = em.GetAllArray<AtendimentoTempVO>(atendimento, ExpressionList.New<object>(() => atendimento.Id, () => atendimento.Tipo), DetachedCriteria.New().Add(criteriaTipos));
      ExcluirAtendimentos(em, atendimentos);
    }
  }
}
