/*
 * Builds the packaging selection for a supplier-invoice item's price-formation windows. Each Show
 * method puts an encrypted key into a hidden field and loads every packaging of the item's product
 * into a combo box. It selects the packaging that matches the base record, then passes that key to
 * the window's loading method. The full window can replace that choice with the product's taxable
 * packaging when a user preference is on. In the simplified window, picking a packaging reloads
 * the prices through the same loading method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        #region Métodos

        #region Shows

        /// <summary>
        /// Opens the full price-formation window. The flow is: store the key, fill the combo, pick
        /// a packaging, optionally override it with the taxable packaging, then load prices for the
        /// final choice.
        /// </summary>
        public void ShowWindowFormacaoPrecoCompleta(
            FormacaoPrecoBaseVO formacaoPrecoBase,
            string notaFiscalFornecedorItemPrimaryKey)
        {
            try
            {
                // The hidden field ends up with the item key when one is given, otherwise with the
                // base record's key. Either value is encrypted.
                if (notaFiscalFornecedorItemPrimaryKey != null)
                {
                    notaFiscalFornecedorItemPrimaryKey = EncryptUtils.Encrypt(notaFiscalFornecedorItemPrimaryKey);
                }

                hiddenNotaFiscalFornecedorItemNovo.StatelessValue = notaFiscalFornecedorItemPrimaryKey
                                                                    ?? EncryptUtils.Encrypt(formacaoPrecoBase.PrimaryKey);

                var produtoEmbalagemCriteria = new ProdutoEmbalagemVO();
                // The query is limited to the base packaging's product. It also reads the
                // product's taxable packaging Id, which the preference override below relies on.
                IList<ProdutoEmbalagemVO> embalagens = EntityUtils.GetAll(
                    produtoEmbalagemCriteria,
                    ExpressionList.New(
                        () => produtoEmbalagemCriteria.Id,
                        () => produtoEmbalagemCriteria.Descricao,
                        () => produtoEmbalagemCriteria.Ean,
                        () => produtoEmbalagemCriteria.ProdutoUnidade.Sigla,
                        () => produtoEmbalagemCriteria.Produto.ProdutoEmbalagemTributavel.Id),
                    DetachedCriteria.New(() => produtoEmbalagemCriteria.Produto.Id == formacaoPrecoBase.ProdutoEmbalagem.Produto.Id));
                // This stays null when no packaging matches the base record, and the loading call
                // then receives null.
                string embalagemSelecionada = null;
                int i = 0;

                // Clearing the items and resetting the selection to -1 stops a packaging from a
                // previously shown item from staying selected.
                cmbEmbalagens.RemoveAll();
                ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagens, -1));

                foreach (ProdutoEmbalagemVO p in embalagens)
                {
                    // The text puts unit first, then Id, EAN and description. For example, Sigla
                    // "UN", Id 12 and description "Caixa" give "UN - 12 - <EAN> - Caixa".
                    cmbEmbalagens.AddItem(
                        String.Format("{2} - {0:0} - {1} - {3}", p.Id, p.Ean, p.ProdutoUnidade.Sigla, p.Descricao),
                        p.PrimaryKey);

                    if (p.PrimaryKey == formacaoPrecoBase.ProdutoEmbalagem.PrimaryKey)
                    {
                        embalagemSelecionada = p.PrimaryKey;
                        // i counts items in the order they were added, so it equals the matching
                        // row's index in the combo.
                        ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagens, i));

                        ControlUtils.Call(txtPrecoCustoSimplificadaNovo.SetFocusSelect());
                    }

                    i++;
                }

                UsuarioVO usuarioLogado = this.Page.GetUsuarioLogado();

                var PreferenciaUsuarioEstoqueBusiness =
                    PelnoDex.Business.Preferencias.Usuario.Cadastro.PreferenciaUsuarioEstoqueBusiness.
                        IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel(PageUtils.GetEmpresaLogada(this.Page), usuarioLogado);

                // When the preference is on, the taxable packaging replaces any match found above.
                if (PreferenciaUsuarioEstoqueBusiness)
                {
                    // First() throws when the product has no packagings. That exception is
                    // rethrown by the catch below.
                    ProdutoEmbalagemVO produtoEmbalagemTributavel = embalagens.First().Produto.ProdutoEmbalagemTributavel;
                    embalagemSelecionada = produtoEmbalagemTributavel.PrimaryKey;
                    // The selection runs client-side by value. If no record has that value, the
                    // combo keeps its earlier selection, but embalagemSelecionada still holds the
                    // taxable key. JSON.Serialize turns the key into a quoted script literal.
                    ControlUtils.Call(
                        $@"
                            var r = {cmbEmbalagens.ClientID}.findRecord({cmbEmbalagens.ClientID}.valueField, {
                            JSON.Serialize(embalagemSelecionada)});
                            if (r) {{
                                {cmbEmbalagens.ClientID}.selectByIndex({cmbEmbalagens.ClientID}.store.indexOf(r));
                            }}
                        ");
                }

                // Prices load for the final key, which is the taxable one when the override
                // applied.
                ProcessarCarregamentoPrecoCompleto(embalagemSelecionada);

                txtPrecoCompraNovo.Focus();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the simplified window and follows the same steps as the full one. It does not read
        /// the taxable packaging and has no preference override.
        /// </summary>
        public void ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(
            FormacaoPrecoBaseVO formacaoPrecoBase,
            string notaFiscalFornecedorItemPrimaryKey)
        {
            try
            {
                if (notaFiscalFornecedorItemPrimaryKey != null)
                {
                    notaFiscalFornecedorItemPrimaryKey = EncryptUtils.Encrypt(notaFiscalFornecedorItemPrimaryKey);
                }

                hiddenNotaFiscalFornecedorItemSimplificadaNovo.StatelessValue = notaFiscalFornecedorItemPrimaryKey
                                                                                ?? EncryptUtils.Encrypt(
                                                                                    formacaoPrecoBase.PrimaryKey);

                var produtoEmbalagemCriteria = new ProdutoEmbalagemVO();
                IList<ProdutoEmbalagemVO> embalagens = EntityUtils.GetAll(
                    produtoEmbalagemCriteria,
                    ExpressionList.New(
                        () => produtoEmbalagemCriteria.Id,
                        () => produtoEmbalagemCriteria.Descricao,
                        () => produtoEmbalagemCriteria.Ean,
                        () => produtoEmbalagemCriteria.ProdutoUnidade.Sigla),
                    DetachedCriteria.New(() => produtoEmbalagemCriteria.Produto.Id == formacaoPrecoBase.ProdutoEmbalagem.Produto.Id));
                // This stays null when no packaging matches, and that null is passed to the
                // loading call.
                string embalagemSelecionada = null;
                int i = 0;

                // The combo is cleared and deselected before refilling, for the same reason as in
                // the full window.
                cmbEmbalagensFormacaoSimplificada.RemoveAll();
                ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagensFormacaoSimplificada, -1));

                foreach (ProdutoEmbalagemVO p in embalagens)
                {
                    cmbEmbalagensFormacaoSimplificada.AddItem(
                        String.Format("{2} - {0:0} - {1} - {3}", p.Id, p.Ean, p.ProdutoUnidade.Sigla, p.Descricao),
                        p.PrimaryKey);

                    // Packagings are matched by PrimaryKey, so only the base record's own
                    // packaging gets selected.
                    if (p.PrimaryKey == formacaoPrecoBase.ProdutoEmbalagem.PrimaryKey)
                    {
                        embalagemSelecionada = p.PrimaryKey;
                        ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagensFormacaoSimplificada, i));
                    }

                    i++;
                }

                ProcessarCarregamentoPrecoCompletoFormacaoSimplificada(embalagemSelecionada);

                ControlUtils.Call(txtPrecoCustoSimplificadaNovo.SetFocusSelect(300));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs when the user picks another packaging in the simplified window. It passes null
        /// rather than a key, unlike the Show method, and then puts focus back on the cost field.
        /// </summary>
        private void cmbEmbalagensFormacaoSimplificada_SelectNovo(
            object sender,
            DirectEventArgs e)
        {
            ProcessarCarregamentoPrecoCompletoFormacaoSimplificada(null);

            ControlUtils.Call(txtPrecoCustoSimplificadaNovo.SetFocusSelect());
        }

        #endregion

        #endregion
    }
}
