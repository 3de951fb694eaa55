/*
 * Copies an existing atendimento, with its items and services, into a newly created one. It then
 * either records which record it was duplicated from or reopens it. The overload without an entity
 * manager opens its own and wraps the work in one transaction. The overload that takes an entity
 * manager runs the steps in a fixed order: create the new record, copy the fifteen OS fields, pair
 * every source item and service with an empty new object, and duplicate the mesa pedido and kit
 * groups. Only after that are the items and services themselves duplicated, so each new item
 * already points at its new parent group when it is written. Totals are recalculated last,
 * followed by either the duplication link or the reopening step, which copies the source's sale
 * fields and refuses a comanda that another open atendimento is using.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Serialization;
using PelnoDex.Business.Integracoes;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Fiscal;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI.WebControls;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        /// <summary>
        /// Entry point for callers without a transaction: it creates the entity manager, delegates
        /// to the overload below and commits only if every step succeeded.
        /// </summary>
        public static AtendimentoVO DuplicarAtendimento
        (
            EmpresaVO empresa
            , UsuarioVO usuario
            , ClienteVW cliente
            , VendedorVO vendedor
            , AtendimentoVO atendimento
            , bool isReabrir = false
        )
        {
            // Declared outside the using block so the result can still be returned after the
            // entity manager is disposed.
            AtendimentoVO novoAtendimento;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // All reads and writes of the duplication go through this same em, so they
                    // belong to the transaction opened above.
                    novoAtendimento = DuplicarAtendimento(em, empresa, usuario, cliente, vendedor, atendimento, isReabrir);

                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure, including the comanda-in-use exception from ReabrirAtendimento,
                    // undoes every row written so far before the error is passed on.
                    em.RollbackTransaction();

                    // A bare throw keeps the original exception and its stack trace for the
                    // caller.
                    throw;
                }
            }

            return novoAtendimento;
        }


        /// <summary>
        /// Runs inside a transaction owned by the caller and never commits or rolls back itself.
        /// When isReabrir is true, the result also carries over the source's sale fields and mesa
        /// pedido groups.
        /// </summary>
        public static AtendimentoVO DuplicarAtendimento
        (
            IEntityManager em
            , EmpresaVO empresa
            , UsuarioVO usuario
            , ClienteVW cliente
            , VendedorVO vendedor
            , AtendimentoVO atendimento
            , bool isReabrir = false
        )
        {
            // The new record takes only Tipo from the source; empresa, usuario, cliente and
            // vendedor come from the arguments, although ReabrirAtendimento later overwrites
            // Cliente and Vendedor with the source's values.
            AtendimentoVO novoAtendimento = GravarNovoAtendimento(em, empresa, usuario, cliente, vendedor, atendimento.Tipo);

            // Must run before the items are copied; for any Tipo other than OrdemServico it does
            // nothing.
            DuplicarOsCampos(em, atendimento, novoAtendimento);

            // Both lists are loaded from the source atendimento through em; with no items or
            // services the loops below do nothing and only totals and the origin link are written.
            IList<AtendimentoItemVO> itens = GetAtendimentoItems(em, atendimento);
            IList<ServicoItemVO> servicos = GetServicoItems(em, atendimento);

            // Criando os bonds, vai facilitar o reagrupamento por mesa pedido e kit
            List<AtendimentoItemBond> itensBond = new List<AtendimentoItemBond>();
            foreach (AtendimentoItemVO itemOrigem in itens)
            {
                // The new item starts empty; the group steps below set its parent references, and
                // DuplicarAtendimentoItem fills the rest from the origin later.
                itensBond.Add(new AtendimentoItemBond(itemOrigem, new AtendimentoItemVO()));
            }

            List<AtendimentoServicoBond> servicosBond = new List<AtendimentoServicoBond>();
            foreach (ServicoItemVO servicoOrigem in servicos)
            {
                // Services are paired the same way but take no part in the mesa pedido or kit
                // regrouping.
                servicosBond.Add(new AtendimentoServicoBond(servicoOrigem, new ServicoItemVO()));
            }


            // Só pode duplicar os itens referente a mesa pedido quando for reabrir para não duplicar inicialmente os itens de mesa pedido que ja foram duplicado, ex: imprimir comanda
            if (isReabrir)
            {
                // GroupBy runs its selector once per distinct mesa pedido Id, and ToList forces
                // that to happen now, since the selector is where the copies are saved. For
                // example, items A and B on mesa pedido 5 and item C on 7 give two new mesa
                // pedidos, with A and B both pointing at the copy of 5. Items without a mesa
                // pedido are filtered out, and when not reopening no new item receives one from
                // here.
                List<KeyValuePair<AtendimentoMesaPedidoVO, IEnumerable<AtendimentoItemBond>>> itensMesaPedidos = itensBond
                                                                                                                .Where(x => x.AtendimentoItemOrigem.AtendimentoMesaPedido != null)
                                                                                                                .GroupBy(x => x.AtendimentoItemOrigem.AtendimentoMesaPedido.Id, (key, innerList) =>
                                                                                                                {

                                                                                                                    // Every item in the group shares the same mesa
                                                                                                                    // pedido Id, so the first item's mesa pedido serves
                                                                                                                    // as the source for the single copy.
                                                                                                                    AtendimentoMesaPedidoVO novoAtendimentoMesaPedido = DuplicarAtendimentoMesaPedido(em, novoAtendimento, innerList.First().AtendimentoItemOrigem.AtendimentoMesaPedido);

                                                                                                                    foreach (AtendimentoItemBond innerItem in innerList)
                                                                                                                    {
                                                                                                                        // Sets the reference on the pending new item; it is
                                                                                                                        // written to the database only when
                                                                                                                        // DuplicarAtendimentoItem runs in the loop further
                                                                                                                        // down.
                                                                                                                        innerItem.NovoAtendimentoItem.AtendimentoMesaPedido = novoAtendimentoMesaPedido;
                                                                                                                    }

                                                                                                                    KeyValuePair<AtendimentoMesaPedidoVO, IEnumerable<AtendimentoItemBond>> item =
                                                                                                                     new KeyValuePair<AtendimentoMesaPedidoVO, IEnumerable<AtendimentoItemBond>>(novoAtendimentoMesaPedido, innerList);

                                                                                                                    return item;

                                                                                                                }).ToList();
            }

            // Duplicando os itens referente ao kit itens
            var itensKit = itensBond
                                .Where(x => x.AtendimentoItemOrigem.AtendimentoKit != null)
                                .GroupBy(x => x.AtendimentoItemOrigem.AtendimentoKit.Id, (key, innerList) =>
                                {

                                    // Kits are regrouped whether or not the atendimento is being
                                    // reopened: one new kit per distinct source kit Id, shared by
                                    // all of that kit's items, with ToList forcing each copy to be
                                    // saved here.
                                    AtendimentoKitVO novoAtendimentoKit = DuplicarAtendimentoKit(em, novoAtendimento, innerList.First().AtendimentoItemOrigem.AtendimentoKit);

                                    foreach (AtendimentoItemBond innerItem in innerList)
                                    {
                                        // Done before the item loop so that each duplicated item
                                        // is saved already linked to its new kit rather than the
                                        // source one.
                                        innerItem.NovoAtendimentoItem.AtendimentoKit = novoAtendimentoKit;
                                    }

                                    KeyValuePair<AtendimentoKitVO, IEnumerable<AtendimentoItemBond>> item =
                                     new KeyValuePair<AtendimentoKitVO, IEnumerable<AtendimentoItemBond>>(novoAtendimentoKit, innerList);

                                    return item;

                                }).ToList();

            // Runs only after both group steps, because the new items carry the references those
            // steps assigned; isReabrir is passed on so the item copy can behave differently when
            // reopening.
            foreach (AtendimentoItemBond itemBond in itensBond)
            {
                DuplicarAtendimentoItem(em, novoAtendimento, itemBond.NovoAtendimentoItem, itemBond.AtendimentoItemOrigem, isReabrir);
            }

            foreach (AtendimentoServicoBond servicoBond in servicosBond)
            {
                // Services are copied after the items, and the totals line that follows depends on
                // both loops having finished.
                DuplicarServicoItem(em, novoAtendimento, servicoBond.NovoServicoItem, servicoBond.ServicoItemOrigem, isReabrir);
            }

            // Atualizando os totais do atendimento
            AtualizarESalvarTotaisAtendimento(em, novoAtendimento);

            // For a plain duplicate, the only extra step is linking the new record back to its
            // source.
            if (!isReabrir)
            {
                novoAtendimento.IdAtendimentoDuplicadoOrigem = atendimento.Id;
                // Only the IdAtendimentoDuplicadoOrigem column is saved here; every other field of
                // the new record stays as written by the earlier steps.
                em.Save(novoAtendimento, () => novoAtendimento.IdAtendimentoDuplicadoOrigem);

            }
            else
            {
                // Runs last, so if the comanda check throws, the items, groups and totals already
                // written in this transaction are discarded by the caller's rollback.
                ReabrirAtendimento(em, novoAtendimento, atendimento);
            }

            return novoAtendimento;
        }

        #region Métodos Dependências

        /// <summary>
        /// Copies the fifteen OS fields only for OrdemServico atendimentos; the new record of any
        /// other type keeps whatever GravarNovoAtendimento gave it.
        /// </summary>
        private static void DuplicarOsCampos(IEntityManager em, AtendimentoVO atendimento, AtendimentoVO novoAtendimento)
        {
            if (atendimento.Tipo == AtendimentoTipoEnum.OrdemServico)
            {
                AtendimentoVO at = new AtendimentoVO();
                // Passes the source and the list of the fifteen OS fields to
                // EntityUtils.FillEntity and keeps the entity it returns; the values assigned
                // below are read from that result, not directly from the atendimento argument.
                at = Veltatec.Data.Utils.EntityUtils.FillEntity(atendimento, ExpressionList.New<AtendimentoVO>(() => at.OsCampo1,
                                                                                                             () => at.OsCampo2,
                                                                                                             () => at.OsCampo3,
                                                                                                             () => at.OsCampo4,
                                                                                                             () => at.OsCampo5,
                                                                                                             () => at.OsCampo6,
                                                                                                             () => at.OsCampo7,
                                                                                                             () => at.OsCampo8,
                                                                                                             () => at.OsCampo9,
                                                                                                             () => at.OsCampo10,
                                                                                                             () => at.OsCampo11,
                                                                                                             () => at.OsCampo12,
                                                                                                             () => at.OsCampo13,
                                                                                                             () => at.OsCampo14,
                                                                                                             () => at.OsCampo15
                                                         ));

                // Each field is assigned one by one so that only these fifteen properties of the
                // new record change.
                novoAtendimento.OsCampo1 = at.OsCampo1;
                novoAtendimento.OsCampo2 = at.OsCampo2;
                novoAtendimento.OsCampo3 = at.OsCampo3;
                novoAtendimento.OsCampo4 = at.OsCampo4;
                novoAtendimento.OsCampo5 = at.OsCampo5;
                novoAtendimento.OsCampo6 = at.OsCampo6;
                novoAtendimento.OsCampo7 = at.OsCampo7;
                novoAtendimento.OsCampo8 = at.OsCampo8;
                novoAtendimento.OsCampo9 = at.OsCampo9;
                novoAtendimento.OsCampo10 = at.OsCampo10;
                novoAtendimento.OsCampo11 = at.OsCampo11;
                novoAtendimento.OsCampo12 = at.OsCampo12;
                novoAtendimento.OsCampo13 = at.OsCampo13;
                novoAtendimento.OsCampo14 = at.OsCampo14;
                novoAtendimento.OsCampo15 = at.OsCampo15;

                // Saves just the fifteen OS columns, leaving the other columns of the new row as
                // they were.
                em.Save(novoAtendimento, () => novoAtendimento.OsCampo1,
                                         () => novoAtendimento.OsCampo2,
                                         () => novoAtendimento.OsCampo3,
                                         () => novoAtendimento.OsCampo4,
                                         () => novoAtendimento.OsCampo5,
                                         () => novoAtendimento.OsCampo6,
                                         () => novoAtendimento.OsCampo7,
                                         () => novoAtendimento.OsCampo8,
                                         () => novoAtendimento.OsCampo9,
                                         () => novoAtendimento.OsCampo10,
                                         () => novoAtendimento.OsCampo11,
                                         () => novoAtendimento.OsCampo12,
                                         () => novoAtendimento.OsCampo13,
                                         () => novoAtendimento.OsCampo14,
                                         () => novoAtendimento.OsCampo15);
            }
        }

        /// <summary>
        /// Reopens by carrying the source's sale context into the new record and setting
        /// IdAtendimentoReabertoOrigem, but first refuses when the source's comanda is held by
        /// another open atendimento of the same empresa.
        /// </summary>
        private static void ReabrirAtendimento(IEntityManager em, AtendimentoVO novoAtendimento, AtendimentoVO atendimentoOrigem)
        {
            if (atendimentoOrigem.Comanda != null)
            {
                ComandaVO filtroComanda = new ComandaVO();
                // The comanda is loaded by its primary key through the static EntityUtils helper
                // rather than through em, and its Id and Empresa are used in the search below.
                ComandaVO comanda = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(filtroComanda, DetachedCriteria.NewFromKeys(filtroComanda, atendimentoOrigem.Comanda.PrimaryKey));
                AtendimentoVO filtroVenda = new AtendimentoVO();

                // Looks for an atendimento of the comanda's empresa that uses this comanda and is
                // still Aberto, loading only Id and Empresa.Id. The new record does not match yet,
                // because its Comanda is assigned only further down.
                filtroVenda = em.GetEntityByCriteria(filtroVenda,
                    ExpressionList.New<AtendimentoVO>(() => filtroVenda.Id, () => filtroVenda.Empresa.Id),
                    DetachedCriteria.New<AtendimentoVO>(() => filtroVenda.Comanda.Id == comanda.Id,
                                                        () => filtroVenda.Empresa.Id == comanda.Empresa.Id,
                                                        () => filtroVenda.Estado == AtendimentoEstadoEnum.Aberto));

                // A match means the comanda is taken, so the method throws with both ids and
                // nothing below runs, including the save.
                if (filtroVenda != null)
                {
                    throw new Exception(string.Format("A comanda[{0}] vinculada à esta venda está sendo utilizada em outro atendimento[{1}].",
                                                      comanda.Id,
                                                      filtroVenda.Id));
                }
            }

            // Copied even when the source has no comanda, in which case the new record gets a null
            // reference.
            novoAtendimento.Comanda = atendimentoOrigem.Comanda;
            novoAtendimento.IdOrigemPdv = atendimentoOrigem.IdOrigemPdv;
            novoAtendimento.Comprador = atendimentoOrigem.Comprador;
            novoAtendimento.Vendedor = atendimentoOrigem.Vendedor;
            novoAtendimento.Cliente = atendimentoOrigem.Cliente;
            novoAtendimento.DataHora = atendimentoOrigem.DataHora;
            novoAtendimento.Hora = atendimentoOrigem.Hora;
            novoAtendimento.Observacoes = atendimentoOrigem.Observacoes;
            novoAtendimento.IdAtendimentoPreVendaOrigem = atendimentoOrigem.IdAtendimentoPreVendaOrigem;
            novoAtendimento.IsPdv = atendimentoOrigem.IsPdv;
            novoAtendimento.IsRetirarItem = atendimentoOrigem.IsRetirarItem;
            // LocalizacaoComanda is copied together with Comanda so the reopened sale keeps the
            // comanda's location as well.
            novoAtendimento.LocalizacaoComanda = atendimentoOrigem.LocalizacaoComanda;
            novoAtendimento.Entregador = atendimentoOrigem.Entregador;
            novoAtendimento.Veiculo = atendimentoOrigem.Veiculo;
            novoAtendimento.CanalVenda = atendimentoOrigem.CanalVenda;
            novoAtendimento.NumeroIntegrantes = atendimentoOrigem.NumeroIntegrantes;
            novoAtendimento.IdVendaOrigemPdv = atendimentoOrigem.IdVendaOrigemPdv;

            // The mobile origin fields are carried over too, so an order that came from mobile
            // still shows as mobile after reopening.
            novoAtendimento.IdOrigemMobile = atendimentoOrigem.IdOrigemMobile;
            novoAtendimento.TipoPedidoMobile = atendimentoOrigem.TipoPedidoMobile;
            novoAtendimento.IdFormaPagamentoMobile = atendimentoOrigem.IdFormaPagamentoMobile;
            novoAtendimento.IsMobile = atendimentoOrigem.IsMobile;

            // Records the reopening source, kept apart from IdAtendimentoDuplicadoOrigem, which
            // only the plain duplication path sets.
            novoAtendimento.IdAtendimentoReabertoOrigem = atendimentoOrigem.Id;

            // Only the listed columns are written, matching the assignments above; totals and
            // items saved earlier are left as they are.
            em.Save(novoAtendimento, () => novoAtendimento.Comanda, () => novoAtendimento.IdOrigemPdv,
                                     () => novoAtendimento.Comprador, () => novoAtendimento.Vendedor,
                                     () => novoAtendimento.Cliente, () => novoAtendimento.DataHora,
                                     () => novoAtendimento.Hora, () => novoAtendimento.Observacoes,
                                     () => novoAtendimento.IdAtendimentoPreVendaOrigem, () => novoAtendimento.IsPdv,
                                     () => novoAtendimento.LocalizacaoComanda, () => novoAtendimento.IsRetirarItem,
                                     () => novoAtendimento.Entregador, () => novoAtendimento.Veiculo,
                                     () => novoAtendimento.CanalVenda, () => novoAtendimento.NumeroIntegrantes,
                                     () => novoAtendimento.IdVendaOrigemPdv, () => novoAtendimento.IdOrigemMobile,
                                     () => novoAtendimento.TipoPedidoMobile, () => novoAtendimento.IdFormaPagamentoMobile,
                                     () => novoAtendimento.IsMobile, () => novoAtendimento.IdAtendimentoReabertoOrigem
                                     );
        }

        #endregion
    }
}
