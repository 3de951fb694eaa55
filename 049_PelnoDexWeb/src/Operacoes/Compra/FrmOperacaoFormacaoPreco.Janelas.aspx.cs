/*
 * Sets up the two price-formation windows of a purchase pricing page. Each Show method stores an
 * encrypted item key in a hidden field, fills a combo box with every packaging of the item's
 * product and preselects the item's own packaging. It then passes the selected packaging key to
 * that window's price-loading routine. In the first window, a user stock preference can replace
 * that choice with the product's taxable packaging. Choosing a packaging in the simplified combo
 * reloads prices with a null key and puts focus back on the cost field.
 */
using System;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using System.Collections.Generic;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        public void ShowWindowFormacaoPrecoCompleta(FormacaoPrecoBaseVO formacaoPrecoBase, string compraItemPrimaryKey)
        {
            try
            {
                // The caller's item key takes precedence. When it is null, the pricing base's own
                // key is encrypted and stored instead, so the hidden field always holds an
                // encrypted value.
                if (compraItemPrimaryKey != null)
                {
                    compraItemPrimaryKey = EncryptUtils.Encrypt(compraItemPrimaryKey);
                }
                hiddenOperacaoItemNovo.StatelessValue = compraItemPrimaryKey ?? EncryptUtils.Encrypt(formacaoPrecoBase.PrimaryKey);

                ProdutoEmbalagemVO pe = new ProdutoEmbalagemVO();
                // Only the listed columns are loaded. The taxable packaging Id is included here
                // because the preference branch below reads it from the first result.
                IList<ProdutoEmbalagemVO> embalagens = EntityUtils.GetAll(pe,
                    ExpressionList.New(() => pe.Id, () => pe.Descricao, () => pe.Ean, () => pe.ProdutoUnidade.Sigla,() => pe.Produto.ProdutoEmbalagemTributavel.Id),

                    DetachedCriteria.New(() => pe.Produto.Id == formacaoPrecoBase.ProdutoEmbalagem.Produto.Id)
                    );

                string produtoEmbalagemTributavelPrimaryKey = null;
                int i = 0;
                // The items are cleared and the selection is reset to -1, so entries and a
                // selection from an earlier opening of the window do not carry over.
                cmbEmbalagens.RemoveAll();
                ControlUtils.Call(this.cmbEmbalagens.SelectByIndex(-1));
                foreach (ProdutoEmbalagemVO item in embalagens)
                {
                    // Each label is unit, Id with no decimals, EAN and description. For example,
                    // Id 12, EAN "789", unit "UN" and description "Box" give "UN - 12 - 789 -
                    // Box".
                    this.cmbEmbalagens.AddItem(
                        String.Format(
                            "{2} - {0:0} - {1} - {3}",
                            item.Id,
                            item.Ean,
                            item.ProdutoUnidade.Sigla,
                            item.Descricao
                            )
                        , item.PrimaryKey);
                    // The counter i matches the combo index because items are added in loop order.
                    // Although the variable is named for the taxable packaging, at this point it
                    // holds the item's own packaging key, and it stays null if nothing matches.
                    if(item.PrimaryKey == formacaoPrecoBase.ProdutoEmbalagem.PrimaryKey)
                    {
                        produtoEmbalagemTributavelPrimaryKey = item.PrimaryKey;
                        ControlUtils.Call(cmbEmbalagens.SelectByIndex(i));
                                ControlUtils.Call(txtPrecoCustoSimplificadaNovo.SetFocusSelect());
                    }

                    i++;
                }
                /* Inicio-Regra de negócio: se a rotina pâra verificar a option utilizar embalagem tributável na formação de preço venda */
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                // The preference is looked up for the logged company and user together.
                bool isUsarEmbalagemTributavel = PreferenciaUsuarioEstoqueBusiness.IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel(PageUtils.GetEmpresaLogada(Page), usuario);
                if (isUsarEmbalagemTributavel)
                {
                    // The taxable packaging is read from the first loaded packaging, since all of
                    // them belong to the same product. First() throws when no packaging was
                    // returned.
                    var embalagemTributavel = embalagens.First().Produto.ProdutoEmbalagemTributavel;
                    produtoEmbalagemTributavelPrimaryKey = embalagemTributavel.PrimaryKey;
                    // The record is found on the client by its value, because its index is not
                    // tracked. If no record matches, the selection made in the loop stays.
                    // JSON.Serialize turns the key into a quoted script literal.
                    ControlUtils.Call(String.Format(
                        @"
                            var r = {0}.findRecord({0}.valueField, {1});
                            if (r) {{
                                {0}.selectByIndex({0}.store.indexOf(r));
                            }}
                        ", this.cmbEmbalagens.ClientID, JSON.Serialize(produtoEmbalagemTributavelPrimaryKey)
                        ));

                }
                        /* FIM-Regra de negócio: se a rotina pâra verificar a option utilizar embalagem tributável na formação de preço venda */

                this.ProcessarCarregamentoPrecoCompleto(produtoEmbalagemTributavelPrimaryKey);
                this.txtPrecoCompraNovo.Focus();
            }
            catch
            {
                // The exception is rethrown unchanged, so the caller sees the original error.
                throw;
            }

        }

        public void ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(FormacaoPrecoBaseVO formacaoPrecoBase, string compraNaoFiscalItemPrimaryKey)
        {
            try
            {
                if (compraNaoFiscalItemPrimaryKey != null)
                {
                    compraNaoFiscalItemPrimaryKey = EncryptUtils.Encrypt(compraNaoFiscalItemPrimaryKey);
                }
                // This mirrors the complete window but writes to the simplified window's own
                // hidden field.
                hiddenOperacaoItemSimplificadaNovo.StatelessValue = compraNaoFiscalItemPrimaryKey ?? EncryptUtils.Encrypt(formacaoPrecoBase.PrimaryKey);

                ProdutoEmbalagemVO pe = new ProdutoEmbalagemVO();
                // The taxable packaging Id is not loaded here, because this window never applies
                // the taxable-packaging preference.
                IList<ProdutoEmbalagemVO> embalagens = EntityUtils.GetAll(pe,
                    ExpressionList.New(() => pe.Id, () => pe.Descricao, () => pe.Ean, () => pe.ProdutoUnidade.Sigla),

                    DetachedCriteria.New(() => pe.Produto.Id == formacaoPrecoBase.ProdutoEmbalagem.Produto.Id)
                    );

                string produtoEmbalagemTributavelPrimaryKey = null;
                int i = 0;
                cmbEmbalagensFormacaoSimplificada.RemoveAll();
                ControlUtils.Call(this.cmbEmbalagensFormacaoSimplificada.SelectByIndex(-1));
                foreach (ProdutoEmbalagemVO item in embalagens)
                {
                    this.cmbEmbalagensFormacaoSimplificada.AddItem(
                        String.Format(
                            "{2} - {0:0} - {1} - {3}",
                            item.Id,
                            item.Ean,
                            item.ProdutoUnidade.Sigla,
                            item.Descricao
                            )
                        , item.PrimaryKey);
                    if (item.PrimaryKey == formacaoPrecoBase.ProdutoEmbalagem.PrimaryKey)
                    {
                        produtoEmbalagemTributavelPrimaryKey = item.PrimaryKey;
                        ControlUtils.Call(cmbEmbalagensFormacaoSimplificada.SelectByIndex(i));
                    }

                    i++;
                }

                // The loader receives the item's packaging key, or null when no loaded packaging
                // matched it.
                this.ProcessarCarregamentoPrecoCompletoFormacaoSimplificada(produtoEmbalagemTributavelPrimaryKey);
                ControlUtils.Call(txtPrecoCustoSimplificadaNovo.SetFocusSelect(300));
            }
            catch
            {
                throw;
            }
        }

        private void cmbEmbalagensFormacaoSimplificada_SelectNovo(object sender, DirectEventArgs e)
        {
            // A null key is passed, the same value the Show method passes when nothing matched.
            this.ProcessarCarregamentoPrecoCompletoFormacaoSimplificada(null);
            ControlUtils.Call(this.txtPrecoCustoSimplificadaNovo.SetFocusSelect());
        }
    }
}
