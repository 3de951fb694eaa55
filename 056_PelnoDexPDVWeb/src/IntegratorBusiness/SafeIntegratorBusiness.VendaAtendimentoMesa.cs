/*
 * Creates, reads and updates sale, sale-item, pre-sale and table-service records through the
 * IEntityManager each method receives. A new sale comes from GerarNovaVenda, and
 * GerarNovoAtendimentoMesa then links a table, a waiter and that sale, copying the sale's date and
 * time. Orders taken at a table move from created to sent or cancelled through the Gravar and
 * Marcar methods. Before a table service is concluded or cancelled,
 * ChecarSePodeConcluirOuCancelarAtendimentoMesa must pass, since it throws when totals disagree or
 * an unsent order still holds items. Queries accept an optional projection list and otherwise fall
 * back to a minimal one, usually just Id.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.Venda;
using VendaVO = Safe.Domain.Entities.Operacao.Venda.VendaVO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        #region Vendas

        /// <summary>
        /// Builds and saves an open sale that is neither a pre-sale nor cancelled, stamped with the
        /// current date and time, and returns the same object that was saved.
        /// </summary>
        public static PdvVendaVO GerarNovaVenda(IEntityManager em, double clienteId, double vendedorId, string usuario, double? vendaPdvId, string pedidoOrigemPdv)
        {
            // The clock is read once, so Data and Hora describe the same instant; at 14:05:37 Data
            // gets the date at midnight and Hora becomes "14:05", with seconds dropped.
            DateTime dataHoraAtual = DateTime.Now;
            var vendaSafe = new PdvVendaVO()
            {
                Cliente = clienteId,
                CaixaConta = 0,
                Vendedor = vendedorId,
                Data = dataHoraAtual.Date,
                Hora = dataHoraAtual.ToString("HH:mm"),
                Fechada = false,
                PreVenda = false,
                Cancelada = false,
                Proposta = Convert.ToString(vendaPdvId),
                Usuario = usuario,
                PalmPedido = pedidoOrigemPdv
            };
            // Only the properties listed in these expressions are written by this save.
            em.Save(vendaSafe, () => vendaSafe.Cliente,
                                     () => vendaSafe.CaixaConta,
                                     () => vendaSafe.Vendedor,
                                     () => vendaSafe.Data,
                                     () => vendaSafe.Hora,
                                     () => vendaSafe.Fechada,
                                     () => vendaSafe.PreVenda,
                                     () => vendaSafe.Cancelada,
                                     () => vendaSafe.Proposta,
                                     () => vendaSafe.Usuario,
                                     () => vendaSafe.PalmPedido);
            return vendaSafe;
        }

        /// <summary>
        /// Builds the table and waiter entities from their ids with EntityUtils.NewLoaded and hands
        /// them to the overload that saves the record.
        /// </summary>
        public static AtendimentoMesaVO GerarNovoAtendimentoMesa(IEntityManager em, double comandaId, double vendedorId, PdvVendaVO venda)
        {
            MesaVO comanda = EntityUtils.NewLoaded<MesaVO>(comandaId);
            PdvVendedorVO vendedor = EntityUtils.NewLoaded<PdvVendedorVO>(vendedorId);
            return GerarNovoAtendimentoMesa(em, comanda, vendedor, venda);
        }

        /// <summary>
        /// Saves an open table service for the given sale, with no customers counted yet.
        /// </summary>
        public static AtendimentoMesaVO GerarNovoAtendimentoMesa(IEntityManager em, MesaVO comanda, PdvVendedorVO vendedor, PdvVendaVO venda)
        {
            var atendimentoMesa = new AtendimentoMesaVO();
            atendimentoMesa.Garcom = vendedor;
            atendimentoMesa.Mesa = comanda;
            atendimentoMesa.Venda = venda;
            // Date and start time come from the sale rather than the clock, so a table service
            // opened right after GerarNovaVenda starts at the same minute as its sale.
            atendimentoMesa.Data = venda.Data;
            atendimentoMesa.HoraIni = venda.Hora;
            atendimentoMesa.Fechada = false;
            atendimentoMesa.QtdCliente = 0;
            em.Save(atendimentoMesa, () => atendimentoMesa.Garcom,
                                            () => atendimentoMesa.Mesa,
                                            () => atendimentoMesa.Venda,
                                            () => atendimentoMesa.Data,
                                            () => atendimentoMesa.HoraIni,
                                            () => atendimentoMesa.Fechada,
                                            () => atendimentoMesa.QtdCliente);
            return atendimentoMesa;
        }

        /// <summary>
        /// The lambdas capture the vendaSafe variable, so every expression is bound to whichever
        /// instance ends up in it. A caller that passes its own instance gets expressions over that
        /// object; with no argument a fresh one is used.
        /// </summary>
        public static ICollection<System.Linq.Expressions.Expression<Func<object>>> GetVendaExpressionList(PdvVendaVO vendaSafe = null)
        {
            vendaSafe = vendaSafe ?? new PdvVendaVO();
            var properties = ExpressionList.New(() => vendaSafe.Id,
                                                  () => vendaSafe.Data,
                                                  () => vendaSafe.NumCoo,
                                                  () => vendaSafe.CaixaConta,
                                                  () => vendaSafe.Cancelada,
                                                  () => vendaSafe.ValorTotal,
                                                  () => vendaSafe.DescontoValor,
                                                  () => vendaSafe.AcrescimoValor,
                                                  () => vendaSafe.Proposta,
                                                  () => vendaSafe.Usuario,
                                                  () => vendaSafe.PalmPedido,
                                                  () => vendaSafe.Observacoes,
                                                  () => vendaSafe.Fechada,
                                                  () => vendaSafe.ScanntechEstado);
            return properties;
        }

        /// <summary>
        /// Works like GetVendaExpressionList, listing the item's sale, product, quantities, prices,
        /// discount, interest, freight and commission values.
        /// </summary>
        public static ICollection<System.Linq.Expressions.Expression<Func<object>>> GetVendaItemExpressionList(PdvVendaItemVO vendaItem = null)
        {
            vendaItem = vendaItem ?? new PdvVendaItemVO();
            var properties = ExpressionList.New(() => vendaItem.Venda,
                                                  () => vendaItem.Produto,
                                                  () => vendaItem.Numero,
                                                  () => vendaItem.Descricao,
                                                  () => vendaItem.Quantidade,
                                                  () => vendaItem.PrecoTabela,
                                                  () => vendaItem.PrecoVenda,
                                                  () => vendaItem.PrecoCompra,
                                                  () => vendaItem.PrecoCusto,
                                                  () => vendaItem.DescontoValor,
                                                  () => vendaItem.DescontoPercentual,
                                                  () => vendaItem.DescontoGeralValor,
                                                  () => vendaItem.JurosGeralValor,
                                                  () => vendaItem.FreteGeralValor,
                                                  () => vendaItem.FreteGeralItemValor,
                                                  () => vendaItem.VendedorComissao,
                                                  () => vendaItem.ComissaoPercentual,
                                                  () => vendaItem.ComissaoValor);
            return properties;
        }

        /// <summary>
        /// Returns the item only when it belongs to the given sale and has the given id; both
        /// conditions are combined in one criteria.
        /// </summary>
        public static PdvVendaItemVO GetVendaItem(IEntityManager em, double vendaId, double vendaItemId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var vendaItem = new PdvVendaItemVO();
            // The default projection is bound to the same vendaItem instance used in the criteria
            // and passed to GetEntityByCriteria.
            expressions = expressions ?? GetVendaItemExpressionList(vendaItem);
            var criteria = DetachedCriteria.New(() => vendaItem.Venda == vendaId,
                                                () => vendaItem.Id == vendaItemId);
            return em.GetEntityByCriteria<PdvVendaItemVO>(vendaItem, expressions, criteria);
        }

        #endregion

        #region Pre Vendas

        /// <summary>
        /// Pre-sales within a date range, with no id filter; either bound may be null to leave that
        /// side open.
        /// </summary>
        public static IList<PdvPreVendaVW> GetPreVendasPdv(IEntityManager em, DateTime? dataInicial, DateTime? dataFinal, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            return GetPreVendasPdv(em, null, dataInicial, dataFinal, expressions);
        }

        /// <summary>
        /// Pre-sales with the given id, with no date filter.
        /// </summary>
        public static IList<PdvPreVendaVW> GetPreVendasPdv(IEntityManager em, double preVendaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            return GetPreVendasPdv(em, preVendaId, null, null, expressions);
        }

        /// <summary>
        /// Every filter is optional and added only when its value is present; with no id and no
        /// dates the criteria is empty and the query has no restriction.
        /// </summary>
        private static IList<PdvPreVendaVW> GetPreVendasPdv(IEntityManager em, double? preVendaId, DateTime? dataInicial = null, DateTime? dataFinal = null, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var preVenda = new PdvPreVendaVW();
            // When no projection is given, only Id and ValorTotal are requested.
            expressions = expressions ?? ExpressionList.New(() => preVenda.Id,
                                                            () => preVenda.ValorTotal);

            DetachedCriteria criteria = DetachedCriteria.New();
            if (preVendaId.HasValue)
            {
                criteria.Add(() => preVenda.Id == preVendaId);
            }
            if (dataInicial.HasValue)
            {
                // Both bounds are truncated to midnight. The final day is included in full: with
                // dataFinal 2024-05-10 15:00, any pre-sale before 2024-05-11 00:00 matches.
                criteria.Add(() => preVenda.DataHora >= dataInicial.Value.Date);
            }
            // The upper bound is exclusive and falls at midnight after dataFinal.
            if (dataFinal.HasValue)
            {
                DateTime dataLimite = dataFinal.Value.Date.AddDays(1);
                criteria.Add(() => preVenda.DataHora < dataLimite);
            }

            return em.GetAllArray<PdvPreVendaVW>(preVenda, expressions, criteria);
        }

        /// <summary>
        /// Pre-sales whose DataHora falls before midnight of the current day, so any record from an
        /// earlier day matches and none from today does; the default projection is Id and
        /// ValorTotal.
        /// </summary>
        public static IList<PdvPreVendaVW> GetPreVendasPdvComCancelamentoPendente(IEntityManager em, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var preVenda = new PdvPreVendaVW();
            expressions = expressions ?? ExpressionList.New(() => preVenda.Id,
                                                            () => preVenda.ValorTotal);

            return em.GetAllArray<PdvPreVendaVW>(preVenda, expressions, DetachedCriteria.New(() => preVenda.DataHora < DateTime.Now.Date));
        }
        #endregion

        /// <summary>
        /// The pre-sales (SAFE sales) among the given ids.
        /// </summary>
        public static IList<PdvVendaVO> GetVendaCollectionByPreVendaIds(IEntityManager em, double[] preVendaIds)
        {
            // The projection is the whole entity, so all of its mapped properties are requested.
            var venda = new PdvVendaVO();
            // The ids are boxed into an object array, the form passed to RestrictionExtensions.In;
            // a null preVendaIds makes Cast throw ArgumentNullException.
            var ids = preVendaIds.Cast<object>().ToArray();
            return em.GetAllList(venda, ExpressionList.New(() => venda), DetachedCriteria.New(() => RestrictionExtensions.In(venda.Id, ids)));
        }

        /// <summary>
        /// The items not cancelled of the pre-sales (SAFE sales) among the given ids.
        /// </summary>
        public static IList<PdvVendaItemVO> GetVendaItemCollection(IEntityManager em, double[] preVendaIds)
        {
            // Items are matched by the sale they belong to, not by their own id.
            var vendaItem = new PdvVendaItemVO();
            var ids = preVendaIds.Cast<object>().ToArray();
            return em.GetAllList(vendaItem, ExpressionList.New(() => vendaItem), DetachedCriteria.New(
                () => RestrictionExtensions.In(vendaItem.Venda, ids),
                () => vendaItem.Cancelada == false));
        }

        #region Atendimento Mesa

        /// <summary>
        /// Reads one row of the table-service view by id; the default projection holds only Id.
        /// </summary>
        public static PdvAtendimentoMesaVW GetAtendimentoMesaVW(IEntityManager em, double id, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var atendimentoMesa = new PdvAtendimentoMesaVW();
            expressions = expressions ?? ExpressionList.New(() => atendimentoMesa.Id);
            return em.GetEntityByCriteria<PdvAtendimentoMesaVW>(atendimentoMesa, expressions, DetachedCriteria.New(() => atendimentoMesa.Id == id));
        }

        /// <summary>
        /// The open table tickets, on the given tabs only when some are given.
        /// </summary>
        public static IList<PdvAtendimentoMesaVW> GetAtendimentosMesaVW(IEntityManager em, double[] comandaIds, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions)
        {
            // A null comandaIds adds no restriction, so the criteria stays empty. No other filter
            // is added in this method, and the projection is the caller's list as given.
            var atendimentoMesa = new PdvAtendimentoMesaVW();
            var criteria = DetachedCriteria.New();
            if (comandaIds != null)
            {
                var ids = comandaIds.Cast<object>().ToArray();
                criteria.Add(() => RestrictionExtensions.In(atendimentoMesa.ComandaId, ids));
            }
            return em.GetAllList(atendimentoMesa, expressions, criteria);
        }

        /// <summary>
        /// Same lookup as GetAtendimentoMesaVW, but on the AtendimentoMesaVO entity instead of the
        /// view.
        /// </summary>
        public static AtendimentoMesaVO GetAtendimentoMesa(IEntityManager em, double id, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var atendimentoMesa = new AtendimentoMesaVO();
            expressions = expressions ?? ExpressionList.New(() => atendimentoMesa.Id);
            return em.GetEntityByCriteria<AtendimentoMesaVO>(atendimentoMesa, expressions, DetachedCriteria.New(() => atendimentoMesa.Id == id));
        }

        /// <summary>
        /// Looks the table service up through its linked sale's Id instead of its own Id.
        /// </summary>
        public static AtendimentoMesaVO GetAtendimentoMesaByVendaId(IEntityManager em, double vendaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var atendimentoMesa = new AtendimentoMesaVO();
            expressions = expressions ?? ExpressionList.New(() => atendimentoMesa.Id);
            return em.GetEntityByCriteria<AtendimentoMesaVO>(atendimentoMesa, expressions, DetachedCriteria.New(() => atendimentoMesa.Venda.Id == vendaId));
        }

        /// <summary>
        /// Records a new order for a sale as not sent and not cancelled, with its creation time set
        /// to now, and returns the saved object.
        /// </summary>
        public static PdvAtendimentoMesaPedidoVO GravarNovoAtendimentoMesaPedido(IEntityManager em, string usuario, double vendedorId, double vendaId, double? pontoVendaId)
        {
            var atendimentoMesaPedido = new PdvAtendimentoMesaPedidoVO();
            atendimentoMesaPedido.Usuario = usuario;
            atendimentoMesaPedido.Vendedor = EntityUtils.NewLoaded<PdvVendedorVO>(vendedorId);
            atendimentoMesaPedido.PontoVendaId = pontoVendaId;
            atendimentoMesaPedido.VendaId = vendaId;
            atendimentoMesaPedido.DataCriacao = DateTime.Now;
            atendimentoMesaPedido.Enviado = false;
            atendimentoMesaPedido.Cancelado = false;
            // No expression list is passed, so unlike the other saves here the call is handed the
            // whole entity.
            em.Save(atendimentoMesaPedido);

            return atendimentoMesaPedido;
        }

        /// <summary>
        /// Marks the order as sent and stamps the send time; only those two fields are written
        /// back.
        /// </summary>
        public static void MarcarAtendimentoMesaPedidoEnviado(IEntityManager em, PdvAtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            atendimentoMesaPedido.DataEnvio = DateTime.Now;
            atendimentoMesaPedido.Enviado = true;
            em.Save(atendimentoMesaPedido, () => atendimentoMesaPedido.DataEnvio,
                                           () => atendimentoMesaPedido.Enviado);
        }

        /// <summary>
        /// Marks the order as cancelled and stamps the cancel time; only those two fields are
        /// written back.
        /// </summary>
        public static void MarcarAtendimentoMesaPedidoCancelado(IEntityManager em, PdvAtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            atendimentoMesaPedido.DataCancelamento = DateTime.Now;
            atendimentoMesaPedido.Cancelado = true;
            em.Save(atendimentoMesaPedido, () => atendimentoMesaPedido.DataCancelamento,
                                           () => atendimentoMesaPedido.Cancelado);
        }

        /// <summary>
        /// Deletes the items of the sale that were added through the given order; items of the same
        /// sale from other orders are left alone.
        /// </summary>
        public static void ExcluirVendaItensPedido(IEntityManager em, VendaVO venda, PdvAtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            PdvVendaItemVO vendaItemVO = new PdvVendaItemVO();
            em.Delete(vendaItemVO, DetachedCriteria.New(() => vendaItemVO.Venda == venda.Id,
                                                        () => vendaItemVO.AtendimentoMesaPedidoPDV == atendimentoMesaPedido.Id));
        }

        /// <summary>
        /// True when the ids given match the sale's item ids read from the database.
        /// </summary>
        public static bool ChecarIgualdadeVendaItemIds(IEntityManager em, VendaVO venda, IList<int> ids)
        {
            PdvVendaItemVO vendaItem = new PdvVendaItemVO();
            QueryCommand queryCommand = QueryCommand.Of(em, vendaItem).Select(() => vendaItem.Id)
                                                                      .Where(() => vendaItem.Venda == venda.Id);
            // The stored ids are converted with Convert.ToInt32, which rounds, before they are
            // compared with the int list.
            IList<int> idsNoBancoEmDouble = queryCommand.ToArray<PdvVendaItemVO>().Select<PdvVendaItemVO, int>(i => Convert.ToInt32(i.Id)).ToArray();
            // Requires equal counts and every stored id present in the given list. Stored {3, 7}
            // with ids {7, 3} gives true; stored {3, 7} with {3, 8} gives false because 7 is
            // missing.
            return idsNoBancoEmDouble.Count == ids.Count && idsNoBancoEmDouble.All<int>(ids.Contains);
        }

        /// <summary>
        /// Returns normally when the table service may be concluded or cancelled and throws
        /// InvalidOperationException otherwise. Two checks run in order: the totals must agree,
        /// then there must be no unsent order that still holds items.
        /// </summary>
        public static void ChecarSePodeConcluirOuCancelarAtendimentoMesa(IEntityManager em, VendaVO vendaSafe, AtendimentoTempVO atendimentoTempPdv)
        {
            // A null atendimentoTempPdv skips this check. If the temporary service totals 50.00
            // and the sale 45.00, it throws before any query runs.
            if (atendimentoTempPdv != null && atendimentoTempPdv.ValorTotal != vendaSafe.ValorTotal)
            {
                throw new InvalidOperationException($"Atendimento '{vendaSafe.Id}' contém alteração não sincronizada.");
            }

            var atendimentoMesaPedidoSafe = new PdvAtendimentoMesaPedidoVO();
            // Reads one pending order (not sent, not cancelled) for the sale, with its seller's id
            // and description; only the first row returned is examined.
            atendimentoMesaPedidoSafe = em.Query(atendimentoMesaPedidoSafe,
                                                 ExpressionList.New(() => atendimentoMesaPedidoSafe.Id,
                                                                    () => atendimentoMesaPedidoSafe.Vendedor.Id,
                                                                    () => atendimentoMesaPedidoSafe.Vendedor.Descricao),
                                                 DetachedCriteria.New(() => atendimentoMesaPedidoSafe.VendaId == vendaSafe.Id,
                                                                      () => atendimentoMesaPedidoSafe.Enviado == false,
                                                                      () => atendimentoMesaPedidoSafe.Cancelado == false), 0, 1)
                                            .ToArray<PdvAtendimentoMesaPedidoVO>()
                                            .FirstOrDefault();
            if (atendimentoMesaPedidoSafe != null)
            {
                PdvVendaItemVO atendimentoItemSafe = new PdvVendaItemVO();
                // Counts the sale's items linked to that pending order. A pending order with no
                // items lets the check pass.
                int qtdVendaItemPedidoNaoEnviado = EntityUtils.GetCountValue(em, atendimentoItemSafe, DetachedCriteria.New(() => atendimentoItemSafe.Venda == atendimentoMesaPedidoSafe.VendaId,
                                                                                                                           () => atendimentoItemSafe.AtendimentoMesaPedidoPDV == atendimentoMesaPedidoSafe.Id));
                if (qtdVendaItemPedidoNaoEnviado > 0)
                {
                    var vendedor = atendimentoMesaPedidoSafe.Vendedor;
                    // The message names the sale id together with the seller's id and text loaded
                    // in the query above.
                    throw new InvalidOperationException($"Atendimento '{vendaSafe.Id}' contem pedido do vendedor {vendedor.Id} ({vendedor.DefaultText}) não enviado.");
                }
            }
        }

        /// <summary>
        /// Delegates with the last flag false, which selects confirmation.
        /// </summary>
        public static void ConfirmarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoMesaPedidoId, bool isGerarImpressoes)
        {
            ConfirmarOuCancelarAtendimentoGourmetPedido(empresaId, atendimentoId, atendimentoMesaPedidoId, isGerarImpressoes, false);
        }

        /// <summary>
        /// Delegates with the cancel flag true and isGerarImpressoes fixed to false.
        /// </summary>
        public static void CancelarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoMesaPedidoId)
        {
            ConfirmarOuCancelarAtendimentoGourmetPedido(empresaId, atendimentoId, atendimentoMesaPedidoId, false, true);
        }

        /// <summary>
        /// Same cancel path, but with the caller's entity manager, sale and order objects instead
        /// of ids, and with the print flag chosen by the caller.
        /// </summary>
        public static void CancelarAtendimentoGourmetPedido(IEntityManager em, VendaVO venda, PdvAtendimentoMesaPedidoVO atendimentoMesaPedido, bool isGerarImpressoes)
        {
            ConfirmarOuCancelarAtendimentoGourmetPedido(em, venda, atendimentoMesaPedido, isGerarImpressoes, true);
        }
        #endregion
    }
}
