/*
 * Fills the packaging combo boxes of the full and the simplified price-formation windows for one
 * product in the given company, then passes the chosen packaging key to the matching loading
 * routine. Both Show methods store an encrypted origin key in a hidden field, read the product's
 * packaging rows filtered by product and company, rebuild the combo, and select the row whose key
 * equals the base packaging key. The full window can then switch the selection to the product's
 * taxable packaging, depending on a user preference. The simplified window's select handler
 * reloads its prices when the user picks another packaging.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
	public partial class WMFormacaoPrecoOperacao : WMGenericClass
	{
        /// <summary>
        /// Runs the combo rebuild and the focus choice before ProcessarCarregamentoPrecoCompleto,
        /// so that routine receives the key chosen here.
        /// </summary>
        private void ShowWindowFormacaoPrecoCompleta(EmpresaVO empresa, FormacaoPrecoBaseVO formacaoPrecoBase, string itemOrigemPrimaryKey)
        {
            // The origin key is encrypted only when given. Otherwise the next assignment falls
            // back to the encrypted base key, so the hidden field always holds an encrypted value.
            if (itemOrigemPrimaryKey != null) itemOrigemPrimaryKey = EncryptUtils.Encrypt(itemOrigemPrimaryKey);

            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);
            hiddenItemOrigemNovo.StatelessValue = itemOrigemPrimaryKey ?? EncryptUtils.Encrypt(formacaoPrecoBase.PrimaryKey);

            ProdutoCadastroTabelaPadraoVW produtoCadastroTabelaPadraoVW = new ProdutoCadastroTabelaPadraoVW();
            // The taxable packaging Id is projected here because the preference branch below reads
            // ProdutoEmbalagemTributavel from the first row.
            IList<ProdutoCadastroTabelaPadraoVW> embalagens = EntityUtils.GetAll(produtoCadastroTabelaPadraoVW,
                ExpressionList.New(
                () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Id,
                () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Descricao,
                () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Ean,
                () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id
                    ),
                DetachedCriteria.New(
                    () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Produto.Id == formacaoPrecoBase.ProdutoEmbalagem.Produto.Id,
                    () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.Empresa.Id == empresa.Id)
                );

            // Clearing and resetting to index -1 first means that, when no row matches, the combo
            // shows no selection instead of one left from an earlier product.
            cmbEmbalagens.RemoveAll();
            ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagens, -1));

            string embalagemSelecionadaPrimaryKey = null;
            int i = 0;
            foreach (var p in embalagens)
            {
                var produtoEmbalagem = p.ProdutoEstoque.ProdutoEmbalagem;

                // {0:0} prints the Id with no decimals. For example, Sigla "CX", Id 12, Ean "A1"
                // and Descricao "D" give "CX - 12 - A1 - D". The item value is the packaging
                // PrimaryKey.
                cmbEmbalagens.AddItem(string.Format("{2} - {0:0} - {1} - {3}",
                    produtoEmbalagem.Id, produtoEmbalagem.Ean, produtoEmbalagem.ProdutoUnidade.Sigla, produtoEmbalagem.Descricao),
                    produtoEmbalagem.PrimaryKey);

                // If no row matches, embalagemSelecionadaPrimaryKey stays null, and null is what
                // gets passed on for loading.
                if (produtoEmbalagem.PrimaryKey == formacaoPrecoBase.ProdutoEmbalagem.PrimaryKey)
                {
                    embalagemSelecionadaPrimaryKey = produtoEmbalagem.PrimaryKey;
                    // i is still the index of the item just added, because it is incremented only
                    // at the end of the loop body.
                    ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagens, i));

                    // The preference decides which input gets focus and has its text selected,
                    // after a 200 delay: the functional cost percentage or the purchase price.
                    if (PreferenciaUsuarioEstoqueBusiness.IsFormacaoPrecoNFFornecedorTabulacaoCustoFuncional(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                    {
                        ControlUtils.Call(ExtHelper.SetFocusSelect(txtCustoFuncionalPercentualNovo, 200));
                    }
                    else
                    {
                        ControlUtils.Call(ExtHelper.SetFocusSelect(txtPrecoCompraNovo, 200));
                    }
                }

                i++;
            }

            bool usarUnidadeTributavel = PreferenciaUsuarioEstoqueBusiness.IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

            if (usarUnidadeTributavel && embalagens.Count > 0)
            {
                // The preference is applied only when the product has packaging in this company;
                // the list is only non-empty when the current packaging or another exists for the
                // company.
                var embalagem = embalagens.First().ProdutoEstoque.ProdutoEmbalagem;
                // Every row belongs to the same product because of the criteria, so the first row
                // is enough to reach the taxable packaging.
                var embalagemTributavel = embalagem.Produto.ProdutoEmbalagemTributavel;
                // This overrides any match found in the loop, even when the taxable packaging
                // differs from the base packaging.
                embalagemSelecionadaPrimaryKey = embalagemTributavel.PrimaryKey;

                // Selection happens on the client by looking up the record by its value field. If
                // the taxable key is not among the listed items, the combo keeps its earlier
                // selection, but the overridden key is still passed on.
                ControlUtils.Call($@"
                        var r = {cmbEmbalagens.ClientID}.findRecord({cmbEmbalagens.ClientID}.valueField, {JSON.Serialize(embalagemSelecionadaPrimaryKey)});
                        if (r) {{
                            {cmbEmbalagens.ClientID}.selectByIndex({cmbEmbalagens.ClientID}.store.indexOf(r));
                        }}
                    ");
            }

            this.ProcessarCarregamentoPrecoCompleto(embalagemSelecionadaPrimaryKey);
        }

        /// <summary>
        /// Same rebuild as the full window, but without the taxable-packaging preference. Focus
        /// always goes to the simplified cost field.
        /// </summary>
        private void ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(EmpresaVO empresa, FormacaoPrecoBaseVO formacaoPrecoBase, string itemOrigemPrimaryKey)
        {
            if (itemOrigemPrimaryKey != null) itemOrigemPrimaryKey = EncryptUtils.Encrypt(itemOrigemPrimaryKey);

            hiddenItemOrigemSimplificadaNovo.StatelessValue = itemOrigemPrimaryKey ?? EncryptUtils.Encrypt(formacaoPrecoBase.PrimaryKey);

            ProdutoCadastroTabelaPadraoVW produtoCadastroTabelaPadraoVW = new ProdutoCadastroTabelaPadraoVW();
            IList<ProdutoCadastroTabelaPadraoVW> embalagens = EntityUtils.GetAll(produtoCadastroTabelaPadraoVW,
                ExpressionList.New(
                () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Id,
                () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Descricao,
                () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Ean,
                () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.ProdutoUnidade.Sigla
                ),
                DetachedCriteria.New(
                    () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.ProdutoEmbalagem.Produto.Id == formacaoPrecoBase.ProdutoEmbalagem.Produto.Id,
                    () => produtoCadastroTabelaPadraoVW.ProdutoEstoque.Empresa.Id == empresa.Id)
                );

            string embalagemSelecionadaPrimaryKey = null;

            cmbEmbalagensFormacaoSimplificada.RemoveAll();
            ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagensFormacaoSimplificada, -1));

            int i = 0;
            foreach (var p in embalagens)
            {
                var produtoEmbalagem = p.ProdutoEstoque.ProdutoEmbalagem;

                cmbEmbalagensFormacaoSimplificada.AddItem(string.Format("{2} - {0:0} - {1} - {3}",
                    produtoEmbalagem.Id, produtoEmbalagem.Ean, produtoEmbalagem.ProdutoUnidade.Sigla, produtoEmbalagem.Descricao),
                    produtoEmbalagem.PrimaryKey);

                if (produtoEmbalagem.PrimaryKey == formacaoPrecoBase.ProdutoEmbalagem.PrimaryKey)
                {
                    embalagemSelecionadaPrimaryKey = produtoEmbalagem.PrimaryKey;
                    ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagensFormacaoSimplificada, i));
                }

                i++;
            }

            this.ProcessarCarregamentoPrecoCompletoFormacaoSimplificada(embalagemSelecionadaPrimaryKey);
            // Focus is set after loading, with a delay of 300.
            ControlUtils.Call(ExtHelper.SetFocusSelect(txtPrecoCustoSimplificadaNovo, 300));
        }

        /// <summary>
        /// Passes null instead of a key, unlike the Show method, then puts focus back on the
        /// simplified cost field.
        /// </summary>
        private void CmbEmbalagensFormacaoSimplificada_SelectNovo(object sender, DirectEventArgs e)
        {
            this.ProcessarCarregamentoPrecoCompletoFormacaoSimplificada(null);
            ControlUtils.Call(ExtHelper.SetFocusSelect(txtPrecoCustoSimplificadaNovo));
        }
    }
}
