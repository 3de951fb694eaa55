/*
 * Handles the product items of an own-issued fiscal note screen: deleting the selected grid item,
 * loading a selected item into the product editing window, and locking or unlocking the note's
 * controls. Deletion reads the selected grid row and removes its log rows, its RemoverDiAdicoes
 * and RemoverDi data and the item itself in one transaction. After that it recalculates stock,
 * restores the page's note key from a hidden field, recomputes totals and reloads the grid.
 * Editing first calls WindowProdutosBlock(false) and then copies the selected row's stored values
 * into the window's fields. The code shares the grid selection, the hidden key fields and the
 * page-level NotaFiscalPropria.
 */
using System;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Integracoes;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Services;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using FormaterUtils = Veltatec.Base.Utils.FormaterUtils;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica
    {
        private void BtnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A null value converts to false and ends the handler quietly. Text other than
                // "true" or "false" (case-insensitive) throws a FormatException, which the outer
                // catch turns into an error message.
                var confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                // When the user declined the client-side confirmation, nothing is deleted and no
                // message is shown.
                if (!confirmaExclusao)
                {
                    return;
                }

                // The new instance only gives the lambdas something to name. GetSelectedEntity
                // replaces it with the selected row, loading only the listed members: the keys
                // used by the delete criteria below and the note data passed to the stock
                // recalculation.
                var notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
                notaFiscalPropriaItem = gridProdutos.GetSelectedEntity<NotaFiscalPropriaItemVO>(ExpressionList.New(() => notaFiscalPropriaItem.Id,
                    () => notaFiscalPropriaItem.NotaFiscalPropria.Operacao.Id,
                    () => notaFiscalPropriaItem.NotaFiscalPropria.Operacao.Empresa.Id,
                    () => notaFiscalPropriaItem.NotaFiscalPropria.DataEmissao,
                    () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id,
                    () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id,
                    () => notaFiscalPropriaItem.NotaFiscalPropria.Serie,
                    () => notaFiscalPropriaItem.NotaFiscalPropria.Numero,
                    () => notaFiscalPropriaItem.ProdutoEmbalagem.Id,
                    () => notaFiscalPropriaItem.Cfop.Id));

                // One entity manager and one transaction cover every delete, so the item and its
                // dependent rows are removed together or not at all.
                using (var manager = EntityManagerHelper.CreateEntityManager<PelnoDexEntity>()) 
                {
                    try
                    {
                        manager.BeginTransaction();
                        var notaFiscalItemLog = new NotaFiscalPropriaItemLogVO();

                        // Deletes every log row whose item id matches and whose parent note has
                        // the same company, model, series and number as the selected item's note.
                        // The log rows point at the item, so they are removed before the item row
                        // itself.
                        manager.Delete(notaFiscalItemLog, DetachedCriteria.New(() => notaFiscalItemLog.NotaFiscalPropriaItem.Id == notaFiscalPropriaItem.Id, () => notaFiscalItemLog.NotaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id,
                            () => notaFiscalItemLog.NotaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id,
                            () => notaFiscalItemLog.NotaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropriaItem.NotaFiscalPropria.Serie,
                            () => notaFiscalItemLog.NotaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropriaItem.NotaFiscalPropria.Numero));

                        // Both helpers get the same manager while the transaction is open, and
                        // both run before the item is deleted.
                        RemoverDiAdicoes(manager, notaFiscalPropriaItem);
                        RemoverDi(manager, notaFiscalPropriaItem);

                        manager.Delete(notaFiscalPropriaItem);

                        // The commit comes only after all deletes succeed. Stock and totals below
                        // are touched only after a successful commit.
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        // On any failure the transaction is rolled back and the exception is
                        // rethrown. The outer catch then shows its message, and stock, totals and
                        // the grid are left as they were.
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                var notaFiscalPropria = notaFiscalPropriaItem.NotaFiscalPropria;

                // The array holds only the deleted item, so the stock recalculation is limited to
                // that one item of the note.
                NotaFiscalPropriaBusiness.CalcularEstoqueNotaPropria(notaFiscalPropria,
                    new [] { notaFiscalPropriaItem});

                // This sets the key of the page-level NotaFiscalPropria, not of the local note
                // read from the item. The key comes from the hidden field, and CalcularTotais then
                // works on that page-level note.
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalPropria, hiddenNotaPrimaryKey.StatelessValue.FormatString());

                CalcularTotais(NotaFiscalPropria);

                // The grid is reloaded so the deleted row disappears. The selection is then
                // cleared so no stale row stays selected.
                gridProdutos.Reload();
                gridProdutos.RowSelecionModel.ClearSelections();
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception exception)
            {
                // Only the exception's message is shown here, whereas the edit handler passes the
                // whole exception.
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        public void BtnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // WindowProdutosBlock(false) runs before the window is filled. Any exception from
                // either call, including the no-selection case, is shown as an application error.
                WindowProdutosBlock(false);
                FillWindowProduto();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        private void FillWindowProduto()
        {
            var rowSelectionModel = gridProdutos.RowSelecionModel;

            // A negative SelectedIndex means no grid row is selected. The window is hidden and the
            // exception reaches the caller's catch, which shows the text to the user.
            if (rowSelectionModel.SelectedIndex < 0)
            {
                windowProduto.Hide();
                throw new InvalidOperationException("É necessário selecionar uma linha do grid.");
            }

            var notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
            // The entity is loaded by the selected record's id with only the listed members. Any
            // field read below that is missing from this list would not be populated.
            notaFiscalPropriaItem = EntityUtils.FillEntity(notaFiscalPropriaItem, rowSelectionModel.SelectedRecordID, ExpressionList.New(() => notaFiscalPropriaItem.Id,
                () => notaFiscalPropriaItem.ProdutoEmbalagem.Id,
                () => notaFiscalPropriaItem.ProdutoEmbalagem.Descricao,
                () => notaFiscalPropriaItem.Cfop.Id,
                () => notaFiscalPropriaItem.Cfop.Descricao,
                () => notaFiscalPropriaItem.Cfop.IsEntrada,
                () => notaFiscalPropriaItem.Cfop.IsExterior,
                () => notaFiscalPropriaItem.Ncm.Id,
                () => notaFiscalPropriaItem.Ncm.Descricao,
                () => notaFiscalPropriaItem.Ncm.Cest.Id,
                () => notaFiscalPropriaItem.Ncm.Cest.Descricao,                
                () => notaFiscalPropriaItem.Cest.Id,
                () => notaFiscalPropriaItem.Cest.Descricao,
                () => notaFiscalPropriaItem.Origem,
                () => notaFiscalPropriaItem.Quantidade,
                () => notaFiscalPropriaItem.ValorUnitarioBruto,
                () => notaFiscalPropriaItem.DescontoValor,
                () => notaFiscalPropriaItem.ValorTotalLiquido,
                () => notaFiscalPropriaItem.ValorTotalBruto,
                () => notaFiscalPropriaItem.FreteValor,
                () => notaFiscalPropriaItem.SeguroValor,
                () => notaFiscalPropriaItem.OutrasDespesas,
                () => notaFiscalPropriaItem.ValorUnitarioLiquido,
                () => notaFiscalPropriaItem.CstIcms.Id,
                () => notaFiscalPropriaItem.CstIcms.Descricao,
                () => notaFiscalPropriaItem.CstIpi.Id,
                () => notaFiscalPropriaItem.CstIpi.Descricao,
                () => notaFiscalPropriaItem.CstPis.Id,
                () => notaFiscalPropriaItem.CstPis.Descricao,
                () => notaFiscalPropriaItem.CstCofins.Id,
                () => notaFiscalPropriaItem.CstCofins.Descricao,
                () => notaFiscalPropriaItem.BaseCalculoCofins,
                () => notaFiscalPropriaItem.BaseCalculoIcms,
                () => notaFiscalPropriaItem.BaseCalculoIcmsCredito,
                () => notaFiscalPropriaItem.BaseCalculoIcmsSt,
                () => notaFiscalPropriaItem.BaseCalculoIpi,
                () => notaFiscalPropriaItem.BaseCalculoPis,
                () => notaFiscalPropriaItem.CofinsValor,
                () => notaFiscalPropriaItem.IcmsValor,
                () => notaFiscalPropriaItem.IcmsCreditoValor,
                () => notaFiscalPropriaItem.IcmsStValor,
                () => notaFiscalPropriaItem.IcmsStCreditoValor,
                () => notaFiscalPropriaItem.IpiValor,
                () => notaFiscalPropriaItem.PisValor,
                () => notaFiscalPropriaItem.CofinsPercentual,
                () => notaFiscalPropriaItem.IcmsPercentual,
                () => notaFiscalPropriaItem.IcmsCreditoPercentual,
                () => notaFiscalPropriaItem.IcmsStPercentual,
                () => notaFiscalPropriaItem.IpiPercentual,
                () => notaFiscalPropriaItem.PisPercentual,
                () => notaFiscalPropriaItem.ReducaoIcmsPercentual,
                () => notaFiscalPropriaItem.ReducaoIcmsStPercentual,
                () => notaFiscalPropriaItem.IcmsStCreditoPercentual,                
                () => notaFiscalPropriaItem.ModalidadeSt,
                () => notaFiscalPropriaItem.MvaPercentual,
                () => notaFiscalPropriaItem.PautaValor,
                () => notaFiscalPropriaItem.PedidoItem,
                () => notaFiscalPropriaItem.FcpPercentual,
                () => notaFiscalPropriaItem.FcpValor,
                () => notaFiscalPropriaItem.FcpStPercentual,
                () => notaFiscalPropriaItem.FcpStValor
            ));

            // Keeps the item's key in a hidden field so later requests from this window can tell
            // which item is being edited.
            hiddenItemPrimaryKey.StatelessValue = notaFiscalPropriaItem.PrimaryKey;

            // The product code is shown as a formatted integer and its description as the
            // packaging's default text. Both come from the packaging loaded above.
            txtProdutoConsulta.Text = FormaterUtils.FormatInteger(notaFiscalPropriaItem.ProdutoEmbalagem.Id);
            txtProdutoConsultaDescricao.Text = notaFiscalPropriaItem.ProdutoEmbalagem.DefaultText;
            // SearchEntityWithoutSearch is used for each lookup field (CFOP, NCM and the CSTs) so
            // the loaded entity is put straight into the control.
            txtProdutoCfop.SearchEntityWithoutSearch(notaFiscalPropriaItem.Cfop);
            txtProdutoNCM.SearchEntityWithoutSearch(notaFiscalPropriaItem.Ncm);
            txtProdutoQuantidade.SetTextValue(notaFiscalPropriaItem.Quantidade);
            txtProdutoPreco.SetTextValue(notaFiscalPropriaItem.ValorUnitarioBruto);
            txtProdutoDescontoValor.SetTextValue(notaFiscalPropriaItem.DescontoValor);

            // Gross total is recomputed from unit price times quantity and rounded to 2 places.
            // For example, 3 × 10.333 = 30.999 becomes 31.00. No control is set from it here; the
            // value stays on the entity passed to FillWindowDeclaracaoImportacao.
            notaFiscalPropriaItem.ValorTotalBruto = MathUtils.Round(notaFiscalPropriaItem.ValorUnitarioBruto * notaFiscalPropriaItem.Quantidade, 2);

            txtProdutoPrecoTotalLiquido.SetTextValue(notaFiscalPropriaItem.ValorTotalLiquido);
            txtProdutoFreteValor.SetTextValue(notaFiscalPropriaItem.FreteValor);
            txtProdutoSeguroValor.SetTextValue(notaFiscalPropriaItem.SeguroValor);
            txtProdutoOutrasDespesasValor.SetTextValue(notaFiscalPropriaItem.OutrasDespesas);

            // Net unit value is net total divided by quantity, rounded to 10 places. For example,
            // 100 / 3 gives 33.3333333333. A quantity of zero or less yields zero instead, which
            // avoids a DivideByZeroException.
            if (notaFiscalPropriaItem.Quantidade > 0)
            {
                notaFiscalPropriaItem.ValorUnitarioLiquido = MathUtils.Round(notaFiscalPropriaItem.ValorTotalLiquido / notaFiscalPropriaItem.Quantidade, 10);
            }
            else
            {
                notaFiscalPropriaItem.ValorUnitarioLiquido = decimal.Zero;
            }

            // ICMS fields are filled in this order: CST, rate, reduction, base, value, FCP, and
            // the credit base, rate and value.
            txtProdutoCstIcms.SearchEntityWithoutSearch(notaFiscalPropriaItem.CstIcms);
            txtProdutoIcmsPercentual.SetTextValue(notaFiscalPropriaItem.IcmsPercentual);
            txtProdutoReducaoIcmsPercentual.SetTextValue(notaFiscalPropriaItem.ReducaoIcmsPercentual);
            txtProdutoBaseCalculoIcms.SetTextValue(notaFiscalPropriaItem.BaseCalculoIcms);
            txtProdutoIcmsValor.SetTextValue(notaFiscalPropriaItem.IcmsValor);
            txtProdutoFcpPercentual.SetTextValue(notaFiscalPropriaItem.FcpPercentual);
            txtProdutoFcpValor.SetTextValue(notaFiscalPropriaItem.FcpValor);
            txtProdutoBaseCalculoIcmsCredito.SetTextValue(notaFiscalPropriaItem.BaseCalculoIcmsCredito);
            txtProdutoIcmsCreditoPercentual.SetTextValue(notaFiscalPropriaItem.IcmsCreditoPercentual);
            txtProdutoIcmsCreditoValor.SetTextValue(notaFiscalPropriaItem.IcmsCreditoValor);

            // The ST modality is set on a combo box; the other ST fields are text values copied as
            // stored.
            cmbModalidadeSt.SetValue(notaFiscalPropriaItem.ModalidadeSt);
            txtProdutoMvaPercentual.SetTextValue(notaFiscalPropriaItem.MvaPercentual);
            txtProdutoPautaValor.SetTextValue(notaFiscalPropriaItem.PautaValor);
            txtProdutoIcmsStPercentual.SetTextValue(notaFiscalPropriaItem.IcmsStPercentual);
            txtProdutoReducaoIcmsStPercentual.SetTextValue(notaFiscalPropriaItem.ReducaoIcmsStPercentual);
            txtProdutoIcmsStCreditoPercentual.SetTextValue(notaFiscalPropriaItem.IcmsStCreditoPercentual);
            txtProdutoBaseCalculoIcmsSt.SetTextValue(notaFiscalPropriaItem.BaseCalculoIcmsSt);
            txtProdutoIcmsStValor.SetTextValue(notaFiscalPropriaItem.IcmsStValor);
            txtProdutoFcpStPercentual.SetTextValue(notaFiscalPropriaItem.FcpStPercentual);
            txtProdutoFcpStValor.SetTextValue(notaFiscalPropriaItem.FcpStValor);

            txtProdutoCstIpi.SearchEntityWithoutSearch(notaFiscalPropriaItem.CstIpi);
            txtProdutoIpiPercentual.SetTextValue(notaFiscalPropriaItem.IpiPercentual);
            txtProdutoBaseCalculoIpi.SetTextValue(notaFiscalPropriaItem.BaseCalculoIpi);
            txtProdutoIpiValor.SetTextValue(notaFiscalPropriaItem.IpiValor);

            txtProdutoCstPis.SearchEntityWithoutSearch(notaFiscalPropriaItem.CstPis);
            txtProdutoPisPercentual.SetTextValue(notaFiscalPropriaItem.PisPercentual);
            txtProdutoBaseCalculoPis.SetTextValue(notaFiscalPropriaItem.BaseCalculoPis);
            txtProdutoPisValor.SetTextValue(notaFiscalPropriaItem.PisValor);

            txtProdutoCstCofins.SearchEntityWithoutSearch(notaFiscalPropriaItem.CstCofins);
            txtProdutoCofinsPercentual.SetTextValue(notaFiscalPropriaItem.CofinsPercentual);
            txtProdutoBaseCalculoCofins.SetTextValue(notaFiscalPropriaItem.BaseCalculoCofins);
            txtProdutoCofinsValor.SetTextValue(notaFiscalPropriaItem.CofinsValor);

            txtProdutoPedidoItem.SetTextValue(notaFiscalPropriaItem.PedidoItem);

            // The import declaration part of the window is filled from the same loaded item.
            FillWindowDeclaracaoImportacao(notaFiscalPropriaItem);

            // Showing the window and focusing the product code field are sent together as one
            // client script call.
            ControlUtils.Call(ExtHelper.Show(windowProduto)
                + txtProdutoConsulta.SetFocus());

        }

        /// <summary>
        /// Passing true disables the listed controls and false enables them. isDetalhar selects the
        /// broader detail-mode set of controls.
        /// </summary>
        public void BlockEdit(bool value, bool isDetalhar = false)
        {
            btnConfirmar.Disabled = value;
            // Model, series, number and key follow value only while no note is loaded. Once
            // NotaFiscalPropria is set they stay disabled whatever value is, so the note's
            // identity cannot be changed from here.
            if (NotaFiscalPropria == null)
            {
                txtModelo.Disabled = value;
                txtSerie.Disabled = value;
                txtNumero.Disabled = value;
                txtChave.Disabled = value;
            }
            else
            {
                txtModelo.Disabled = true;
                txtSerie.Disabled = true;
                txtNumero.Disabled = true;
                txtChave.Disabled = true;
            }
            
            txtCfop.Disabled = value;
            txtPedido.Disabled = value;
            txtDestinatario.Disabled = value;
            cmbFinalidadeNota.Disabled = value;
            cmbPresencaComprador.Disabled = value;            
            btnLimparChave.Disabled = value;
            btnInserirDestinatario.Disabled = value;
            btnIniciarNota.Disabled = value;
            btnIncluirProduto.Disabled = value;
            
            // In detail mode the dates, messages, observation and sale import controls also follow
            // value. The grid's double-click handler is detached whether value is true or false,
            // so double-clicking a row no longer opens the editor.
            if (isDetalhar)
            {
                btnEditarProduto.Disabled = value;
                txtDataEmissao.Disabled = value;
                txtHoraEmissao.Disabled = value;
                txtDataLancamento.Disabled = value;
                txtDataSaida.Disabled = value;
                txtHoraSaida.Disabled = value;
                txtRegimeFiscal.Disabled = value;
                txtChaveReferenciada.Disabled = value;
                txtMensagem.Disabled = value;
                txtObservacao.Disabled = value;
                txtImportarVenda.Disabled = value;
                btnImportarItensVenda.Disabled = value;
                gridProdutos.DirectEvents.CellDblClick.Event -= BtnEditarProduto_Click;
            }
            else
            {
                // Outside detail mode, the edit button and the double-click handler are touched
                // only when EditaNotaAutorizada returns false for the logged-in company and user.
                // Otherwise item editing stays as it was.
                if (!NotaFiscalPropriaBusiness.EditaNotaAutorizada(this.Page.GetEmpresaLogada(), this.Page.GetUsuarioLogado()))
                {
                    btnEditarProduto.Disabled = value;
                    gridProdutos.DirectEvents.CellDblClick.Event -= BtnEditarProduto_Click;
                }
            }
            // The delete button, transport fields and the generate/sign/send button follow value
            // in every mode.
            btnExcluirProduto.Disabled = value;
            txtTransportadora.Disabled = value;
            cmbModalidadeFrete.Disabled = value;
            txtTransportadoraEspecie.Disabled = value;
            txtTransportadoraMarca.Disabled = value;
            txtTransportadoraNumeracao.Disabled = value;
            txtTransportadoraPesoBruto.Disabled = value;
            txtTransportadoraPesoLiquido.Disabled = value;
            txtTransportadoraQuantidade.Disabled = value;
            btnGerarAssinarEnviar.Disabled = value;
            btnLimparChave.Disabled = value;
        }
    }
}
