/*
 * Loads sale records (VendaVO) from the PDV entity store by id, by sent state within a date range
 * and by serial number, and checks whether a sale already holds an item for a given product
 * flagged IsEpharma. Overloads without an entity manager open one with EntityManagerHelper,
 * dispose it through using, and delegate to the overload taking IEntityManager, so callers that
 * already hold a manager can reuse it. When no projection expressions are given,
 * GetVendaDefaultExpressionsList supplies the default column list. The export methods first pick a
 * sale and then gather its related entities with the same manager.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
  public static partial class VendaBusiness
  {
    #region Getters

    /// <summary>
    /// Passes the count straight to StringUtils.NewLine; with no argument it asks for one line
    /// break.
    /// </summary>
    private static string NewLine(int total = 1)
    {
      return StringUtils.NewLine(total);
    }

    public static VendaVO GetVendaPorId(double vendaId, IEnumerable<Expression<Func<object>>> expressions = null)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetVendaPorId(em, vendaId, expressions);
      }
    }

    public static VendaVO GetVendaPorId(IEntityManager em, double vendaId, IEnumerable<Expression<Func<object>>> expressions = null)
    {
      var venda = new VendaVO();
      // The default expressions are built from the same venda instance that the criteria lambda
      // below captures, so both refer to one template object.
      expressions = expressions ?? GetVendaDefaultExpressionsList(venda);
      return EntityUtils.GetEntityByCriteria<VendaVO>(em, venda, expressions, DetachedCriteria.New(() => venda.Id == vendaId));
    }

    public static IList<VendaVO> GetVendasEnviadasPorPeriodo(DateTime dataInicial, DateTime dataFinal, IEnumerable<Expression<Func<object>>> expressions = null)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        var venda = new VendaVO();
        expressions = expressions ?? GetVendaDefaultExpressionsList(venda);
        // Both date bounds are inclusive, so a sale at 10:00 on the final day is left out when
        // dataFinal is midnight of that day; the state is compared as int.
        var dc = DetachedCriteria.New(() => (int)venda.Estado == (int)EstadoVendaEnum.VendaEnviada, () => venda.DataHora >= dataInicial, () => venda.DataHora <= dataFinal);
        return em.GetAllArray(venda, expressions, dc);
      }
    }

    public static bool ChecarSeContemVendaItemPorProduto(IEntityManager em, VendaVO venda, ProdutoVW produto)
    {
      // A null sale or one without an Id returns false without querying the database.
      if (venda == null || !venda.Id.HasValue)
      {
        return false;
      }

      var vendaItem = new VendaItemVW();
      // Only the item Id is selected because Any below only needs to know whether a matching row
      // exists.
      var dvQuery = QueryCommand
        .Of(em, vendaItem)
        .Select(() => vendaItem.Id)
        .Where(DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id, () => vendaItem.Produto.Id == produto.Id, () => vendaItem.Produto.IsEpharma == true))
        .Max(1);

      return ((IEntityManager)em).Any(dvQuery);
    }

    /// <summary>
    /// Retorna o Id máximo
    /// </summary>
    /// <param name="em">Gerenciador de entidades</param>
    /// <returns>Id máximo</returns>
    public static double GetVendaMaxId(IEntityManager em)
    {
      var venda = new VendaVO();
      // The maximum is read as decimal and then converted to double for callers.
      return (double)EntityUtils.GetMaxValue<decimal>(em, venda, () => venda.Id);
    }

    public static VendaVO GetUltimaVendaPorNumeroSerie(string numSerie)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetUltimaVendaPorNumeroSerie(em, numSerie);
      }
    }

    public static VendaVO GetUltimaVendaPorNumeroSerie(IEntityManager em, string numSerie)
    {
      var venda = new VendaVO();
      var dc = DetachedCriteria.New(() => venda.NumeroSerie == numSerie);

      // Ordering by Id descending puts the newest sale for this serial number first, and
      // FirstOrDefault returns null when none matches.
      var dvQuery = QueryCommand.Of(em, venda)
        .Select(GetVendaDefaultExpressionsList())
        .Where(dc)
        .OrderBy(OrderByDesc.New(() => venda.Id))
        .Max(1);

      return dvQuery.ToArray<VendaVO>().FirstOrDefault();
    }

    public static VendaVO GetUltmaVendaAbertaPorNumeroSerie(string numSerie)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        return GetUltmaVendaAbertaPorNumeroSerie(em, numSerie);
      }
    }

    /// <summary>
    /// Retorna as entidades de vendas, para exportação
    /// </summary>
    /// <param name="aberturaId">Id da Abertura</param>
    /// <param name="ultimaVendaId">Id da Venda Final</param>
    /// <returns>IEnumerable<PdvEntity></returns>
    public static IEnumerable<PdvEntity> GetEntidadesDeVendaParaExportacao(double? aberturaId, double? ultimaVendaId)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        // The next sale to export is chosen from the opening id and the last exported sale id,
        // then its entities are gathered before the manager is disposed.
        var venda = GetProximaVendaParaExportacao(em, aberturaId, ultimaVendaId);
        return GetEntidadesDeVendasParaExportacao(em, venda);
      }
    }

    public static IEnumerable<PdvEntity> GetEntidadesDeVendaParaExportacao(double vendaId)
    {
      using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        // The sale is loaded with the default expressions because none are passed.
        var venda = GetVendaPorId(em, vendaId);
        return GetEntidadesDeVendasParaExportacao(em, venda);
      }
    }

    #endregion

  }
}
