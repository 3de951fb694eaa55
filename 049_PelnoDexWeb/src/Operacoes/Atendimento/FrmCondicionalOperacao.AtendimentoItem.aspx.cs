/*
 * Handles the item side of the condicional operation page: opening the item window to include or
 * edit a product packaging, confirming the quantity, and cancelling an item. The include and edit
 * handlers write the chosen mode into a hidden field and fill the window. The confirm direct
 * method reads that mode back, validates the quantity and the product, and collects supervisor
 * liberações, including stock shortfalls, before asking for them to be verified. Cancelling checks
 * that the selected item has no movement and is not the last one, then shows the desistência
 * motive control. FinalizarCancelar removes the item inside a transaction and refreshes stock,
 * totals and grid.
 */
#region Usings

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Utils;

#endregion

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicionalOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region Eventos

        /// <summary>
        /// Called from the client with a boolean. It does not save the item itself: it checks the
        /// input, builds the item in memory, queues the liberações the change needs and hands them
        /// to OperacaoLiberacaoControl for verification. Every failure, including the validation
        /// messages below, ends in the catch and is shown as an error notification.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void btnConfirmarAtendimentoItem_Click(bool value)
        {
            try
            {
                // A false value ends the call before any state is touched, so the pending
                // liberação list from an earlier call stays as it was.
                if (!value)
                {
                    return;
                }

                // Starts a fresh round of liberações before this call adds its own, so entries
                // from a previous confirmation are not verified again.
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                decimal quantidade = txtQuantidadeProdutoEmbalagemAtendimentoItem.GetDecimalValue();
                // Zero and negative values are rejected. Focus is moved to the quantity box before
                // throwing, so the user lands on the field named in the message.
                if (quantidade <= 0)
                {
                    txtQuantidadeProdutoEmbalagemAtendimentoItem.Focus();
                    throw new Exception("Quantidade deve ser maior que zero.");
                }

                // When the Condicional property holds nothing, a new entity is keyed from the
                // decrypted primary key kept in the hidden field, so the remaining steps always
                // have a key to load from.
                if (Condicional == null)
                {
                    Condicional = new CondicionalVO();
                    Condicional.SetPrimaryKey(EncryptUtils.Decrypt(hiddenCondicionalPrimaryKey.StatelessValue.FormatString()));
                }

                CondicionalVO condicionalVO = new CondicionalVO();
                // Fills the condicional with only the id paths listed: its own id, its company and
                // its atendimento with operation and company. These are the fields that the
                // duplicate check, the item's Atendimento and the liberação calls below read.
                Condicional = EntityUtils.FillEntity<CondicionalVO>(Condicional, ExpressionList.New(() => condicionalVO.Id,
                                                          () => condicionalVO.Empresa.Id,
                                                          () => condicionalVO.Atendimento.Id,
                                                          () => condicionalVO.Atendimento.Empresa.Id,
                                                          () => condicionalVO.Atendimento.Operacao.Id,
                                                          () => condicionalVO.Atendimento.Operacao.Empresa.Id));

                // The mode comes from the hidden field written by the include or edit button
                // handler, not from a parameter, because this method runs as a separate client
                // call.
                int hiddenAtendimentoItemOperacaoValue = hiddenAtendimentoItemOperacao.StatelessValue.FormatString().ToInteger();
                AtendimentoItemVO atendimentoItemVO = null;
                // Include branch: builds a new item from the packaging picked in the search box,
                // loading only id, description and product id and description.
                if (hiddenAtendimentoItemOperacaoValue == OperacaoTipoEnum.Incluir.ToInteger())
                {
                    atendimentoItemVO = new AtendimentoItemVO();
                    ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
                    ProdutoEmbalagemVO produtoEmbalagem = txtProdutoEmbalagemAtendimentoItem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemVO.Id,
                                                                                                                           () => produtoEmbalagemVO.Descricao,
                                                                                                                           () => produtoEmbalagemVO.Produto.Id,
                                                                                                                           () => produtoEmbalagemVO.Produto.Descricao));

                    // The same packaging may appear only once per condicional. A duplicate is
                    // refused here, before any price table lookup or liberação is queued.
                    if (CondicionalBusiness.HasProdutoEmbalagemCondicional(produtoEmbalagem, Condicional))
                    {
                        txtProdutoEmbalagemAtendimentoItem.Focus();
                        throw new Exception("Produto embalagem já está presente no condicional.");
                    }

                    // New items take the default price table of the logged-in company. Without one
                    // configured, the include stops with an error.
                    TabelaPrecoVO tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(PageUtils.GetEmpresaLogada(this.Page));
                    if (tabelaPreco == null)
                    {
                        throw new Exception("Tabela de preço padrão não configurada.");
                    }

                    atendimentoItemVO.IdTabelaPreco = tabelaPreco.Id;
                    atendimentoItemVO.ProdutoEmbalagem = produtoEmbalagem;
                    atendimentoItemVO.Atendimento = Condicional.Atendimento;
                    // Queues the include liberação with the packaging, the condicional and the
                    // requested quantity, so a supervisor rule can be checked before the item is
                    // accepted.
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.IncluirAtendimentoItemCondicional(produtoEmbalagem, Condicional, quantidade));
                }
                else if (hiddenAtendimentoItemOperacaoValue == OperacaoTipoEnum.Editar.ToInteger())
                {
                    // Edit branch: the item is rebuilt from the encrypted key that
                    // OperacaoAtendimentoItem stored when the edit window was opened. The key is
                    // decrypted here.
                    AtendimentoItemVO itemVO = new AtendimentoItemVO();
                    atendimentoItemVO = EntityUtils.FillEntity<AtendimentoItemVO>(itemVO, hiddenAtendimentoItemPrimaryKey.StatelessValue.FormatString().Decrypt(),
                                                                                ExpressionList.New(() => itemVO.ProdutoEmbalagem.Id,
                                                                                () => itemVO.ProdutoEmbalagem.Descricao,
                                                                                () => itemVO.ProdutoEmbalagem.Produto.Id,
                                                                                () => itemVO.ProdutoEmbalagem.Produto.Descricao,
                                                                                () => itemVO.Atendimento.Id,
                                                                                () => itemVO.Atendimento.Empresa.Id,
                                                                                () => itemVO.IdTabelaPreco,
                                                                                () => itemVO.Quantidade));

                    // The grid's selected record id is used as the key of the control view row,
                    // which supplies the original and remaining quantities for the item.
                    RowSelectionModel selectionModel = gridVisaoGeral.RowSelecionModel;
                    CondicionalItemControleVW condicionalItemControleVW = new CondicionalItemControleVW();
                    CondicionalItemControleVW condicionalItemControle = EntityUtils.GetEntityByCriteria<CondicionalItemControleVW>(condicionalItemControleVW, ExpressionList.New<CondicionalItemControleVW>(() => condicionalItemControleVW.CodAtendimentoItem,
                                                                                                                                                                                                          () => condicionalItemControleVW.Quantidade,
                                                                                                                                                                                                          () => condicionalItemControleVW.QuantidadeRestante),
                                                                                                                                                                                                          DetachedCriteria.NewFromKeys<CondicionalItemControleVW>(condicionalItemControleVW, selectionModel.SelectedRecordID));
                    // The part of the item already confirmed or returned, which the new quantity
                    // may not go below. For example, with a stored quantity of 10 and 4 remaining,
                    // 6 has moved. A new quantity of 5 gives 5 - 6 = -1 and is refused, while 6 or
                    // more passes.
                    decimal quantidadeApurada = atendimentoItemVO.Quantidade - condicionalItemControle.QuantidadeRestante;
                    if ((quantidade - quantidadeApurada) < 0)
                    {
                        txtQuantidadeProdutoEmbalagemAtendimentoItem.Focus();
                        throw new Exception(string.Format("A atendimento item possui movimentação que limita a alteração de quantidade ao mínimo de {0}.", quantidadeApurada.FormatDecimalFlex()));
                    }

                    // Queues the edit liberação with the item still holding its stored quantity
                    // and the new quantity passed separately.
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.EditarAtendimentoItemCondicional(atendimentoItemVO, Condicional, quantidade));
                }

                // The new quantity is written only now, after both branches, so the edit check
                // above compared against the stored value. The stock check then uses the requested
                // amount.
                atendimentoItemVO.Quantidade = quantidade;
                // The stock validation returns null when there is nothing to report. Otherwise it
                // returns one entry per shortfall.
                var atendimentoItemsEstoque = PelnoDex.Web.Util.Operacoes.Atendimento.AtendimentoUtils.ValidaAtendimentoItemEstoque(atendimentoItemVO);
                if (atendimentoItemsEstoque != null)
                {
                    foreach (var atendimentoItemEstoque in atendimentoItemsEstoque)
                    {
                        // Each shortfall becomes a ProdutoSemEstoque liberação, carrying the
                        // packaging, its current stock and the quantity just entered.
                        OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ProdutoSemEstoque(atendimentoItemEstoque.AtendimentoItem.ProdutoEmbalagem, atendimentoItemEstoque.ProdutoConsultaVW.EstoqueAtual, quantidade));
                    }
                }
                // Hands all liberações gathered in this call over for verification. Nothing in
                // this method persists the item.
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception caughtException)
            {
                ControlUtils.ShowNotificationError(caughtException);
            }
        }

        /// <summary>
        /// Stores the include mode in the hidden field first, so the later confirm call and
        /// LiberacaoAceita know which branch to take. Then the window is prepared for a blank
        /// entry.
        /// </summary>
        private void btnIncluirAtendimentoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                hiddenAtendimentoItemOperacao.StatelessValue = OperacaoTipoEnum.Incluir.ToInteger();
                OperacaoAtendimentoItem(OperacaoTipoEnum.Incluir);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Stores the edit mode for the later confirm call. OperacaoAtendimentoItem throws when no
        /// row is selected, and the catch turns that into a notification.
        /// </summary>
        private void btnEditarAtendimentoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                hiddenAtendimentoItemOperacao.StatelessValue = OperacaoTipoEnum.Editar.ToInteger();
                OperacaoAtendimentoItem(OperacaoTipoEnum.Editar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Runs the checks for cancelling the selected item but does not delete anything. When they
        /// pass, it opens the desistência motive control for the user to give a reason.
        /// </summary>
        public void btnExcluirAtendimentoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel selectionModel = gridVisaoGeral.RowSelecionModel;
                if (selectionModel.SelectedIndex >= 0)
                {
                    var criteria = new CondicionalItemControleVW();
                    // Loads the control view row for the selected grid record, including the
                    // condicional key that is passed to the motive control later.
                    CondicionalItemControleVW condicionalItemControle = EntityUtils.GetEntityByCriteria<CondicionalItemControleVW>(criteria, ExpressionList.New<CondicionalItemControleVW>(() => criteria.CodAtendimentoItem,
                                                                                                                                                                                  () => criteria.Quantidade,
                                                                                                                                                                                  () => criteria.QuantidadeRestante,
                                                                                                                                                                                  () => criteria.Condicional.Id,
                                                                                                                                                                                  () => criteria.Condicional.Empresa.Id),
                                                                                                                                                                                  DetachedCriteria.NewFromKeys<CondicionalItemControleVW>(criteria, selectionModel.SelectedRecordID));
                    // A remaining quantity different from the original means part of the item was
                    // confirmed or returned. For example, 10 against 8 blocks the cancel, and only
                    // 10 against 10 lets it go on.
                    if (condicionalItemControle.Quantidade != condicionalItemControle.QuantidadeRestante)
                    {
                        throw new Exception("Não é possível excluir um item que tenha sido confirmado ou devolvido.");
                    }

                    AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
                    // The item itself is loaded by the id taken from the view row, with its
                    // atendimento and company, to count the products of that atendimento.
                    AtendimentoItemVO atendimentoItem = EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(atendimentoItemVO, ExpressionList.New(() => atendimentoItemVO.Id,
                                                                                            () => atendimentoItemVO.Atendimento.Id,
                                                                                            () => atendimentoItemVO.Atendimento.Empresa.Id),
                                                                                            DetachedCriteria.New(() => atendimentoItemVO.Id == condicionalItemControle.CodAtendimentoItem));

                    // With one product or fewer in the atendimento, cancelling would leave the
                    // condicional empty, so the request is refused.
                    int atendimentoItemCount = AtendimentoBusiness.GetCountProdutos(atendimentoItem.Atendimento);
                    if (atendimentoItemCount <= 1)
                    {
                        // A condicional deve conter ao menos um item
                        throw new Exception("A condicional deve conter ao menos um item.");
                    }

                    // Mostrar motivos de desistência
                    ucDesistenciaMotivo.ShowAtendimento(atendimentoItem.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItemCondicional, condicionalItemControle.Condicional.PrimaryKey);
                }
                else
                {
                    // Reached when the grid has no selected row (SelectedIndex below zero).
                    throw new Exception("É necessário selecionar uma embalagem.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Deletes the selected item inside its own entity manager transaction, then refreshes
        /// stock, totals and the grid. The logged-in company and user are read before the
        /// transaction starts and are passed to the business delete.
        /// </summary>
        protected void FinalizarCancelar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivoEnum)
        {
            EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // The transaction is opened before the selection is read, so the lookups and
                    // the delete share the same manager scope.
                    manager.BeginTransaction();
                    RowSelectionModel selectionModel = gridVisaoGeral.RowSelecionModel;
                    if (selectionModel.SelectedIndex >= 0)
                    {
                        CondicionalItemControleVW condicionalItemControleVW = new CondicionalItemControleVW();
                        CondicionalItemControleVW condicionalItemControle = EntityUtils.GetEntityByCriteria<CondicionalItemControleVW>(condicionalItemControleVW, ExpressionList.New<CondicionalItemControleVW>(() => condicionalItemControleVW.CodAtendimentoItem,
                                                                                                                                                                                                                () => condicionalItemControleVW.Quantidade,
                                                                                                                                                                                                                () => condicionalItemControleVW.QuantidadeRestante),
                                                                                                                                                                                                                DetachedCriteria.NewFromKeys<CondicionalItemControleVW>(condicionalItemControleVW, selectionModel.SelectedRecordID));

                        AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
                        // Loads the item with the business layer's full item expression rather
                        // than a short list, since ExcluirAtendimentoItemCondicional receives the
                        // whole entity.
                        AtendimentoItemVO atendimentoItem = EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(atendimentoItemVO, AtendimentoBusiness.GetAtendimentoItemExpression(),
                                                                                                               DetachedCriteria.New(() => atendimentoItemVO.Id == condicionalItemControle.CodAtendimentoItem));

                        AtendimentoBusiness.ExcluirAtendimentoItemCondicional(manager, atendimentoItem, usuario, (EmpresaVO)empresa);
                        // Commits before the stock recalculation and the UI refresh, so those
                        // steps work on data that already reflects the deletion.
                        manager.CommitTransaction();
                        CalculaEstoque(atendimentoItem);
                        // The selection is cleared before totals and reload, because the cancelled
                        // row no longer exists in the grid data.
                        gridVisaoGeral.RowSelecionModel.ClearSelections();
                        CalcularTotais();
                        gridVisaoGeral.Reload();
                    }
                }
                catch
                {
                    // Any failure rolls back and is rethrown unchanged, leaving the caller to
                    // report it. The success message below is reached only when no exception
                    // leaves the block.
                    manager.RollbackTransaction();
                    throw;
                }
            }
            ControlUtils.ShowMessageBox("Item cancelado com sucesso.");
        }

        #endregion //Eventos

        #region Métodos

        /// <summary>
        /// Prepares and shows the item window for the given mode. For edit, the selected row's item
        /// is loaded and the window is put into a state where only the quantity can change. For
        /// include, the fields are cleared and the product search is enabled.
        /// </summary>
        private void OperacaoAtendimentoItem(OperacaoTipoEnum operacaoTipo)
        {
            if (operacaoTipo == OperacaoTipoEnum.Editar)
            {
                RowSelectionModel selectionModel = gridVisaoGeral.RowSelecionModel;
                if (selectionModel.SelectedIndex >= 0)
                {
                    CondicionalItemControleVW condicionalItemControleVW = new CondicionalItemControleVW();
                    // The control view row gives the remaining quantity for the labels, and its
                    // CodAtendimentoItem locates the item to load.
                    CondicionalItemControleVW condicionalItemControle = EntityUtils.GetEntityByCriteria<CondicionalItemControleVW>(condicionalItemControleVW, ExpressionList.New<CondicionalItemControleVW>(() => condicionalItemControleVW.CodAtendimentoItem,
                                                                                                                                                                                                          () => condicionalItemControleVW.Quantidade,
                                                                                                                                                                                                          () => condicionalItemControleVW.QuantidadeRestante),
                                                                                                                                                                                                          DetachedCriteria.NewFromKeys<CondicionalItemControleVW>(condicionalItemControleVW, selectionModel.SelectedRecordID));

                    AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
                    AtendimentoItemVO atendimentoItem = EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(atendimentoItemVO, ExpressionList.New(() => atendimentoItemVO.Id,
                                                                                                                                                        () => atendimentoItemVO.Descricao,
                                                                                                                                                        () => atendimentoItemVO.Quantidade,
                                                                                                                                                        () => atendimentoItemVO.ProdutoEmbalagem.Id,
                                                                                                                                                        () => atendimentoItemVO.ProdutoEmbalagem.Descricao,
                                                                                                                                                        () => atendimentoItemVO.ProdutoEmbalagem.Ean,
                                                                                                                                                        () => atendimentoItemVO.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                                                                                                                        () => atendimentoItemVO.ProdutoEmbalagem.Produto.Marca.Descricao),
                                                                                                                                                        DetachedCriteria.New(() => atendimentoItemVO.Id == condicionalItemControle.CodAtendimentoItem));

                    // The encrypted item key is kept in the hidden field, and the confirm method's
                    // edit branch decrypts it to rebuild the item.
                    hiddenAtendimentoItemPrimaryKey.StatelessValue = atendimentoItem.PrimaryKey.Encrypt();
                    // Shows the current packaging in the search box, which is then disabled: an
                    // edit may change the quantity but not the product.
                    txtProdutoEmbalagemAtendimentoItem.SearchEntity<ProdutoEmbalagemVO>(atendimentoItem.ProdutoEmbalagem);
                    // Pre-fills the quantity box with the stored quantity, so confirming without
                    // typing leaves the amount unchanged.
                    txtQuantidadeProdutoEmbalagemAtendimentoItem.SetTextValue(atendimentoItem.Quantidade, false);

                    lblQuantidade.SetTextValue(atendimentoItem.Quantidade);
                    // The remaining quantity is also kept in a hidden field, next to the label
                    // that displays it.
                    hiddenQuantidadeRestante.StatelessValue = condicionalItemControle.QuantidadeRestante.ToDecimal();
                    // Shows the remaining quantity with a second number in parentheses. With a
                    // quantity of 10 and 4 remaining, the arguments are 4 and 10 - (10 - 4) = 4.
                    lblQuantidadeRestante.SetTextNumberParenthesesNumber(condicionalItemControle.QuantidadeRestante, atendimentoItem.Quantidade - (atendimentoItem.Quantidade - condicionalItemControle.QuantidadeRestante));

                    ((Component)txtProdutoEmbalagemAtendimentoItem).Disabled = true;
                    ((Component)txtQuantidadeProdutoEmbalagemAtendimentoItem).Focus();
                    ((Component)pnlWindowAtendimentoLabels).Show();
                    // The taller window makes room for the quantity labels panel shown just above,
                    // which the include mode hides.
                    windowAtendimentoItem.Height = 170;
                }
                else
                {
                    // Edit needs a selected row. The message is raised to the button handler's
                    // catch.
                    throw new Exception("É necessário selecionar uma embalagem.");
                }
            }
            else if (operacaoTipo == OperacaoTipoEnum.Incluir)
            {
                // Include starts from empty packaging fields and a zero quantity. The confirm
                // method rejects zero, so the user must enter an amount.
                txtProdutoEmbalagemAtendimentoItem.Clear();
                txtProdutoEmbalagemAtendimentoItemDescricao.Clear();
                txtQuantidadeProdutoEmbalagemAtendimentoItem.SetTextValue(0, false);
                ((Component)txtProdutoEmbalagemAtendimentoItem).Disabled = false;
                ((Component)txtProdutoEmbalagemAtendimentoItem).Focus();
                ((Component)pnlWindowAtendimentoLabels).Hide();
                // The smaller height matches the hidden labels panel.
                windowAtendimentoItem.Height = 150;
            }

            // Both modes end by showing the window, once its fields have been set.
            windowAtendimentoItem.Show();
        }

        /// <summary>
        /// Repeats the confirmation in the mode stored in the hidden field by the include or edit
        /// handler. Any other stored value does nothing.
        /// </summary>
        private void LiberacaoAceita()
        {
            int hiddenAtendimentoItemOperacaoValue = hiddenAtendimentoItemOperacao.StatelessValue.FormatString().ToInteger();
            if (hiddenAtendimentoItemOperacaoValue == OperacaoTipoEnum.Editar.ToInteger())
            {
                // Edit mode passes Editar to ConfirmarAtendimentoItem.
                ConfirmarAtendimentoItem(OperacaoTipoEnum.Editar);
            }
            else if (hiddenAtendimentoItemOperacaoValue == OperacaoTipoEnum.Incluir.ToInteger())
            {
                // Include mode passes Incluir to ConfirmarAtendimentoItem.
                ConfirmarAtendimentoItem(OperacaoTipoEnum.Incluir);
            }
        }

        #endregion //Métodos
    }
}
