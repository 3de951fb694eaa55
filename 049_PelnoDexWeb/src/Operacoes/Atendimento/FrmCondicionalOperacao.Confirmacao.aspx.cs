/*
 * Code-behind for the confirmation step of a conditional (goods handed out on approval): it adds
 * or edits the items handed out, records how much of each item is confirmed or returned, and
 * closes or cancels the operation. Each change to items or returns is followed by a stock
 * recalculation for the affected packagings under the conditional entry and exit operation types.
 * Several handlers rely on the page's current Condicional and CondicionalDevolucao and on
 * VerificaCondicionalDevolucao running first. Errors surface to the user as message boxes or
 * notifications, not as unhandled exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using RowSelectionModel = Ext.Net.RowSelectionModel;
using WPGenericaBase = PelnoDex.Web.Gui.Web.Pages.WPGenerica;
using OperacaoTipoEnum = PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum;

namespace PelnoDex.Web.Operacoes.Atendimento {
	public partial class FrmCondicionalOperacao : WPGenericaBase {
		#region Métodos

		/// <summary>
		/// Saves the item window in edit or include mode, then recalculates stock and totals,
		/// reloads the grid and hides the window. If the mode is neither, atendimentoItem stays
		/// null, so the stock step is skipped but totals, grid and window still update.
		/// </summary>
		private void ConfirmarAtendimentoItem(OperacaoTipoEnum operacaoTipo) {
			var usuario = PageUtils.GetUsuarioLogado(Page);
			var empresa = PageUtils.GetEmpresaLogada(Page);
			AtendimentoItemVO atendimentoItem = null;

			if (operacaoTipo == OperacaoTipoEnum.Editar) {
				var selectionModel = gridVisaoGeral.RowSelecionModel;

				// Editing needs a selected grid row; its record keys identify the control-view row
				// that links to the item.
				if (!(selectionModel.SelectedIndex < 0)) {
					var condicionalItemControleVW = new CondicionalItemControleVW();
					var condicionalItemControle = condicionalItemControleVW.GetEntityByCriteria<CondicionalItemControleVW>(
						ExpressionList.New(
							() => condicionalItemControleVW.CodAtendimentoItem,
							() => condicionalItemControleVW.Quantidade,
							() => condicionalItemControleVW.QuantidadeRestante),
						DetachedCriteria.NewFromKeys(condicionalItemControleVW, selectionModel.SelectedRecordID)
					);

					var atendimentoItemVO = new AtendimentoItemVO();
					atendimentoItem = atendimentoItemVO.GetEntityByCriteria(
						AtendimentoBusiness.GetAtendimentoItemExpression(),
						DetachedCriteria.New(() => atendimentoItemVO.Id == condicionalItemControle.CodAtendimentoItem)
					);

					var qtdeEditada = txtQuantidadeProdutoEmbalagemAtendimentoItem.GetDecimalValue();
					// The part of the item already moved is its quantity minus what remains.
					// Example: quantity 10 and remaining 4 give 6, so editing to 5 throws because
					// 5 - 6 < 0, while 6 or more passes.
					var qtdeSalvaAgrupada = atendimentoItem.Quantidade - condicionalItemControle.QuantidadeRestante;

					if (qtdeEditada - qtdeSalvaAgrupada < 0) {
						txtQuantidadeProdutoEmbalagemAtendimentoItem.Focus();
						throw new Exception(
							$"A atendimento item possui movimentação que limita a alteração de quantidade ao mínimo de {(atendimentoItem.Quantidade - condicionalItemControle.QuantidadeRestante).FormatDecimalFlex()}.");
					}

					AtendimentoBusiness.EditarAtendimentoItemCondicional(atendimentoItem, qtdeEditada, usuario, empresa);
				}
				else {
					throw new Exception("É necessário selecionar uma embalagem.");
				}
			}
			else if (operacaoTipo == OperacaoTipoEnum.Incluir) {
				var produtoEmbalagemVO = new ProdutoEmbalagemVO();
                // Only the Id is loaded; it is the only field the include call receives from this
                // lookup.
                var produtoEmbalagem = txtProdutoEmbalagemAtendimentoItem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemVO.Id));

				if (produtoEmbalagem == null) {
					txtProdutoEmbalagemAtendimentoItem.Focus();
					throw new Exception("Selecione uma embalagem.");
				}

				var quantidade = txtQuantidadeProdutoEmbalagemAtendimentoItem.GetDecimalValue();
				if (quantidade <= 0) {
					txtQuantidadeProdutoEmbalagemAtendimentoItem.Focus();
					throw new Exception("A quantidade deve ser maior que zero.");
				}

				var condicionalVO = new CondicionalVO();
				// The Vendedor and Empresa ids are filled on the conditional's Atendimento before
				// it is passed on as the owner of the new item.
				var atendimento = Condicional.FillEntity(ExpressionList.New(()=>condicionalVO.Atendimento.Vendedor.Id,
					() => condicionalVO.Atendimento.Empresa.Id)).Atendimento;

				atendimentoItem = AtendimentoBusiness.IncluirAtendimentoItemCondicional(atendimento, produtoEmbalagem, quantidade, usuario, empresa);
			}

			CalculaEstoque(atendimentoItem);
			CalcularTotais();
			gridVisaoGeral.Reload();
			windowAtendimentoItem.Hide();
		}

		/// <summary>
		/// Null-safe, so a failed or skipped edit triggers no recalculation. It covers one
		/// packaging within the item's Atendimento, from the item's inclusion date onward.
		/// </summary>
		private void CalculaEstoque(AtendimentoItemVO atendimentoItem) {
			if (atendimentoItem != null) {
				EstoqueBusiness.ExecuteProcedureCalcularEstoque(atendimentoItem.Atendimento.Empresa,
					atendimentoItem.Atendimento.Id,
					new List<double?>() { atendimentoItem.ProdutoEmbalagem.Id },
					new[] { TipoOperacaoEstoqueEnum.CondicionalSaida, TipoOperacaoEstoqueEnum.CondicionalEntrada },
					null,
					atendimentoItem.DataInclusao,
					null);
			}
		}

		/// <summary>
		/// Shows the current-items and balance panels once the conditional has at least one return
		/// for its company. With zero returns the panels are left as they were, and a failed count
		/// is reported as a notification.
		/// </summary>
		private void LiberaInformacoes() {
			try {
				CondicionalDevolucaoVO condicionalDevolucaoVO = new CondicionalDevolucaoVO();
				int qtd = condicionalDevolucaoVO.Count<CondicionalDevolucaoVO>(
					() => condicionalDevolucaoVO.Id,
					DetachedCriteria.New(
						() => condicionalDevolucaoVO.Condicional.Id == Condicional.Id,
						() => condicionalDevolucaoVO.Condicional.Empresa.Id == Condicional.Empresa.Id));

				if (qtd > 0) {
					pnlItensAtuais.Visible = true;
					pnlSaldoAtual.Visible = true;
				}
			}
			catch (Exception ex) {
				ControlUtils.ShowNotificationError(ex);
			}
		}
		#endregion

		#region Métodos de Evento

		/// <summary>
		/// A false value ends the handler with no action.
		/// </summary>
		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
		public void btnConfirmar_Click(bool value) {
			try {
				if (!value) return;

				// Finalization runs before the return check, so it has already happened if the
				// "Sem Devolução" exception is thrown next.
				if (chkFinalizarCondicional.Checked) {
					FinalizarCondicional();
				}

				if (StringUtils.IsEmpty(hiddenCondicionalDevolucaoPrimaryKey.StatelessValue.FormatString())) {
					throw new Exception("Sem Devolução");
				}

				// When the page was opened with a PrimaryKey in the query string, that key is
				// copied into the hidden field before ConfirmarCondicional is called.
				if (Request.QueryString["PrimaryKey"] != null) {
					hiddenCondicionalPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
					ConfirmarCondicional();
				}

				//Recalculando estoque
				CondicionalItemVO condicionalItemEstoqueVO = new CondicionalItemVO();
				// Only each return item's packaging id is loaded, to build the list of products
				// whose stock must be recalculated.
				IList<CondicionalItemVO> lstCondicionalItensVO = condicionalItemEstoqueVO.GetAll<CondicionalItemVO>(ExpressionList.New(() => condicionalItemEstoqueVO.AtendimentoItem.ProdutoEmbalagem.Id),
					 DetachedCriteria.New(() => condicionalItemEstoqueVO.CondicionalDevolucao.Id == CondicionalDevolucao.Id));

				// Distinct packaging ids stop a product from being recalculated twice when several
				// return items share it. The run is keyed by the return's Id and starts from the
				// return date.
				EstoqueBusiness.ExecuteProcedureCalcularEstoque(CondicionalDevolucao.Condicional.Empresa,
					CondicionalDevolucao.Id,
					lstCondicionalItensVO.Select(x => x.AtendimentoItem.ProdutoEmbalagem.Id).Distinct().ToList(),
					new[] { TipoOperacaoEstoqueEnum.CondicionalEntrada, TipoOperacaoEstoqueEnum.CondicionalSaida },
					null,
					CondicionalDevolucao.DataCondicionalDevolucao,
					null);

				ControlUtils.ShowMessageBox("Condicional realizado com sucesso.");

				// Success destroys the parent control that hosts this page; any earlier exception
				// skips this and only shows its message.
				ControlUtils.Call(ControlUtils.GetDestroyParentControl());
			}
			catch (Exception ex) {
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
		public void btnCancelar_Click(bool value) {
			try {
				if (!value) return;

				// As with confirm, the parent control is destroyed only when cancellation does not
				// throw.
				CancelarOperacao();

				ControlUtils.Call(ControlUtils.GetDestroyParentControl());
			}
			catch (Exception ex) {
				ControlUtils.ShowMessageBox(ex);
			}
		}

		protected void btnConfirmarProduto_Click(object sender, DirectEventArgs e) {
			try {
				VerificaCondicionalDevolucao();

				// Obtém o parâmetro de devolução unitária da condicional:
				if (PreferenciaEmpresaAtendimentoBusiness.GetDevolucaoUnitariaCondicional(PageUtils.GetEmpresaLogada(Page))) {
					windowConfirmacaoUnitaria.LimpaTodosOsCamposNoContainer();
					windowConfirmacaoUnitaria.Show();
				}
				else {
					ConfirmarProduto();
				}
			}
			catch (Exception ex) {
				ControlUtils.ShowMessageBox(ex);
			}
		}

		protected void btnEditarProduto_Click(object sender, DirectEventArgs e) {
			// Unlike the other handlers, this one has no try/catch, so exceptions from
			// ConfirmarProduto are not turned into a message here.
			ConfirmarProduto();
		}

		protected void btnProdutoEmbalagemUnitario_Click(object sender, DirectEventArgs e) {
			try {
				// Runs the packaging search-complete handler with a null argument, the same logic
				// as finishing a search in that field.
				txtProdutoEmbalagem_SearchComplete(null);
			}
			catch (Exception ex) {
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		protected void btnConfirmarConfirmacao_Click(object sender, DirectEventArgs e) {
			try {
				// Checks the current return before anything is written against
				// CondicionalDevolucao.
				VerificaCondicionalDevolucao();

				ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
				ProdutoEmbalagemVO produtoEmbalagem = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemVO.Id));

				if (produtoEmbalagem == null) {
					ControlUtils.ShowMessageBox("Produto Embalagem inválido");
					txtProdutoEmbalagem.Focus();
					return;
				}

				CondicionalItemControleVW condicionalItemControleVW = new CondicionalItemControleVW();
				// Picks the item with the lowest CodAtendimentoItem that still has a remaining
				// quantity for this packaging in this conditional and company. Example: items 12
				// (remaining 0) and 15 (remaining 3) yield 15, and once all are 0 the result is
				// null.
				CondicionalItemControleVW condicionalItemControle
					= condicionalItemControleVW.GetAll<CondicionalItemControleVW>(
						ExpressionList.New(() => condicionalItemControleVW.CodAtendimentoItem),
						DetachedCriteria.New(
							() => condicionalItemControleVW.Condicional.Id == CondicionalDevolucao.Condicional.Id,
							() => condicionalItemControleVW.Condicional.Empresa.Id == CondicionalDevolucao.Condicional.Empresa.Id,
							() => condicionalItemControleVW.CodProdutoEmbalagem == produtoEmbalagem.Id,
							() => condicionalItemControleVW.QuantidadeRestante > 0),
						Veltatec.Data.Framework.SqlCommand.OrderBy.New(() => condicionalItemControleVW.CodAtendimentoItem), 1).FirstOrDefault();

				if (condicionalItemControle == null) {
					ControlUtils.ShowMessageBox("Produto já finalizado ou inexistente");
					txtProdutoEmbalagem.Focus();
					return;
				}

				AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
				AtendimentoItemVO atendimentoItem
					= atendimentoItemVO.GetEntityByCriteria<AtendimentoItemVO>(
						ExpressionList.New(() => atendimentoItemVO.Id,
							() => atendimentoItemVO.ValorUnitarioLiquido,
							() => atendimentoItemVO.Quantidade,
							() => atendimentoItemVO.Atendimento.Empresa.Id,
							() => atendimentoItemVO.Atendimento.Id),
						DetachedCriteria.New(() => atendimentoItemVO.Id == condicionalItemControle.CodAtendimentoItem));

				// The request is rejected only when both quantities are zero; a single non-zero
				// value is enough.
				if (txtQuantidadeConfirmacao.GetDecimalValue() == 0 && txtQuantidadeDevolucao.GetDecimalValue() == 0) {
					throw new Exception("A quantidade não pode ser 0");
				}

				CondicionalItemVO condicionalItemVO = new CondicionalItemVO();
				// Looks for an existing return record for this item within the current return, so
				// a second confirmation reuses it instead of creating another.
				CondicionalItemVO condicionalItem
					= condicionalItemVO.GetEntityByCriteria<CondicionalItemVO>(
						ExpressionList.New(
							() => condicionalItemVO.AtendimentoItem.Id,
							() => condicionalItemVO.CondicionalDevolucao.Id,
							() => condicionalItemVO.CondicionalDevolucao.Condicional.Id,
							() => condicionalItemVO.QuantidadeConfirmada,
							() => condicionalItemVO.QuantidadeDevolvida,
							() => condicionalItemVO.DataHora,
							() => condicionalItemVO.IsConfirmado),
						
						DetachedCriteria.New(
							() => condicionalItemVO.AtendimentoItem.Id == atendimentoItem.Id,
							() => condicionalItemVO.CondicionalDevolucao.Id == CondicionalDevolucao.Id,
							() => condicionalItemVO.CondicionalDevolucao.Condicional.Empresa.Id == Condicional.Empresa.Id));

				if (condicionalItem != null) {
					// An existing record is marked as loaded before its fields are overwritten and
					// it is passed to SaveCondicionalItem.
					condicionalItem.MakeLoaded();
				}
				else {
					condicionalItem = new CondicionalItemVO();
				}

				condicionalItem.CondicionalDevolucao = CondicionalDevolucao;
				condicionalItem.AtendimentoItem = atendimentoItem;
				// The typed quantities replace the stored ones instead of being added to them, and
				// IsConfirmado is reset to false.
				condicionalItem.QuantidadeConfirmada = txtQuantidadeConfirmacao.GetDecimalValue();
				condicionalItem.QuantidadeDevolvida = txtQuantidadeDevolucao.GetDecimalValue();
				condicionalItem.DataHora = DateTime.Now;
				condicionalItem.IsConfirmado = false;

				SaveCondicionalItem(condicionalItem);

				RowSelectionModel rowSelectionModel = gridVisaoGeral.RowSelecionModel;
				// Clearing the grid selection stops a later edit from acting on a row picked
				// before this confirmation.
				rowSelectionModel.ClearSelections();

				ControlUtils.ShowNotification("Produto Confirmado!");

				CalcularTotais();

				// The inputs are reset and focus goes back to the packaging field, ready for the
				// next product.
				txtProdutoEmbalagem.Clear();
				txtQuantidadeConfirmacao.SetValue(0);
				txtQuantidadeDevolucao.SetValue(0);

				txtProdutoEmbalagem.Focus();
			}
			catch (Exception ex) {
				ControlUtils.ShowNotificationError(ex.Message);
			}
		}
		#endregion
	}
}
