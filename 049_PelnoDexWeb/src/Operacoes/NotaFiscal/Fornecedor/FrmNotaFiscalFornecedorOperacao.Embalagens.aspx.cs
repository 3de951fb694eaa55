/*
 * Handles the packaging part of the supplier invoice item window, plus opening that window and the
 * fuel-distribution window. A packaging chosen in the combo or found by the search control is
 * loaded with its unit, tax rule id, product and NCM. CarregarDadosEmbalagem then takes the
 * company and CFOP from the invoice (new item) or from the saved item (edit), resolves the tax
 * rule to apply, fills CFOP, prices and the ICMS, IPI, PIS and COFINS fields, and recalculates
 * taxes. Its exceptions reach the calling handler, which clears the tax fields and shows the
 * message. The fuel-distribution handlers open, fill or delete a tank distribution row based on
 * the grid selection.
 */
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using System;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        #region Eventos ComboBox

        /// <summary>
        /// Runs when a packaging is picked in the combo, whose item values are packaging primary
        /// keys. The lookup and the expiry-date toggle run before the try, so only the
        /// search-control update and the data load are covered by the catch.
        /// </summary>
        private void cmbEmbalagens_Select(object sender, DirectEventArgs e)
        {
            var primaryKey = cmbEmbalagens.SelectedItem.Value;
            var produtoEmbalagem = GetProdutoEmbalagem(primaryKey);

            if (produtoEmbalagem.IsControlaDataVencimento)
            {
                txtProdutoDataVencimento.Show();
                displayFieldProdutoDataVencimento.Hide();
            }
            else
            {
                txtProdutoDataVencimento.Hide();
                displayFieldProdutoDataVencimento.Show();
            }

            try
            {
                // Puts the already loaded packaging into the packaging search control, so the
                // control and the combo point to the same packaging.
                txtProdutoEmbalagem.SearchEntityWithoutSearch(produtoEmbalagem);

                CarregarDadosEmbalagem(produtoEmbalagem);
            }
            catch (Exception Ex)
            {
                // On failure, resets the packaging, CFOP, price and tax fields and returns focus
                // to the packaging control before showing the exception text.
                LimparValoresTributos();
                ControlUtils.ShowMessageBox(Ex.Message);
            }
        }

        #endregion

        #region Métodos de Inclusão

        /// <summary>
        /// Loads one packaging by its primary key string, bringing its unit, only the id of its tax
        /// rule, its product and the product's NCM. CarregarDadosEmbalagem reads RegraTributaria
        /// and Produto.Id from this result, so those paths must stay in the list.
        /// </summary>
        private ProdutoEmbalagemVO GetProdutoEmbalagem(string primaryKey)
        {
            var produtoEmbalagem = new ProdutoEmbalagemVO();

            // The instance created above only serves as the type and lambda target for the
            // expression list; the queried entity replaces it.
            produtoEmbalagem = EntityUtils.GetEntityByCriteria(produtoEmbalagem, ExpressionList.New
            (
                () => produtoEmbalagem,
                () => produtoEmbalagem.ProdutoUnidade,
                () => produtoEmbalagem.RegraTributaria.Id,
                () => produtoEmbalagem.Produto,
                () => produtoEmbalagem.Produto.NCM
            ), DetachedCriteria.NewFromKeys(produtoEmbalagem, primaryKey));

            return produtoEmbalagem;
        }

        /// <summary>
        /// Runs when the packaging search completes. The entity argument is not used; the packaging
        /// is reloaded from the control's full key text. The combo is then refilled with every
        /// packaging of the same product, with the found one selected, before the data load.
        /// </summary>
        private void txtProdutoEmbalagem_SearchComplete(IEntity entity = null)
        {
            try
            {
                var produtoEmbalagem = GetProdutoEmbalagem(txtProdutoEmbalagem.TextFullKey);
                var embalagemVO = new ProdutoEmbalagemVO();

                // Fetches every packaging whose product id equals the chosen packaging's product
                // id, with only id, EAN and unit abbreviation, which is all the combo label needs.
                var embalagens = EntityUtils.GetAll(embalagemVO, ExpressionList.New
                (
                    () => embalagemVO.Id,
                    () => embalagemVO.Ean,
                    () => embalagemVO.ProdutoUnidade.Sigla
                ), DetachedCriteria.New(() => embalagemVO.Produto.Id == produtoEmbalagem.Produto.Id));

                var index = 0;
                // Empties the combo store and resets the selection, so packagings from a
                // previously searched product do not remain.
                ControlUtils.Call(cmbEmbalagens.StoreRemoveAll());

                cmbEmbalagens.SelectedIndex = -1;
                foreach (var vo in embalagens)
                {
                    // The label reads unit abbreviation, id, EAN; for example unit "CX", id 15 and
                    // EAN 123 give "CX - 15 - 123". The item value is the primary key that
                    // cmbEmbalagens_Select hands back to GetProdutoEmbalagem.
                    cmbEmbalagens.AddItem(string.Format("{2} - {0:0} - {1}", vo.Id, vo.Ean, vo.ProdutoUnidade.Sigla), vo.PrimaryKey);

                    // index counts the items added so far, so it equals the matching packaging's
                    // position in the combo when this test succeeds.
                    if (vo.PrimaryKey == produtoEmbalagem.PrimaryKey)
                    {
                        ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagens, index));
                    }

                    index++;
                }

                CarregarDadosEmbalagem(produtoEmbalagem);
            }
            catch (Exception Ex)
            {
                LimparValoresTributos();
                ControlUtils.ShowMessageBox(Ex.Message);
            }
        }

        /// <summary>
        /// Gathers the company and CFOP context, rejects a packaging without a tax rule, resolves
        /// the applicable rule and fills the item fields from it. The catch only rethrows, so every
        /// exception reaches the calling handler.
        /// </summary>
        private void CarregarDadosEmbalagem(ProdutoEmbalagemVO produtoEmbalagem)
        {
            try
            {
                EmpresaVO empresa = null;
                EfdCfopVO cfopFaltante = null;
                NotaFiscalFornecedorItemVO notaFiscalItem = null;
                // An empty hidden item key means a new item: company and CFOP come from the
                // invoice named by hiddenNotaPrimaryKey. Otherwise the item being edited is
                // loaded, and its own CFOP is used.
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)))
                {
                    var notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                    notaFiscalFornecedor = EntityUtils.GetEntityByCriteria(notaFiscalFornecedor, ExpressionList.New
                    (
                        () => notaFiscalFornecedor.Empresa.Id,
                        () => notaFiscalFornecedor.Cfop.Id,
                        () => notaFiscalFornecedor.Cfop.IsDevolucao,
                        () => notaFiscalFornecedor.Cfop.IsForaUF,
                        () => notaFiscalFornecedor.Cfop.IsEntrada
                    ), DetachedCriteria.NewFromKeys(notaFiscalFornecedor, FormaterUtils.FormatString(hiddenNotaPrimaryKey.Value)));
                    empresa = notaFiscalFornecedor.Empresa;
                    cfopFaltante = notaFiscalFornecedor.Cfop;
                }
                else
                {
                    notaFiscalItem = new NotaFiscalFornecedorItemVO();
                    notaFiscalItem.SetPrimaryKey(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue));
                    notaFiscalItem.MakeLoaded();

                    // Loads the item's company id, item number, its packaging's product, tax rule
                    // id and quantity, and its CFOP flags; the early-return test below compares
                    // against these.
                    notaFiscalItem = EntityUtils.GetEntityByCriteria(notaFiscalItem, ExpressionList.New
                    (
                        () => notaFiscalItem.NotaFiscalFornecedor.Empresa.Id,
                        () => notaFiscalItem.nItem,
                        () => notaFiscalItem.ProdutoEmbalagem.Produto.Id,
                        () => notaFiscalItem.ProdutoEmbalagem.RegraTributaria.Id,
                        () => notaFiscalItem.ProdutoEmbalagem.QtdeEmbalagem,
                        () => notaFiscalItem.Cfop.Id,
                        () => notaFiscalItem.Cfop.IsDevolucao,
                        () => notaFiscalItem.Cfop.IsForaUF,
                        () => notaFiscalItem.Cfop.IsEntrada
                    ), DetachedCriteria.NewFromKeys(notaFiscalItem, FormaterUtils.FormatString(hiddenProdutoPrimaryKey.Value)));
                    empresa = notaFiscalItem.NotaFiscalFornecedor.Empresa;
                    cfopFaltante = notaFiscalItem.Cfop;
                }

                RegraTributariaVO regraTributaria = produtoEmbalagem.RegraTributaria;

                // A packaging with no tax rule clears the packaging control and the combo, then
                // throws with the product id in the message; the caller's catch clears the
                // remaining fields and shows it.
                if (regraTributaria == null)
                {
                    txtProdutoEmbalagem.Clear();
                    ControlUtils.Call(cmbEmbalagens.StoreRemoveAll());
                    throw new Exception(string.Format("Produto sem regra tributária. Produto {0:0}.", produtoEmbalagem.Produto.Id));
                }

                // For an already numbered item, selecting the same packaging, or another packaging
                // of the same product with the same tax rule, reloads nothing, so the values
                // stored on the item stay in the form. Example: item saved with packaging 10,
                // product 5, rule 3; packaging 11 of product 5 with rule 3 returns here, while
                // packaging 12 of product 5 with rule 4 continues. The expiry-date toggle at the
                // end is skipped too.
                if ((notaFiscalItem != null && notaFiscalItem.nItem != null) && (produtoEmbalagem.Id == notaFiscalItem.ProdutoEmbalagem.Id || (produtoEmbalagem.Produto.Id == notaFiscalItem.ProdutoEmbalagem.Produto.Id && produtoEmbalagem.RegraTributaria.Id == notaFiscalItem.ProdutoEmbalagem.RegraTributaria.Id)))
                {
                    return;
                }

                // The rule resolved from company, packaging and CFOP replaces the packaging's own
                // rule for every field filled below.
                regraTributaria = TributacaoBusiness.GetRegraTributariaCorreta(empresa, produtoEmbalagem, cfopFaltante);

                // Only a new item gets CFOP, quantity 1, purchase price and zeroed discount,
                // freight and other expenses; an edited item keeps those and only has its tax
                // fields refreshed.
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)))
                {
                    txtProdutoPrecoUnitarioBruto.SetTextValue(produtoEmbalagem.PrecoCompra, false);
                    txtProdutoCfop.SearchEntity(regraTributaria.CfopEntrada);
                    txtProdutoQuantidade.SetTextValue(1);

                    txtProdutoPrecoTotalLiquido.SetTextValue(GetPrecoTotalLiquido(), false);
                    txtProdutoDescontoPercentual.SetTextValue(0, false);
                    txtProdutoDescontoValor.SetTextValue(0, false);
                    txtProdutoFretePercentual.SetTextValue(0, false);
                    txtProdutoFreteValor.SetTextValue(0, false);
                    txtProdutoOutrasDespesasPercentual.SetTextValue(0, false);
                    txtProdutoOutrasDespesasValor.SetTextValue(0, false);

                    // With discounts, freight and other expenses just zeroed, the net unit price
                    // starts equal to the purchase price, and the total is computed again after it
                    // is set.
                    txtProdutoPrecoUnitarioLiquido.SetTextValue(produtoEmbalagem.PrecoCompra, false);
                    txtProdutoPrecoTotalLiquido.SetTextValue(GetPrecoTotalLiquido(), false);
                }

                // Entry-side ICMS: CST, rate, base reductions for ICMS and ST, ST credit rate, ST
                // rate, ST modality, MVA and pauta value all come from the resolved rule.
                txtProdutoCstIcms.SearchEntity(regraTributaria.CstIcmsEntrada);
                txtProdutoIcmsPercentual.SetTextValue(regraTributaria.AliquotaIcmsEntrada, false);
                txtProdutoReducaoIcmsPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsEntrada, false);
                txtProdutoReducaoIcmsStPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsStEntrada, false);
                txtProdutoIcmsStCreditoPercentual.SetTextValue(regraTributaria.AliquotaIcmsStCreditoEntrada, false);
                txtProdutoIcmsStPercentual.SetTextValue(regraTributaria.AliquotaIcmsStEntrada, false);
                cmbModalidadeSt.SetValue(regraTributaria.ModalidadeStEntrada);
                txtProdutoMvaPercentual.SetTextValue(regraTributaria.MvaEntrada, false);
                txtProdutoPautaValor.SetTextValue(regraTributaria.PautaEntrada, false);

                // IPI, PIS and COFINS each get their entry CST and rate from the same rule.
                txtProdutoCstIpi.SearchEntity(regraTributaria.CstIpiEntrada);
                txtProdutoIpiPercentual.SetTextValue(regraTributaria.AliquotaIpiEntrada, false);

                txtProdutoCstPis.SearchEntity(regraTributaria.CstPisEntrada);
                txtProdutoPisPercentual.SetTextValue(regraTributaria.AliquotaPisEntrada, false);

                txtProdutoCstCofins.SearchEntity(regraTributaria.CstCofinsEntrada);
                txtProdutoCofinsPercentual.SetTextValue(regraTributaria.AliquotaCofinsEntrada, false);

                // The expiry-date toggle is repeated here because the search-complete path reaches
                // this method without toggling it itself.
                if (produtoEmbalagem.IsControlaDataVencimento)
                {
                    txtProdutoDataVencimento.Show();
                    displayFieldProdutoDataVencimento.Hide();
                }
                else
                {
                    txtProdutoDataVencimento.Hide();
                    displayFieldProdutoDataVencimento.Show();
                }

                // Taxes are recalculated last, so the calculation reads the rule values that were
                // just filled.
                CalcularImpostos(true);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Resets every field the packaging load fills, plus the exempted ICMS and FCP-ST values;
        /// the combo and the expiry-date field are left untouched.
        /// </summary>
        private void LimparValoresTributos()
        {
            txtProdutoEmbalagem.ClearTexts();
            txtProdutoCfop.ClearTexts();
            txtProdutoQuantidade.SetTextValue(0);
            txtProdutoPrecoUnitarioBruto.SetTextValue(0, false);
            txtProdutoDescontoPercentual.SetTextValue(0, false);
            txtProdutoDescontoValor.SetTextValue(0, false);
            txtProdutoPrecoUnitarioLiquido.SetTextValue(0, false);
            txtProdutoPrecoTotalLiquido.SetTextValue(0, false);
            txtProdutoFretePercentual.SetTextValue(0, false);
            txtProdutoFreteValor.SetTextValue(0, false);
            txtProdutoOutrasDespesasPercentual.SetTextValue(0, false);
            txtProdutoOutrasDespesasValor.SetTextValue(0, false);
            txtProdutoCstIcms.ClearTexts();
            txtProdutoIcmsPercentual.SetTextValue(0, false);
            txtProdutoReducaoIcmsPercentual.SetTextValue(0, false);
            txtProdutoReducaoIcmsStPercentual.SetTextValue(0, false);
            txtProdutoIcmsStCreditoPercentual.SetTextValue(0, false);
            txtProdutoIcmsStPercentual.SetTextValue(0, false);
            txtProdutoIcmsDesoneradoValor.SetTextValue(0, false);
            txtProdutoFcpStValor.SetTextValue(0, false);
            txtProdutoMvaPercentual.SetTextValue(0, false);
            txtProdutoPautaValor.SetTextValue(0, false);
            txtProdutoCstIpi.ClearTexts();
            txtProdutoIpiPercentual.SetTextValue(0, false);
            txtProdutoCstPis.ClearTexts();
            txtProdutoPisPercentual.SetTextValue(0, false);
            txtProdutoCstCofins.ClearTexts();
            txtProdutoCofinsPercentual.SetTextValue(0, false);

            txtProdutoEmbalagem.Focus();
        }

        #endregion Métodos de Inclusão

        #region Eventos Itens

        /// <summary>
        /// Prepares the item window for a new item. Clearing the hidden item key makes
        /// CarregarDadosEmbalagem treat the next packaging as new and fill prices and CFOP.
        /// </summary>
        private void menuIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            chkNaoRealizarCalculos.Checked = false;
            hiddenProdutoPrimaryKey.SetValueCall(null);

            WindowProdutosBlock(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            // The combo is emptied separately from the container clear so packagings of the
            // previous item do not remain selectable.
            cmbEmbalagens.RemoveAll();

            windowProduto.Height = ConvertibleUtils.ToInteger(windowProduto.Height.Value);

            // The expiry date stays hidden until a packaging that controls it is chosen.
            txtProdutoDataVencimento.Hide();
            displayFieldProdutoDataVencimento.Show();

            windowProduto.Show();
        }

        #endregion Eventos Itens

        #region Eventos: Distribuição de combustivel

        /// <summary>
        /// Empties the hidden distribution key and every window field before showing it, so no
        /// values from a previously edited row remain.
        /// </summary>
        private void btnDistribuicaoIncluir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                hiddenDistribuirCombustivelPrimaryKey.StatelessValue = string.Empty;

                ControlUtils.LimpaTodosOsCamposNoContainer(windowDistribuirCombustivel);

                windowDistribuirCombustivel.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Needs a selected grid row; its record id goes into the hidden key and is used to load
        /// the tank id, description and quantity shown in the window.
        /// </summary>
        private void btnDistribuicaoEditar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel rowSelectionModel = gridProdutosDistribuicaoCombustivel.RowSelecionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                hiddenDistribuirCombustivelPrimaryKey.SetValueCall(rowSelectionModel.SelectedRecordID);

                var postoCombustivelDistribuicaoTanque = new PostoCombustivelDistribuicaoTanqueVO();
                postoCombustivelDistribuicaoTanque.SetPrimaryKey(rowSelectionModel.SelectedRecordID);

                postoCombustivelDistribuicaoTanque = EntityUtils.GetEntityByCriteria(postoCombustivelDistribuicaoTanque, ExpressionList.New
                (
                    () => postoCombustivelDistribuicaoTanque.PostoCombustivelTanque.Id,
                    () => postoCombustivelDistribuicaoTanque.PostoCombustivelTanque.Descricao,
                    () => postoCombustivelDistribuicaoTanque.Quantidade
                ), DetachedCriteria.NewFromKeys(postoCombustivelDistribuicaoTanque, rowSelectionModel.SelectedRecordID));
                txtDestribuicaoTanque.SearchEntity(postoCombustivelDistribuicaoTanque.PostoCombustivelTanque);
                // The quantity is written as formatted decimal text rather than through
                // SetTextValue.
                txtDestribuicaoTanqueQuantidade.Text = FormaterUtils.FormatDecimal(postoCombustivelDistribuicaoTanque.Quantidade);

                windowDistribuirCombustivel.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void btnDistribuicaoExcluir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel rowSelectionModel = gridProdutosDistribuicaoCombustivel.RowSelecionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Deletion proceeds only when the client sends confirmaExclusao as true; a value
                // Convert.ToBoolean cannot parse throws and ends in the catch below.
                var confirm = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                if (!confirm)
                {
                    return;
                }

                var entity = new PostoCombustivelDistribuicaoTanqueVO();

                // Builds the entity from the selected grid row with tank id, description and
                // quantity, then deletes it in a single operation.
                entity = gridProdutosDistribuicaoCombustivel.GetSelectedEntity<PostoCombustivelDistribuicaoTanqueVO>(ExpressionList.New(
                    () => entity.PostoCombustivelTanque.Id,
                    () => entity.PostoCombustivelTanque.Descricao,
                    () => entity.Quantidade
                ));

                EntityUtils.DeleteSingleOperation(entity);

                // Reloading and clearing the selection keep a deleted row's index from being used
                // by a later edit or delete.
                gridProdutosDistribuicaoCombustivel.Reload();
                gridProdutosDistribuicaoCombustivel.RowSelecionModel.ClearSelections();
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion Eventos: Distribuição de combustivel
    }
}
