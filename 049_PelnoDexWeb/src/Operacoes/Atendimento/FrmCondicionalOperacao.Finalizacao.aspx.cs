/*
 * Handles the closing steps of a condicional return (devolução): settling remaining quantities,
 * confirming the return, and cancelling unconfirmed item rows. FinalizarCondicional and
 * DevolverTodosItensRestantes read the CondicionalItemControleVW view for the condicional. For
 * each item that still has a remaining quantity, they add it to that item's row in the current
 * return, as confirmed or as returned, and save it through SaveCondicionalItem.
 * ConfirmarCondicional then, in one transaction, flags the return's items as confirmed and
 * generates a new atendimento when any quantity was confirmed. It also marks the condicional
 * Concluido once every quantity is accounted for, and after commit opens a tab for that
 * atendimento. CancelarItem deletes the unconfirmed rows of the grid-selected item. The methods
 * share the CondicionalDevolucao, Condicional and Atendimento fields and the hidden return key.
 */
using System.Collections.Generic;
using System.Linq;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicionalOperacao : WPGenerica
    {
        /// <summary>
        /// Método responsável por confirmar a condicional
        /// </summary>
        private void ConfirmarCondicional()
        {
            // When the return is not yet in memory, the hidden primary key decides the path: with
            // a key, VerificaCondicionalDevolucao is called; without one, the method throws before
            // any transaction is opened. Everything below dereferences CondicionalDevolucao, so
            // the key path relies on that call having set it.
            if (CondicionalDevolucao == null)
            {
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenCondicionalDevolucaoPrimaryKey.StatelessValue)))
                    VerificaCondicionalDevolucao();
                else
                    throw new Exception("Erro ao Confirmar Condicional");
            }

            // Declared outside the transaction so the tab-opening step after the using block can
            // still test whether any confirmed quantity exists.
            var condicionalItensConfirmado = new HashSet<CondicionalItemVO>();
            // All writes below share this manager and its transaction; any exception rolls
            // everything back and is rethrown to the caller, with no message box here.
            using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)) as Veltatec.Data.Framework.Manager.IEntityManager)
            {
                try
                {
                    manager.BeginTransaction();

                    // Set only in memory here; it is persisted later by the Save of
                    // CondicionalDevolucao, together with AtendimentoDestino.
                    CondicionalDevolucao.IsConfirmado = true;

                    //itens
                    var condicionalItem = new CondicionalItemVO();
                    // Loads Id, both quantities and DataHora for every item row of this return,
                    // whatever its current IsConfirmado value.
                    var condicionalItens = manager.GetAll(condicionalItem, ExpressionList.New(() => condicionalItem.Id,
                                                                            () => condicionalItem.QuantidadeConfirmada,
                                                                            () => condicionalItem.QuantidadeDevolvida,
                                                                            () => condicionalItem.DataHora),
                                                                            DetachedCriteria.New(() => condicionalItem.CondicionalDevolucao.Id == CondicionalDevolucao.Id));

                    // A return with no item rows cannot be confirmed; the throw lands in the catch
                    // below, which rolls back and rethrows.
                    if (!(condicionalItens.Count > 0))
                        throw new Exception("Não há itens confirmados.");

                        // Each row is stamped with the current time and flagged confirmed; the
                        // Save writes only those two properties, leaving the quantities untouched.
                        foreach (CondicionalItemVO item in condicionalItens)
                        {
                            condicionalItensConfirmado.Add(item);
                            item.DataHora = DateTime.Now;
                            item.IsConfirmado = true;
                            manager.Save(item, () => item.DataHora, () => item.IsConfirmado);
                        }


                    //cabecalho
                    var cond = new CondicionalVO();
                    // Reloads Condicional from the return's parent condicional with only the
                    // listed columns (id, state and the empresa, cliente, vendedor and operacao
                    // ids); whatever Condicional held before is replaced.
                    Condicional = Veltatec.Data.Utils.EntityUtils.FillEntity<CondicionalVO>(CondicionalDevolucao.Condicional, manager, ExpressionList.New(() => cond.Id, () => cond.Estado, () => cond.Atendimento.Empresa.Id, () => cond.Atendimento.Cliente.Id, () => cond.Atendimento.Vendedor.Id, () => cond.Atendimento.Operacao.Id, () => cond.Atendimento.Operacao.Empresa.Id));

                    Condicional.MakeLoaded();


                    // Example: item rows with QuantidadeConfirmada 2 and 0 sum to 2, so a new
                    // atendimento is generated; if every row was only returned the sum is 0, no
                    // atendimento is created and AtendimentoDestino keeps its current value.
                    if (condicionalItensConfirmado.Sum(x => x.QuantidadeConfirmada) > 0)
                    {

                        // Receives the same manager, so the new atendimento belongs to this
                        // transaction; the next lines read Atendimento.Id and so rely on this call
                        // having set Atendimento.
                        GerarNovoAtendimento(manager);

                        CondicionalDevolucao.MakeLoaded();

                        CondicionalDevolucao.AtendimentoDestino = Atendimento;
                        Condicional.AtendimentoDestinoUltimo = Atendimento.Id;

                    }

                    // Writes only AtendimentoDestino and IsConfirmado of the return, in both
                    // branches of the test above.
                    manager.Save(CondicionalDevolucao, () => CondicionalDevolucao.AtendimentoDestino, () => CondicionalDevolucao.IsConfirmado);

                    //Verifica se todos os itens foram confirmados ou devolvidos
                    var condicionalControle = new CondicionalItemControleVW();
                    // Reads the per-item totals for the whole condicional, not just this return,
                    // filtered by the condicional id and its empresa.
                    var condicionalItemControle = manager.GetAll(condicionalControle,
                                                                    ExpressionList.New(() => condicionalControle.Condicional.Id,
                                                                    () => condicionalControle.Quantidade,
                                                                    () => condicionalControle.QuantidadeConfirmada,
                                                                    () => condicionalControle.QuantidadeDevolvida),
                                                                    DetachedCriteria.New(() => condicionalControle.Condicional.Id == CondicionalDevolucao.Condicional.Id,
                                                                    () => condicionalControle.Condicional.Empresa.Id == CondicionalDevolucao.Condicional.Empresa.Id));
                    // With no rows from the view, Estado keeps the value loaded above.
                    if (condicionalItemControle.Count > 0) 
                    {
                        var listaCondicionalControle = new HashSet<CondicionalItemControleVW>();
                        foreach (CondicionalItemControleVW c in condicionalItemControle)
                            listaCondicionalControle.Add(c);
                        // Example: Quantidade 5, confirmed 3 and returned 2 gives 5 == 5, so the
                        // condicional becomes Concluido; with only 1 returned (5 vs 4) Estado is
                        // left as loaded.
                        if (listaCondicionalControle.Sum(x => x.Quantidade) == (listaCondicionalControle.Sum(x => x.QuantidadeConfirmada) + listaCondicionalControle.Sum(x => x.QuantidadeDevolvida)))
                            Condicional.Estado = PelnoDex.Domain.Enums.Atendimento.CondicionalEstadoEnum.Concluido;
                    }                    

                    // Persists only AtendimentoDestinoUltimo and Estado of the condicional header.
                    manager.Save(Condicional, () => Condicional.AtendimentoDestinoUltimo, () => Condicional.Estado);

                    manager.CommitTransaction();
                }
                catch
                {
                    manager.RollbackTransaction();

                    throw;
                }
            }

            // Runs only after a successful commit; a rollback rethrows above, so no tab opens for
            // a failed confirmation.
            if (condicionalItensConfirmado.Sum(x => x.QuantidadeConfirmada) > 0)
            {
                // The same prefixed id names the new tab and is also passed to it as the TabId
                // query value.
                var tabId = "parent." + TabId;

                // The new page receives the vendor key from txtVendedor and the primary key of the
                // atendimento generated above.
                QueryStringArray qString = QueryStringArray.New(
                    QueryString.New("TabId", tabId),
                    QueryString.New("VendedorKeys", txtVendedor.TextKey),
                    QueryString.New("AtendimentoKeys", Atendimento.PrimaryKey));

                ControlUtils.AddTab(Page, tabId, null, "Atendimento - " + Atendimento.Id, "~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx", qString);
            }
        }

        /// <summary>
        /// Adds each item's remaining quantity to QuantidadeConfirmada in the current return
        /// without confirming the return. There is no shared transaction: every SaveCondicionalItem
        /// stands alone, so a failure midway leaves earlier items saved, and errors are shown in a
        /// message box instead of being thrown.
        /// </summary>
        private void FinalizarCondicional()
        {
            try
            {
                VerificaCondicionalDevolucao();

                var condicionalItemControle = new CondicionalItemControleVW();

                // Reads the control rows for the condicional and empresa of the current return,
                // loading only the atendimento item code and the returned and remaining
                // quantities.
                var itemControle = Veltatec.Data.Utils.EntityUtils.GetAll(condicionalItemControle,
                                                                       ExpressionList.New(() => condicionalItemControle.CodAtendimentoItem,
                                                                       () => condicionalItemControle.QuantidadeDevolvida,
                                                                       () => condicionalItemControle.QuantidadeRestante),
                                                                       DetachedCriteria.New(() => condicionalItemControle.Condicional.Id == CondicionalDevolucao.Condicional.Id,
                                                                       () => condicionalItemControle.Condicional.Empresa.Id == CondicionalDevolucao.Condicional.Empresa.Id));

                foreach (CondicionalItemControleVW condicionalItemControle2 in itemControle)
                {

                    // Items with nothing left, or a negative remainder, are skipped and gain no
                    // item row.
                    if (condicionalItemControle2.QuantidadeRestante <= 0)
                        continue;

                    var atendimentoItem = new AtendimentoItemVO();
                    // Fetches the atendimento item that the view row points to, by its code.
                    var itemAtendimento = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(atendimentoItem,
                                                                          ExpressionList.New(() => atendimentoItem.Id,
                                                                          () => atendimentoItem.ValorUnitarioLiquido,
                                                                          () => atendimentoItem.Quantidade,
                                                                          () => atendimentoItem.Atendimento.Empresa.Id,
                                                                          () => atendimentoItem.Atendimento.Id),
                                                                          DetachedCriteria.New(() => atendimentoItem.Id == condicionalItemControle2.CodAtendimentoItem));

                    var condicionalDevolucao = new CondicionalItemVO();
                    // Looks for an existing row of this atendimento item in the current return;
                    // the empresa filter reads Condicional.Empresa.Id, so Condicional must already
                    // be set when this runs.
                    var condicionalItem = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<CondicionalItemVO>(condicionalDevolucao,
                                                                   ExpressionList.New(() => condicionalDevolucao.AtendimentoItem.Id,
                                                                   () => condicionalDevolucao.CondicionalDevolucao.Id,
                                                                   () => condicionalDevolucao.CondicionalDevolucao.Condicional.Id,
                                                                   () => condicionalDevolucao.QuantidadeConfirmada,
                                                                   () => condicionalDevolucao.QuantidadeDevolvida,
                                                                   () => condicionalDevolucao.DataHora,
                                                                   () => condicionalDevolucao.IsConfirmado),
                                                                   DetachedCriteria.New(() => condicionalDevolucao.AtendimentoItem.Id == itemAtendimento.Id,
                                                                   () => condicionalDevolucao.CondicionalDevolucao.Id == CondicionalDevolucao.Id,
                                                                   () => condicionalDevolucao.CondicionalDevolucao.Condicional.Empresa.Id == Condicional.Empresa.Id));

                    // An existing row is reused so quantities accumulate on it; otherwise a fresh
                    // row is built and linked below.
                    if (condicionalItem != null)
                        condicionalItem.MakeLoaded();
                    else
                        condicionalItem = new CondicionalItemVO();

                    condicionalItem.CondicionalDevolucao = CondicionalDevolucao;
                    condicionalItem.AtendimentoItem = itemAtendimento;
                    // Uses += so repeated runs add up: a row already holding 1 confirmed plus a
                    // remainder of 2 becomes 3.
                    condicionalItem.QuantidadeConfirmada += condicionalItemControle2.QuantidadeRestante;
                    condicionalItem.DataHora = DateTime.Now;
                    // Left unconfirmed so CancelarItem can still delete the row; only
                    // ConfirmarCondicional sets it to true.
                    condicionalItem.IsConfirmado = false;

                    SaveCondicionalItem(condicionalItem);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Mirrors FinalizarCondicional step by step, but adds each remaining quantity to
        /// QuantidadeDevolvida, marking it as returned rather than kept; errors also end in a
        /// message box and earlier saves are not undone.
        /// </summary>
        private void DevolverTodosItensRestantes()
        {
            try
            {
                VerificaCondicionalDevolucao();

                var condicionalItemControle = new CondicionalItemControleVW();

                var itemControle = Veltatec.Data.Utils.EntityUtils.GetAll(condicionalItemControle,
                                                                       ExpressionList.New(() => condicionalItemControle.CodAtendimentoItem,
                                                                       () => condicionalItemControle.QuantidadeDevolvida,
                                                                       () => condicionalItemControle.QuantidadeRestante),
                                                                       DetachedCriteria.New(() => condicionalItemControle.Condicional.Id == CondicionalDevolucao.Condicional.Id,
                                                                       () => condicionalItemControle.Condicional.Empresa.Id == CondicionalDevolucao.Condicional.Empresa.Id));

                foreach (CondicionalItemControleVW condicionalItemControle2 in itemControle)
                {

                    // Fully settled items are skipped, so running this again after everything is
                    // returned changes nothing.
                    if (condicionalItemControle2.QuantidadeRestante <= 0)
                        continue;

                    var atendimentoItem = new AtendimentoItemVO();
                    var itemAtendimento = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(atendimentoItem,
                                                                        ExpressionList.New(() => atendimentoItem.Id,
                                                                        () => atendimentoItem.Atendimento.Id,
                                                                        () => atendimentoItem.Atendimento.Empresa.Id),
                                                                        DetachedCriteria.New(() => atendimentoItem.Id == condicionalItemControle2.CodAtendimentoItem));

                    var condicionalDevolucao = new CondicionalItemVO();
                    // Same lookup as in FinalizarCondicional, also loading the atendimento and
                    // empresa ids of the linked atendimento item.
                    var condicionalItem = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<CondicionalItemVO>(condicionalDevolucao,
                                                                   ExpressionList.New(() => condicionalDevolucao.AtendimentoItem.Id,
                                                                   () => condicionalDevolucao.AtendimentoItem.Atendimento.Id,
                                                                   () => condicionalDevolucao.AtendimentoItem.Atendimento.Empresa.Id,
                                                                   () => condicionalDevolucao.CondicionalDevolucao.Id,
                                                                   () => condicionalDevolucao.CondicionalDevolucao.Condicional.Id,
                                                                   () => condicionalDevolucao.QuantidadeConfirmada,
                                                                   () => condicionalDevolucao.QuantidadeDevolvida,
                                                                   () => condicionalDevolucao.DataHora,
                                                                   () => condicionalDevolucao.IsConfirmado),
                                                                   DetachedCriteria.New(() => condicionalDevolucao.AtendimentoItem.Id == itemAtendimento.Id,
                                                                   () => condicionalDevolucao.CondicionalDevolucao.Id == CondicionalDevolucao.Id,
                                                                   () => condicionalDevolucao.CondicionalDevolucao.Condicional.Empresa.Id == Condicional.Empresa.Id));

                    if (condicionalItem != null)
                        condicionalItem.MakeLoaded();
                    else
                        condicionalItem = new CondicionalItemVO();

                    condicionalItem.CondicionalDevolucao = CondicionalDevolucao;
                    condicionalItem.AtendimentoItem = itemAtendimento;
                    // Example: an existing row with 1 returned and a remainder of 3 ends with
                    // QuantidadeDevolvida 4; QuantidadeConfirmada is not touched.
                    condicionalItem.QuantidadeDevolvida += condicionalItemControle2.QuantidadeRestante;
                    condicionalItem.DataHora = DateTime.Now;
                    // Stays unconfirmed until ConfirmarCondicional flags it.
                    condicionalItem.IsConfirmado = false;

                    SaveCondicionalItem(condicionalItem);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }


        /// <summary>
        /// Método responsável por cancelar o item selecionado
        /// </summary>
        private void CancelarItem()
        {

            // Without a return key there is nothing to cancel; the method returns quietly, with no
            // message and no transaction opened.
            if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenCondicionalDevolucaoPrimaryKey.StatelessValue)))
                return;

            using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)) as Veltatec.Data.Framework.Manager.IEntityManager)
            {
                try
                {
                    manager.BeginTransaction();

                    // The grid selection picks which control-view record, and so which atendimento
                    // item, is cancelled.
                    RowSelectionModel sm = gridVisaoGeral.RowSelecionModel;

                    // With no row selected the method throws; the catch below rolls back and
                    // rethrows.
                    if (sm.SelectedIndex >= 0)
                    {
                        //buscar condicional
                        if (CondicionalDevolucao == null)
                        {
                            var condicionalDevolucao = new CondicionalDevolucaoVO();
                            // Loads only the Id of the return, through the same manager, using the
                            // hidden key as the lookup key.
                            CondicionalDevolucao = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<CondicionalDevolucaoVO>(manager, condicionalDevolucao, ExpressionList.New(() => condicionalDevolucao.Id), DetachedCriteria.NewFromKeys(condicionalDevolucao, FormaterUtils.FormatString(hiddenCondicionalDevolucaoPrimaryKey.StatelessValue)));
                        }

                        var condicionalItemControle = new CondicionalItemControleVW();
                        // The selected record id is used as the key of the control-view row; only
                        // its CodAtendimentoItem is needed for the delete filter.
                        var itemControle = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<CondicionalItemControleVW>(manager, condicionalItemControle, ExpressionList.New(() => condicionalItemControle.CodAtendimentoItem), DetachedCriteria.NewFromKeys(condicionalItemControle, sm.SelectedRecordID));

                        var condicionalItens = new CondicionalItemVO();
                        // Only rows with IsConfirmado false are selected, so quantities already
                        // confirmed by ConfirmarCondicional are never removed here.
                        var condicionalItensDeletados = manager.GetAll(condicionalItens,
                                                                       ExpressionList.New(() => condicionalItens.Id),
                                                                       DetachedCriteria.New(() => condicionalItens.CondicionalDevolucao.Id == CondicionalDevolucao.Id,
                                                                       () => condicionalItens.AtendimentoItem.Id == itemControle.CodAtendimentoItem,
                                                                       () => condicionalItens.IsConfirmado == false));

                        // Deletes every matching row of this return for that item, both the
                        // confirmed-quantity and the returned-quantity ones.
                        foreach (var item in condicionalItensDeletados)
                            manager.Delete(item);

                        manager.CommitTransaction();

                        // Returns right after commit; an exception from any step above instead
                        // reaches the catch, which rolls back.
                        return;
                    }
                    else
                    {
                        throw new Exception("Nenhum item selecionado.");
                    }
                }
                catch
                {
                    manager.RollbackTransaction();

                    throw;
                }
            }
        }
    }
}
