/*
 * Event handlers for editing the items of a supplier invoice. One handler links an invoice item
 * that has no registered product to a chosen product packaging, then builds the args and hands
 * them to VincularProdutoNaoCadastrado. Another pair converts quantity and unit price by a
 * packaging factor: the quantity field's trigger pre-fills and opens a popup window, and the
 * popup's button writes the results back. Deleting an item runs in its own transaction and is
 * followed by recalculating the invoice totals and the stock of that packaging. BlockEdit locks or
 * unlocks the header, transport and item-menu controls.
 */
namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using PelnoDex.Business.Cadastros.Produto;
    using PelnoDex.Business.Operacoes.Estoque;
    using PelnoDex.Business.Operacoes.NotaFiscal;
    using PelnoDex.Business.Preferencias.Empresa.EFD;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
    using PelnoDex.Domain.Enums.Estoque;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Utils;
    using System;

    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        /// <summary>
        /// Errors from validation, from loading the item, or from the linking step are caught at
        /// the end and shown with ShowApplicationError, and the window then stays open.
        /// </summary>
        private void btnConfirmarVincularEmbalagem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                //Produto Embalagem
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // Loads the packaging selected in the lookup field, filling only the listed
                // properties; Produto.Id and the two rule ids come along for the linking step.
                produtoEmbalagem = txtProdutoEmbalagemNaoCadastrado.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(
                    () => produtoEmbalagem.Id,
                    () => produtoEmbalagem.Ean,
                    () => produtoEmbalagem.RegraTributaria.Id,
                    () => produtoEmbalagem.RegraTributariaModuloCalreLia.Id,
                    () => produtoEmbalagem.Produto.Id
                ));

                // A null result from the lookup field stops the handler with a message.
                if (produtoEmbalagem == null)
                {
                    throw new Exception("Selecione um produto.");
                }

                // Packaging without a RegraTributaria is rejected before any linking is attempted.
                if (produtoEmbalagem.RegraTributaria == null)
                {
                    throw new Exception("Produto sem regra tributária.");
                }

                //Produto Não Cadastrado
                NotaFiscalFornecedorItemNaoCadastradoVO notaFiscalItemNaoCadastrado = new NotaFiscalFornecedorItemNaoCadastradoVO();
                // Rebuilds the unregistered item from the primary key kept in the hidden field,
                // filling the CFOP, quantities, values, CSTs, bases, tax values and percentages
                // listed below.
                notaFiscalItemNaoCadastrado = EntityUtils.FillEntity(notaFiscalItemNaoCadastrado, hiddenProdutoNaoCadastradoPrimaryKey.StatelessValue.FormatString(), ExpressionList.New(
                    () => notaFiscalItemNaoCadastrado.Id,
                    () => notaFiscalItemNaoCadastrado.nItem,
                    () => notaFiscalItemNaoCadastrado.Descricao,
                    () => notaFiscalItemNaoCadastrado.Cfop.Id,
                    () => notaFiscalItemNaoCadastrado.Cfop.IsEntrada,
                    () => notaFiscalItemNaoCadastrado.Cfop.IsDevolucao,
                    () => notaFiscalItemNaoCadastrado.Cfop.Descricao,
                    () => notaFiscalItemNaoCadastrado.CodigoProduto,
                    () => notaFiscalItemNaoCadastrado.Ncm,
                    () => notaFiscalItemNaoCadastrado.Quantidade,
                    () => notaFiscalItemNaoCadastrado.Unidade,
                    () => notaFiscalItemNaoCadastrado.ValorUnitarioBruto,
                    () => notaFiscalItemNaoCadastrado.DescontoValor,
                    () => notaFiscalItemNaoCadastrado.ValorTotalLiquido,
                    () => notaFiscalItemNaoCadastrado.ValorTotalBruto,
                    () => notaFiscalItemNaoCadastrado.FreteValor,
                    () => notaFiscalItemNaoCadastrado.OutrasDespesas,
                    () => notaFiscalItemNaoCadastrado.ValorUnitarioLiquido,
                    () => notaFiscalItemNaoCadastrado.CstIcms.Id,
                    () => notaFiscalItemNaoCadastrado.CstIcms.Descricao,
                    () => notaFiscalItemNaoCadastrado.CstIpi.Id,
                    () => notaFiscalItemNaoCadastrado.CstIpi.Descricao,
                    () => notaFiscalItemNaoCadastrado.CstPis.Id,
                    () => notaFiscalItemNaoCadastrado.CstPis.Descricao,
                    () => notaFiscalItemNaoCadastrado.CstCofins.Id,
                    () => notaFiscalItemNaoCadastrado.CstCofins.Descricao,
                    () => notaFiscalItemNaoCadastrado.BaseCalculoCofins,
                    () => notaFiscalItemNaoCadastrado.BaseCalculoIcms,
                    () => notaFiscalItemNaoCadastrado.BaseCalculoIcmsSt,
                    () => notaFiscalItemNaoCadastrado.BaseCalculoIpi,
                    () => notaFiscalItemNaoCadastrado.BaseCalculoPis,
                    () => notaFiscalItemNaoCadastrado.CofinsValor,
                    () => notaFiscalItemNaoCadastrado.IcmsValor,
                    () => notaFiscalItemNaoCadastrado.IcmsDesoneradoValor,
                    () => notaFiscalItemNaoCadastrado.IcmsStCreditoValor,
                    () => notaFiscalItemNaoCadastrado.IcmsStValor,
                    () => notaFiscalItemNaoCadastrado.FcpStValor,
                    () => notaFiscalItemNaoCadastrado.IpiValor,
                    () => notaFiscalItemNaoCadastrado.PisValor,
                    () => notaFiscalItemNaoCadastrado.CofinsPercentual,
                    () => notaFiscalItemNaoCadastrado.IcmsPercentual,
                    () => notaFiscalItemNaoCadastrado.IcmsStCreditoPercentual,
                    () => notaFiscalItemNaoCadastrado.IcmsStPercentual,
                    () => notaFiscalItemNaoCadastrado.IpiPercentual,
                    () => notaFiscalItemNaoCadastrado.PisPercentual,
                    () => notaFiscalItemNaoCadastrado.ReducaoIcmsPercentual,
                    () => notaFiscalItemNaoCadastrado.ReducaoIcmsStPercentual,
                    () => notaFiscalItemNaoCadastrado.MvaPercentual,
                    () => notaFiscalItemNaoCadastrado.PautaValor
                ));

                //Resultado
                CadastrarProdutoNotaFiscalFornecedorArgs args = new CadastrarProdutoNotaFiscalFornecedorArgs
                {
                    NotaFiscalItemNaoCadastrado = notaFiscalItemNaoCadastrado,
                    Quantidade = notaFiscalItemNaoCadastrado.Quantidade
                };

                // Quantidade in the args is copied from the item, so the whole item quantity is
                // linked.
                VincularProdutoNaoCadastrado(args, produtoEmbalagem);

                // When ProdutoBusiness reports a count of zero for this item, the view switches to
                // the products tab.
                if (ProdutoBusiness.GetProdutoNaoCadastradoCount(notaFiscalItemNaoCadastrado) == 0)
                {
                    tabPanel.SetActiveTab(pnlProdutos);
                }

                windowVincularEmbalagem.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Turns the invoice's quantity and price into per-packaging or per-unit values. With the
        /// divide box checked, quantity 12, packaging 6, price 5 and discount 4 give quantity 2,
        /// gross price 30, total 2*30-4=56 and net unit 28. With it unchecked, quantity 2,
        /// packaging 6, price 30 give quantity 12, gross price 5, total 56 and net unit 56/12
        /// rounded to 4.67.
        /// </summary>
        private void btnQuantidadeFator_Click(object sender, DirectEventArgs e)
        {
            try
            {
                decimal precoUnitarioBruto = txtProdutoPrecoBrutoNota.GetDecimalValue();
                decimal quantidade = txtProdutoQuantidadeNota.GetDecimalValue();
                decimal quantidadeEmbalagem = txtProdutoQtdEmbalagem.GetDecimalValue();

                // Only a zero quantity is rejected here; a zero packaging quantity makes the
                // decimal division below throw, which the catch shows in a message box.
                if (quantidade == 0)
                {
                    throw new Exception("A quantidade deve ser maior que zero.");
                }

                decimal quantidadeCalculada = 0;
                decimal precoUnitarioBrutoCalculado = 0;

                if (chkDividirQuantidade.Checked)
                {
                    quantidadeCalculada = quantidade / quantidadeEmbalagem;
                    precoUnitarioBrutoCalculado = precoUnitarioBruto * quantidadeEmbalagem;
                }
                else
                {
                    quantidadeCalculada = quantidade * quantidadeEmbalagem;
                    precoUnitarioBrutoCalculado = precoUnitarioBruto / quantidadeEmbalagem;
                }

                decimal descontoValor = txtProdutoDescontoValor.GetDecimalValue();
                // The discount is taken off the whole line after conversion, not off the unit
                // price.
                decimal precoTotalCalculado = (quantidadeCalculada * precoUnitarioBrutoCalculado) - descontoValor;
                // The net unit price is derived from the discounted total and rounded to 2 places;
                // the total itself is written unrounded.
                decimal precoUnitarioLiquido = MathUtils.RoundD(precoTotalCalculado / quantidadeCalculada, 2);

                txtProdutoQuantidade.SetTextValue(quantidadeCalculada);
                // The price fields are set with false as a second argument, while the quantity
                // field is set with the default call.
                txtProdutoPrecoUnitarioBruto.SetTextValue(precoUnitarioBrutoCalculado, false);
                txtProdutoPrecoUnitarioLiquido.SetTextValue(precoUnitarioLiquido, false);
                txtProdutoPrecoTotalLiquido.SetTextValue(precoTotalCalculado, false);

                // The popup's fields are cleared so that the next opening starts fresh.
                txtProdutoPrecoBrutoNota.Clear();
                txtProdutoQuantidadeNota.Clear();
                txtProdutoQtdEmbalagem.Clear();

                windowCalculoQuantidadeFator.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the factor popup pre-filled with the current gross unit price and quantity,
        /// leaving the packaging quantity for the user to type.
        /// </summary>
        private void txtProdutoQuantidade_TriggerClick(object sender, DirectEventArgs e)
        {
            txtProdutoPrecoBrutoNota.SetTextValue(txtProdutoPrecoUnitarioBruto.GetDecimalValue(), false);
            txtProdutoQuantidadeNota.SetTextValue(txtProdutoQuantidade.GetDecimalValue(), false);

            txtProdutoQtdEmbalagem.Clear();

            windowCalculoQuantidadeFator.Show();
        }

        /// <summary>
        /// Passing true disables confirmation, the header fields, the item menu and the transport
        /// fields; false enables them all again.
        /// </summary>
        public void BlockEdit(bool value)
        {
            btnConfirmar.Disabled = value;

            txtModelo.Disabled = value;
            txtSerie.Disabled = value;
            txtNumero.Disabled = value;
            txtChave.Disabled = value;

            txtCfop.Disabled = value;

            txtDataEmissao.Disabled = value;
            txtDataLancamento.Disabled = value;
            txtDataSaida.Disabled = value;
            txtHoraSaida.Disabled = value;

            btnIniciarNota.Disabled = value;

            menuIncluirProduto.Disabled = value;
            menuEditarProduto.Disabled = value;
            menuAlterarEmbalagem.Disabled = value;
            menuExcluirProduto.Disabled = value;

            txtTransportadora.Disabled = value;
            cmbModalidadeFrete.Disabled = value;
            txtTransportadoraEspecie.Disabled = value;
            txtTransportadoraMarca.Disabled = value;
            txtTransportadoraNumeracao.Disabled = value;
            txtTransportadoraPesoBruto.Disabled = value;
            txtTransportadoraPesoLiquido.Disabled = value;
            txtTransportadoraQuantidade.Disabled = value;

            // Only the true case touches the grid: the double-click handler is removed so items
            // cannot be opened for editing, and false leaves that wiring unchanged.
            if (value)
            {
                gridProdutos.DirectEvents.CellDblClick.Event -= menuEditarProduto_Click;
            }
        }

        /// <summary>
        /// Deletes the selected grid item once the client has confirmed, then refreshes totals,
        /// stock and the grid, in that order.
        /// </summary>
        private void menuExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Convert.ToBoolean accepts "true" or "false" in any case and returns false for a
                // null string; any other text throws and is shown by the catch.
                bool confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                // Without confirmation the handler returns silently and nothing is changed.
                if (!confirmaExclusao)
                {
                    return;
                }

                // The invoice key is restored from the hidden field and the invoice reloaded, so
                // that the totals and stock calls work on current data.
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalFornecedor, hiddenNotaPrimaryKey.StatelessValue.FormatString());
                NotaFiscalFornecedorVO notaFiscal = NotaFiscalFornecedor;
                LoadNotaFiscal(notaFiscal.PrimaryKey);

                NotaFiscalFornecedorItemVO notaFiscalItem = new NotaFiscalFornecedorItemVO();
                // Only the item id, its invoice operation id and its packaging id are read; the
                // packaging id is needed for the stock recalculation after the delete.
                notaFiscalItem = gridProdutos.GetSelectedEntity<NotaFiscalFornecedorItemVO>(ExpressionList.New(
                    () => notaFiscalItem.Id,
                    () => notaFiscalItem.NotaFiscalFornecedor.Operacao.Id,
                    () => notaFiscalItem.ProdutoEmbalagem.Id
                ));

                // The delete runs in its own entity manager and transaction; on failure it is
                // rolled back and rethrown to the outer catch, which skips every later step.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        em.Delete(notaFiscalItem);
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Totals are recalculated only after the delete is committed, so they leave out
                // the removed item.
                CalcularTotais(notaFiscal);

                // Stock is recalculated for the removed packaging only, under the supplier NF-e
                // entry operation type, for the invoice's company, operation and posting date.
                EstoqueBusiness.ExecuteProcedureCalcularEstoque(
                    NotaFiscalFornecedor.Empresa,
                    NotaFiscalFornecedor.Operacao.Id,
                    new double?[] { notaFiscalItem.ProdutoEmbalagem.Id },
                    new TipoOperacaoEstoqueEnum[] { TipoOperacaoEstoqueEnum.EntradaFornecedorNFe },
                    null,
                    NotaFiscalFornecedor.DataLancamento
                );

                // The grid is reloaded synchronously before the first row is selected, so the
                // selection points at the refreshed rows.
                gridProdutos.ReloadSync();
                gridProdutos.RowSelecionModel.SelectFirstRow();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Public, and also wired to the grid's double-click, which BlockEdit detaches when editing
        /// is locked.
        /// </summary>
        public void menuEditarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);

                // The company preference decides the starting state of the "do not calculate" box
                // each time the window opens.
                bool ativarNaoCalcularAoEditarItem = PreferenciaEmpresaEFDBusiness
                    .IsAtivarNaoRealizarCalculosAoEditarItemNFFornecedor(empresaLogada);

                chkNaoRealizarCalculos.Checked = ativarNaoCalcularAoEditarItem;

                // The product window is unlocked before it is filled with the selected item's
                // data.
                WindowProdutosBlock(false);
                FillWindowProduto();
            }
            catch (Exception ex)
            {
                // Errors here are shown through ShowMessageBox with the exception, unlike the
                // linking and delete handlers, which pass only the message to
                // ShowApplicationError.
                ControlUtils.ShowMessageBox(ex);
            }
        }
    }
}
