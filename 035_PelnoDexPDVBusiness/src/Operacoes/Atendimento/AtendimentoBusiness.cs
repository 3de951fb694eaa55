/*
 * Reads, validates and deletes the temporary records of a customer order ("atendimento") together
 * with its items, payments ("faturamento") and installments ("parcela"). Each order is keyed by
 * the pair of Id and PreVendaTipoEnum, so every query and delete filters on both. Most methods
 * come in two forms: one opens its own entity manager for PdvEntity and passes it to a second form
 * that takes a caller's manager, so several steps can share one connection or transaction. A sale
 * (VendaVO) is linked back to its order through PreVendaId and the type mapping in
 * GetAtendimentoTipoByVenda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Business.Operacoes.Atendimento
{
  public static partial class AtendimentoBusiness
  {
    #region Internal

    #region AtendimentoTempVW

    /// <summary>
    /// Opens and disposes its own entity manager for the lookup; callers already inside a
    /// transaction should use the overload that takes the manager.
    /// </summary>
    internal static AtendimentoTempVW GetAtendimento(Double atendimentoId, PreVendaTipoEnum tipo, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
    {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetAtendimento(em, atendimentoId, tipo, expressions);
      }
    }

    /// <summary>
    /// Unless the caller passes a projection, only Id is loaded, so any other property of the
    /// returned view keeps its default value. The lookup goes through
    /// EntityUtils.GetEntityByCriteria with the same Id and Tipo filter used across this class.
    /// </summary>
    internal static AtendimentoTempVW GetAtendimento(IEntityManager em, Double atendimentoId, PreVendaTipoEnum tipo, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
    {
      var atendimento = new AtendimentoTempVW();

      if (expressions == null)
        expressions = ExpressionList.New<object>(() => atendimento.Id);

      // Both conditions are needed because the same numeric Id can exist for different order
      // types, for example an Orcamento and a PreVenda both numbered 15.
      var criteria = DetachedCriteria.New(() => atendimento.Id == atendimentoId, () => atendimento.Tipo == tipo);

      return EntityUtils.GetEntityByCriteria<AtendimentoTempVW>(em, atendimento, expressions, criteria);
    }

    /// <summary>
    /// Opens a short-lived manager and hands the whole Id list and type to the overload that takes
    /// a manager.
    /// </summary>
    internal static IList<AtendimentoTempVW> GetAtendimentos(IList<Double> atendimentoIds, PreVendaTipoEnum tipo, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
    {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetAtendimentos(em, atendimentoIds, tipo, expressions);
      }
    }

    #endregion AtendimentoTempVW

    #region AtendimentoItemTempVW

    /// <summary>
    /// A null order, or one without an Id, returns an empty array before any manager is opened. The
    /// overload that takes a manager has no such check.
    /// </summary>
    public static IList<AtendimentoItemTempVW> GetAtendimentoItens(AtendimentoTempVO atendimento, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
    {
      if (atendimento == null || !atendimento.Id.HasValue)
        return new AtendimentoItemTempVW[] { };

      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetAtendimentoItens(em, atendimento, expressionsUsed);
      }
    }

    /// <summary>
    /// The default projection loads the whole item plus the Id and description of its order's
    /// comanda, its vendedor and its ponto de venda, so callers can show those names without
    /// further queries.
    /// </summary>
    public static IList<AtendimentoItemTempVW> GetAtendimentoItens(IEntityManager em, AtendimentoTempVO atendimento, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
    {
      var atendimentoItem = new AtendimentoItemTempVW();

      if (expressionsUsed == null)
        expressionsUsed = ExpressionList.New<object>(() => atendimentoItem,
          () => atendimentoItem.Atendimento.Id,
          () => atendimentoItem.Atendimento.Tipo,
          () => atendimentoItem.Atendimento.Comanda.Id,
          () => atendimentoItem.Atendimento.Comanda.Descricao,
          () => atendimentoItem.Vendedor.Id,
          () => atendimentoItem.Vendedor.Descricao,
          () => atendimentoItem.PontoVenda.Id,
          () => atendimentoItem.PontoVenda.Descricao);

      var criteria = DetachedCriteria.New(() => atendimentoItem.Atendimento.Id == atendimento.Id, () => atendimentoItem.Atendimento.Tipo == atendimento.Tipo);

      return em.GetAllArray<AtendimentoItemTempVW>(atendimentoItem, expressionsUsed, criteria);
    }

    #endregion AtendimentoItemTempVW

    #region AtendimentoFaturamentoTempVO

    /// <summary>
    /// Returns every payment line of one order, sorted by Id so the lines come back in insertion
    /// order. By default each line also carries its payment form and payment method, bank, card
    /// network and brand, plus the order's client and whether its comanda is a delivery.
    /// </summary>
    internal static IList<AtendimentoFaturamentoTempVO> GetAtendimentoFaturamentos(IEntityManager em, Double atendimentoId, PreVendaTipoEnum tipo, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
    {
      var atendimentoFaturamento = new AtendimentoFaturamentoTempVO();

      if (expressionsUsed == null)
        expressionsUsed = ExpressionList.New<object>(() => atendimentoFaturamento,
          () => atendimentoFaturamento.FormaPagamento,
          () => atendimentoFaturamento.FormaPagamento.MeioPagamento,
          () => atendimentoFaturamento.Banco,
          () => atendimentoFaturamento.RedeCartao,
          () => atendimentoFaturamento.BandeiraCartao,
          () => atendimentoFaturamento.Atendimento.Tipo,
          () => atendimentoFaturamento.Atendimento.Cliente.Id,
          () => atendimentoFaturamento.Atendimento.Cliente.NomeRazao,
          () => atendimentoFaturamento.Atendimento.Comanda.IsEntrega);

      var criteria = DetachedCriteria.New(() => atendimentoFaturamento.Atendimento.Id == atendimentoId, () => atendimentoFaturamento.Atendimento.Tipo == tipo);

      return em.GetAllArray<AtendimentoFaturamentoTempVO>(atendimentoFaturamento, Veltatec.Data.Framework.SqlCommand.OrderBy.New(() => atendimentoFaturamento.Id), expressionsUsed, criteria);
    }

    /// <summary>
    /// A null payment, or one that is already confirmed, is skipped, so calling this again on the
    /// same record writes nothing.
    /// </summary>
    internal static void ConfirmarAtendimentoFaturamento(IEntityManager em, AtendimentoFaturamentoTempVO atendimentoFaturamento)
    {
      if (atendimentoFaturamento == null || atendimentoFaturamento.IsConfirmado)
        return;

      atendimentoFaturamento.IsConfirmado = true;
      // Only IsConfirmado is passed to Save, so the update is limited to the confirmation flag.
      em.Save(atendimentoFaturamento, () => atendimentoFaturamento.IsConfirmado);
    }

    #endregion AtendimentoFaturamentoTempVO

    #region AtendimentoFaturamentoParcelaTempVO

    public static IList<AtendimentoFaturamentoParcelaTempVO> GetAtendimentoFaturamentoParcelas(AtendimentoFaturamentoTempVO atendimentoFaturamento)
    {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetAtendimentoFaturamentoParcelas(em, atendimentoFaturamento);
      }
    }

    /// <summary>
    /// Matches installments by payment Id and also by the payment's order Id and Tipo. The
    /// payment's Atendimento must therefore be loaded. Results are sorted by Id.
    /// </summary>
    public static IList<AtendimentoFaturamentoParcelaTempVO> GetAtendimentoFaturamentoParcelas(IEntityManager em, AtendimentoFaturamentoTempVO atendimentoFaturamento)
    {
      var atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaTempVO();

      return em.GetAllArray<AtendimentoFaturamentoParcelaTempVO>(atendimentoFaturamentoParcela, Veltatec.Data.Framework.SqlCommand.OrderBy.New(() => atendimentoFaturamentoParcela.Id),
        ExpressionList.New<object>(() => atendimentoFaturamentoParcela, () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Id),
        DetachedCriteria.New(() => atendimentoFaturamentoParcela.AtendimentoFaturamento.Id == atendimentoFaturamento.Id, () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimentoFaturamento.Atendimento.Id, () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Tipo == atendimentoFaturamento.Atendimento.Tipo));
    }

    #endregion AtendimentoFaturamentoParcelaTempVO

    /// <summary>
    /// Loads just the Ids of the orders matching the Id and type, then runs the cascading delete on
    /// them. If nothing matches, the empty array makes the delete a no-op.
    /// </summary>
    internal static void ExcluirAtendimento(IEntityManager em, Double atendimentoId, PreVendaTipoEnum tipo)
    {
      var atendimento = new AtendimentoTempVO();
      var criteria = DetachedCriteria.New(() => atendimento.Id == atendimentoId, () => atendimento.Tipo == tipo);

      AtendimentoTempVO[] atendimentos = em.GetAllArray<AtendimentoTempVO>(atendimento, ExpressionList.New<object>(() => atendimento.Id), criteria);

      ExcluirAtendimentos(em, atendimentos);
    }

    /// <summary>
    /// For each order, dependent rows are removed before the order itself. Installments go before
    /// the payments they point to, and payments and items go before the order. Table-order and
    /// add-on rows are filtered by AtendimentoId alone, with no type condition.
    /// </summary>
    internal static void ExcluirAtendimentos(IEntityManager em, IList<AtendimentoTempVO> atendimentos)
    {
      if (atendimentos.Count == 0) return;

      var atendimentoMesaPedido = new AtendimentoMesaPedidoTempVO();
      var atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaTempVO();
      var atendimentoFaturamento = new AtendimentoFaturamentoTempVO();
      var atendimentoItem = new AtendimentoItemTempVO();
      var atendimentoItemAdicional = new AtendimentoItemAdicionalMesaTempVO();
      foreach (var atendimento in atendimentos)
      {
        em.Delete(atendimentoMesaPedido, DetachedCriteria.New(() => atendimentoMesaPedido.AtendimentoId == atendimento.Id));
        em.Delete(atendimentoItemAdicional, DetachedCriteria.New(() => atendimentoItemAdicional.AtendimentoId == atendimento.Id));
        em.Delete(atendimentoFaturamentoParcela, DetachedCriteria.New(() => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimento.Id, () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Tipo == atendimento.Tipo));
        em.Delete(atendimentoFaturamento, DetachedCriteria.New(() => atendimentoFaturamento.Atendimento.Id == atendimento.Id, () => atendimentoFaturamento.Atendimento.Tipo == atendimento.Tipo));
        em.Delete(atendimentoItem, DetachedCriteria.New(() => atendimentoItem.Atendimento.Id == atendimento.Id, () => atendimentoItem.Atendimento.Tipo == atendimento.Tipo));

        em.Delete(atendimento);
      }
    }

    /// <summary>
    /// Runs the payment delete in its own transaction. Any exception rolls back both deletes and is
    /// rethrown, so installments are never removed without their payments.
    /// </summary>
    public static void ExcluirAtendimentoFaturamentos(VendaVO venda)
    {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        try
        {
          em.BeginTransaction();

          ExcluirAtendimentoFaturamentos(em, venda);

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
    /// Does nothing when the sale has no PreVendaId. Otherwise the sale's PreVendaId is used as the
    /// order Id, and the sale type is converted to the order type before filtering.
    /// </summary>
    internal static void ExcluirAtendimentoFaturamentos(IEntityManager em, VendaVO venda)
    {
      if (venda == null || !venda.PreVendaId.HasValue)
        return;

      Double atendimentoId = venda.PreVendaId.Value;
      PreVendaTipoEnum tipo = GetAtendimentoTipoByVenda(venda);

      var atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaTempVO();
      // This filter uses the order Id and type, matching the payment delete below.
      em.Delete(atendimentoFaturamentoParcela, DetachedCriteria.New(() => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimentoId, () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Tipo == tipo));

      var atendimentoFaturamento = new AtendimentoFaturamentoTempVO();
      em.Delete(atendimentoFaturamento, DetachedCriteria.New(() => atendimentoFaturamento.Atendimento.Id == atendimentoId, () => atendimentoFaturamento.Atendimento.Tipo == tipo));
    }

    /// <summary>
    /// Wraps the single order in a one-element array so it goes through the same checks as a batch.
    /// </summary>
    internal static void ValidarAtendimento(IEntityManager em, AtendimentoTempVW atendimento)
    {
      ValidarAtendimentos(em, new AtendimentoTempVW[] { atendimento });
    }

    /// <summary>
    /// The vendedor check runs over the whole collection before any cliente check, and both run
    /// before any per-order query, so the first failure found wins. A null Vendedor or Cliente here
    /// means the related record was not loaded, and the message reports it as invalid or inactive
    /// in the back-office system.
    /// </summary>
    internal static void ValidarAtendimentos(IEntityManager em, IList<AtendimentoTempVW> atendimentoCollection)
    {
      var atendimentoFalha = atendimentoCollection.FirstOrDefault(atendimento => atendimento.Vendedor == null);
      if (atendimentoFalha != null)
        throw new InvalidOperationException(string.Format("{0} '{1}' contém vendedor inválido ou inativo no Sistema Gestor.{2}Verifique o cadastro do mesmo e efetue o recebimento de dados.", EnumUtils.Description(atendimentoFalha.Tipo), atendimentoFalha.Id, NewLine(2)));

      atendimentoFalha = atendimentoCollection.FirstOrDefault(atendimento => atendimento.Cliente == null);
      if (atendimentoFalha != null)
        throw new InvalidOperationException(string.Format("{0} '{1}' contém cliente inválido ou inativo no Sistema Gestor.{2}Verifique o cadastro do mesmo e efetue o recebimento de dados.", EnumUtils.Description(atendimentoFalha.Tipo), atendimentoFalha.Id, NewLine(2)));

      foreach (var atendimento in atendimentoCollection)
      {
        var atendimentoItemVW = new AtendimentoItemTempVW();

        // Loads only the fields the error message needs plus Produto.Id. An item whose Produto
        // comes back null is treated as having a missing or inactive product.
        AtendimentoItemTempVW[] atendimentoItemCollection = em.GetAllArray<AtendimentoItemTempVW>(atendimentoItemVW, ExpressionList.New<object>(() => atendimentoItemVW.Atendimento.Id, () => atendimentoItemVW.Atendimento.Tipo, () => atendimentoItemVW.Descricao, () => atendimentoItemVW.Ean, () => atendimentoItemVW.PrecoVenda, () => atendimentoItemVW.Produto.Id), DetachedCriteria.New(() => atendimentoItemVW.Atendimento.Id == atendimento.Id, () => atendimentoItemVW.Atendimento.Tipo == atendimento.Tipo));
        AtendimentoItemTempVW atendimentoItemFalha = Array.Find(atendimentoItemCollection, atendimentoItem => atendimentoItem.Produto == null);
        if (atendimentoItemFalha != null)
        {
          StringBuilder strBuilder = new StringBuilder();
          strBuilder.AppendFormat("{0} '{1}' inconsistente.{2}", GetTipoDescricao(atendimento), atendimento.Id, NewLine(2));
          strBuilder.AppendFormat("Item inválido ou inativo no Sistema Gestor.{0}", NewLine(2));
          strBuilder.AppendFormat("* Descrição: {0}{1}", atendimentoItemFalha.Descricao, NewLine(1));
          strBuilder.AppendFormat("* EAN: {0}{1}", atendimentoItemFalha.Ean, NewLine(1));
          strBuilder.AppendFormat("* Pr. Venda: {0}{1}", FormaterUtils.FormatCurrency(atendimentoItemFalha.PrecoVenda, 2), NewLine(2));
          strBuilder.AppendLine("Verifique o cadastro do mesmo no Sistema Gestor e efetue o recebimento de dados.");

          throw new InvalidOperationException(strBuilder.ToString());
        }

        // A zero total quantity is rejected even when the order row exists.
        if (atendimento.QuantidadeTotalItens == Decimal.Zero)
        {
          throw new InvalidOperationException(String.Format("{0} '{1}' não contém item(s).", GetTipoDescricao(atendimento), atendimento.Id));
        }

        // The comparison is exact decimal equality, so a difference of 0.01 between the order
        // total and the item sum is enough to reject the order.
        if (atendimento.ValorTotal != atendimento.ValorTotalItens)
        {
          StringBuilder strBuilder = new StringBuilder();
          strBuilder.AppendFormat("{0} '{1}' inconsistente.{2}", GetTipoDescricao(atendimento), atendimento.Id, NewLine(2));
          strBuilder.AppendFormat("Valor total diverge da soma dos valores totais dos itens.{0}", NewLine(2));
          strBuilder.AppendFormat("* Valor Total: {0}{1}", FormaterUtils.FormatCurrency(atendimento.ValorTotal, 2), NewLine(1));
          strBuilder.AppendFormat("* Soma Total Itens: {0}", FormaterUtils.FormatCurrency(atendimento.ValorTotalItens, 2));

          throw new InvalidOperationException(strBuilder.ToString());
        }

        // Last check for each order, reached only after its item and total checks pass; it is
        // delegated to the sale business code for the order's comanda.
        Business.Operacoes.Venda.VendaBusiness.ChecarSeComandaContemVendaPendendeDeSincronizacao(em, atendimento);
      }
    }

    #endregion

    #region Public

    /// <summary>
    /// Returns the order total minus freight. For example, ValorTotal 150.00 with FreteValor 10.00
    /// gives 140.00. The result is zero when the sale has no PreVendaId or no matching order
    /// exists.
    /// </summary>
    public static Decimal GetValorTotal(VendaVO venda)
    {
      if (venda == null || !venda.PreVendaId.HasValue)
        return Decimal.Zero;

      AtendimentoTempVW atendimento = new AtendimentoTempVW();
      PreVendaTipoEnum tipo = GetAtendimentoTipoByVenda(venda);
      Double atendimentoId = venda.PreVendaId.Value;
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        // The projection lambdas capture the local variable, and the query result is then assigned
        // to that same variable. Only ValorTotal and FreteValor are loaded.
        atendimento = GetAtendimento(em, atendimentoId, tipo, ExpressionList.New<object>(() => atendimento.ValorTotal, () => atendimento.FreteValor));
        if (atendimento == null)
          return Decimal.Zero;

        return atendimento.ValorTotal - atendimento.FreteValor;
      }
    }

    /// <summary>
    /// The names do not line up one to one. An OrcamentoVenda sale maps to Orcamento, a PedidoVenda
    /// sale maps to PreVenda, and a plain Venda maps to PedidoVenda. Any other sale type throws
    /// InvalidOperationException.
    /// </summary>
    public static PreVendaTipoEnum GetAtendimentoTipoByVenda(VendaVO venda)
    {
      switch (venda.Tipo)
      {
        case VendaTipoEnum.OrcamentoVenda:
          return PreVendaTipoEnum.Orcamento;
        case VendaTipoEnum.PedidoVenda:
          return PreVendaTipoEnum.PreVenda;
        case VendaTipoEnum.Venda:
          return PreVendaTipoEnum.PedidoVenda;
        default:
          throw new InvalidOperationException("Tipo de Venda " + EnumUtils.Description(venda.Tipo) + " não suportado.");
      }
    }

    #endregion Public

    #region Private

    /// <summary>
    /// Builds the line breaks used in the validation messages; NewLine(2) puts a blank line between
    /// paragraphs.
    /// </summary>
    private static String NewLine(Int32 total = 1)
    {
      return StringUtils.NewLine(total);
    }

    /// <summary>
    /// Gives the description of the order type enum, which opens the validation messages.
    /// </summary>
    internal static String GetTipoDescricao(AtendimentoTempVO pAtendimento)
    {
      return EnumUtils.Description(pAtendimento.Tipo);
    }

    #endregion Private
  }
}
