/*
 * Handles the return step of a condicional: scanning one packaging unit at a time, cancelling one
 * or all returned items, returning every remaining item, and filling the form from a stored
 * condicional. A scan goes from txtProdutoEmbalagem_SearchComplete into
 * btnConfirmarConfirmacaoUnitaria_Click. That handler finds the earliest order item that still has
 * quantity left for the packaging and adds one unit to that item's row in the current return. The
 * methods share state through the page properties Condicional and CondicionalDevolucao and through
 * hiddenCondicionalDevolucaoPrimaryKey. Every change reloads the grid or recalculates the totals.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicionalOperacao : WPGenerica
    {

        #region Eventos

            /// <summary>
            /// Confirms one scanned unit and writes it straight away. The packaging is resolved
            /// first, then the open order item, then the order item itself, then this return's row
            /// for that item, which is created or updated.
            /// </summary>
            private void btnConfirmarConfirmacaoUnitaria_Click(object sender, DirectEventArgs e)
            {

                try
                {

                    // This must run first, because every query below reads
                    // this.CondicionalDevolucao and its Condicional.
                    VerificaCondicionalDevolucao();
                

                    // produtoEmbalagemVO only gives the expression that names which property the
                    // field's entity is looked up by.
                    ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();

                    ProdutoEmbalagemVO produtoEmbalagem =
                        this.txtProdutoEmbalagemUnitario.GetEntity<ProdutoEmbalagemVO>(
                            () => produtoEmbalagemVO.Id);

                    // A code that resolves to no packaging stops the handler before any query or
                    // save runs.
                    if (produtoEmbalagem == null)
                    {
                        ControlUtils.ShowNotificationError("Produto Embalagem inválido");
                        this.txtProdutoEmbalagemUnitario.Focus();
                        return;
                    }

                    // Only one row comes back: items of this condicional and company with this
                    // packaging and QuantidadeRestante above zero, ordered by CodAtendimentoItem.
                    // For example, if items 10 and 12 both have quantity left, item 10 is used.
                    CondicionalItemControleVW condicionalItemControleVW = new CondicionalItemControleVW();
                    CondicionalItemControleVW condicionalItemControle =
                        condicionalItemControleVW.GetAll(
                            ExpressionList.New(() => condicionalItemControleVW.CodAtendimentoItem,
                            () => condicionalItemControleVW.QuantidadeDevolvida),
                            DetachedCriteria.New<CondicionalItemControleVW>(
                                o =>
                                    o.Condicional.Id == this.CondicionalDevolucao.Condicional.Id &&
                                    o.Condicional.Empresa.Id.Equals(this.CondicionalDevolucao.Condicional.Empresa.Id) &&
                                    o.CodProdutoEmbalagem == produtoEmbalagem.Id &&
                                    o.QuantidadeRestante > 0),
                            Veltatec.Data.Framework.SqlCommand.OrderBy.New(() => condicionalItemControleVW.CodAtendimentoItem), 1).FirstOrDefault();

                    // A null result means no order item of this packaging has quantity left. The
                    // field is cleared and gets focus again after 200 ms so the next scan can go
                    // ahead.
                    if (condicionalItemControle == null)
                    {
                        ControlUtils.ShowNotificationError("Produto já finalizado ou inexistente");
                        this.txtProdutoEmbalagemUnitario.Clear();
                        ControlUtils.Call(ExtHelper.SetTimeout(this.txtProdutoEmbalagemUnitario.SetFocus(), 200));
                        return;
                    }

                    AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();

                    // Loads the order item the view pointed to, with only the listed properties
                    // filled.
                    AtendimentoItemVO atendimentoItem =
                        EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(atendimentoItemVO,
                          ExpressionList.New(() => atendimentoItemVO.Id,
                          () => atendimentoItemVO.ValorUnitarioLiquido,
                          () => atendimentoItemVO.Quantidade,
                          () => atendimentoItemVO.Atendimento.Empresa.Id,
                          () => atendimentoItemVO.Atendimento.Id),
                        
                          DetachedCriteria.New<AtendimentoItemVO>(
                              o => o.Id == condicionalItemControle.CodAtendimentoItem)
                        );

                    CondicionalItemVO condicionalItemVO = new CondicionalItemVO();
                    // Looks for the row linking this order item to the current return. Its company
                    // filter uses this.Condicional rather than CondicionalDevolucao.Condicional.
                    CondicionalItemVO condicionalItem =
                        EntityUtils.GetEntityByCriteria<CondicionalItemVO>(condicionalItemVO,
                                ExpressionList.New(() => condicionalItemVO.AtendimentoItem.Id,
                                () => condicionalItemVO.CondicionalDevolucao.Id,
                                () => condicionalItemVO.CondicionalDevolucao.Condicional.Id,
                                () => condicionalItemVO.QuantidadeConfirmada,
                                () => condicionalItemVO.QuantidadeDevolvida,
                                () => condicionalItemVO.DataHora,
                                () => condicionalItemVO.IsConfirmado),
                                DetachedCriteria.New<CondicionalItemVO>(
                                o => o.AtendimentoItem.Id == atendimentoItem.Id &&
                                     o.CondicionalDevolucao.Id == this.CondicionalDevolucao.Id &&
                                     o.CondicionalDevolucao.Condicional.Empresa.Id.Equals(
                                         this.Condicional.Empresa.Id))
                            );

                    if (condicionalItem != null)
                    {
                        // An existing row is marked as loaded before the save. Otherwise a fresh
                        // row is built, and its returned quantity starts from the default value.
                        condicionalItem.MakeLoaded();
                    }
                    else
                    {
                        condicionalItem = new CondicionalItemVO();
                    }

                    condicionalItem.CondicionalDevolucao = this.CondicionalDevolucao;
                    condicionalItem.AtendimentoItem = atendimentoItem;
                    // Each scan adds exactly one unit, so two scans that land on the same order
                    // item give a returned quantity of 2.
                    condicionalItem.QuantidadeDevolvida += 1;
                    condicionalItem.DataHora = DateTime.Now;
                    // The row goes back to unconfirmed on every scan, even if it had been
                    // confirmed before.
                    condicionalItem.IsConfirmado = false;
                    SaveCondicionalItem(condicionalItem);

                    // The grid selection is cleared so no stale row stays selected after the
                    // change.
                    RowSelectionModel sm = this.gridVisaoGeral.RowSelecionModel;
                    sm.ClearSelections();
                
                    ControlUtils.ShowNotification("Produto Confirmado!", Icon.Accept, 3500);
                    CalcularTotais();
                    this.txtProdutoEmbalagemUnitario.Clear();
                    ControlUtils.Call(ExtHelper.SetTimeout(this.txtProdutoEmbalagemUnitario.SetFocus(), 200));
                }
                catch (Exception exception)
                {
                    // Any failure appears only as a notification. Anything already saved in this
                    // handler is not undone.
                    ControlUtils.ShowNotificationError(exception.Message);
                }
            }

            

            
            /// <summary>
            /// The client calls this with the user's answer to a confirmation. False returns
            /// without doing anything.
            /// </summary>
            [global::Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
            public void btnCancelarItem_Click(bool value)
            {
                try
                {
                    if (!value) return;
                    // After the item is cancelled, the grid is reloaded before the totals are
                    // recalculated.
                    CancelarItem();
                    this.gridVisaoGeral.Reload();
                    CalcularTotais();
                }
                catch (Exception exception)
                {
                    ControlUtils.ShowMessageBox(exception);
                } 
            }

            [global::Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
            public void btnCancelarTodosItens_Click(bool value)
            {
                try
                {
                    if (!value) return;
                    // Once the whole operation is cancelled, the hidden return key is emptied, so
                    // the page no longer points to that return.
                    CancelarOperacao();
                    this.hiddenCondicionalDevolucaoPrimaryKey.Value = "";
                    this.gridVisaoGeral.Reload();
                    CalcularTotais();
                }
                catch (Exception exception)
                {
                    ControlUtils.ShowMessageBox(exception);
                }
            }

            /// <summary>
            /// Returns every item still remaining after confirmation, then refreshes the grid and
            /// the totals.
            /// </summary>
            [global::Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
            public void btnDevolverTodos_Click(bool value)
            {
                try
                {
                    if (!value) return;
                    DevolverTodosItensRestantes();
                    this.gridVisaoGeral.Reload();
                    CalcularTotais();
                }
                catch (Exception exception)
                {
                    ControlUtils.ShowMessageBox(exception);
                }
            }

        #endregion

        #region Métodos


            /// <summary>
            /// The entity argument is ignored. An empty description means the search did not
            /// resolve a packaging. Null sender and event arguments are passed on because the click
            /// handler does not read them.
            /// </summary>
            private void txtProdutoEmbalagem_SearchComplete(IEntity entity = null)
            {
                try
                {
                    if (StringUtils.IsEmpty(this.txtProdutoEmbalagemUnitarioDescricao.Text))
                        throw new Exception("Produto Embalagem Inválido");

                    btnConfirmarConfirmacaoUnitaria_Click(null, null);
                }
                catch (Exception exception)
                {
                    ControlUtils.ShowNotificationError(exception.Message);
                }
            }

            /// <summary>
            /// Fills Condicional by primary key with only the listed properties, so any other
            /// property read later is not loaded here. The header and address fields are then
            /// copied from it.
            /// </summary>
            private void LoadCondicional(string primaryKey)
            {
                CondicionalVO condicionalVO = new CondicionalVO();
                this.Condicional = EntityUtils.FillEntity(condicionalVO, primaryKey,
                    ExpressionList.New(() => condicionalVO.Atendimento.Empresa.Id,
                    () => condicionalVO.Atendimento.Cliente.Id,
                    () => condicionalVO.Atendimento.Cliente.Pessoa.NomeRazao,
                    () => condicionalVO.Atendimento.Vendedor.Id,
                    () => condicionalVO.Atendimento.Vendedor.PessoaFisica.Pessoa.ApelidoFantasia,
                    () => condicionalVO.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                    () => condicionalVO.Atendimento.Id,
                    () => condicionalVO.Atendimento.Operacao.Id,
                    () => condicionalVO.Atendimento.Operacao.Empresa.Id,
                    () => condicionalVO.Estado,
                    () => condicionalVO.DataCondicional,
                    () => condicionalVO.RetornoCondicional,

                    () => condicionalVO.Cep,
                    () => condicionalVO.Endereco,
                    () => condicionalVO.Numero,
                    () => condicionalVO.Complemento,
                    () => condicionalVO.Bairro,
                    () => condicionalVO.Municipio,
                    () => condicionalVO.Fone)
                    );
                this.txtCliente.SetTextValue(this.Condicional.Atendimento.Cliente);
                this.txtVendedor.SetTextValue(this.Condicional.Atendimento.Vendedor);
                this.txtCodCondicional.SetTextValue(this.Condicional.Id, false);
                this.txtCodAtendimento.SetTextValue(this.Condicional.Atendimento.Id, false);
                this.txtEstado.SetTextValue(EnumUtils.Description(this.Condicional.Estado), false);
                this.txtDataCondicional.SetTextValue(this.Condicional.DataCondicional);
                this.txtDataRetorno.SetTextValue(this.Condicional.RetornoCondicional);

                this.txtCep.Text = this.Condicional.Cep;
                this.txtEndereco.SetTextValue(this.Condicional.Endereco, false);
                this.txtNumero.SetTextValue(this.Condicional.Numero, false);
                this.txtComplemento.SetTextValue(this.Condicional.Complemento, false);
                // The neighbourhood and municipality are resolved through entity searches instead
                // of being set as plain text.
                this.txtBairro.SearchEntity<BairroVO>(this.Condicional.Bairro);
                this.txtMunicipio.SearchEntity<MunicipioVO>(this.Condicional.Municipio);
                this.txtFone.SetTextValue(this.Condicional.Fone, false);
            }


            /// <summary>
            /// Puts the page into detail mode: the action, confirm and cancel buttons are hidden
            /// and only Voltar stays. For btnAcoes, both Hidden and Visible are set.
            /// </summary>
            private void OperacaoDetalhar()
            {
                this.btnAcoes.Hidden = true;
                this.btnAcoes.Visible = false;
                this.btnVoltar.Hidden = false;
                this.btnConfirmar.Hidden = true;
                this.btnCancelar.Hidden = true;
            }

            /// <summary>
            /// Creates and saves a new unconfirmed return for the current Condicional, stamped with
            /// the current time and the logged-in user.
            /// </summary>
            private void GerarNovaDevolucao()
            {
                var entityExtraTratament = new CondicionalDevolucaoVO();
                entityExtraTratament.Condicional = this.Condicional;
                entityExtraTratament.DataCondicionalDevolucao = DateTime.Now;
                entityExtraTratament.UsuarioLogado = this.Page.GetUsuarioLogado();
                entityExtraTratament.IsConfirmado = false;
                EntityUtils.SaveSingleOperation(entityExtraTratament);
                // The saved record becomes the page's current return, and its key goes into the
                // hidden field so later requests can find it.
                this.CondicionalDevolucao = entityExtraTratament;
                this.hiddenCondicionalDevolucaoPrimaryKey.SetValueCall(CondicionalDevolucao.PrimaryKey);
            }

        #endregion

    }
}
