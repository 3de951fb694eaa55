/*
 * Saves the price formation a user confirms in the full window for one supplier-invoice item. When
 * the user prices an invoice continuously, it then opens the next item still waiting for a price.
 * The click handler copies every "Novo" field into a new NotaFiscalFornecedorFormacaoPrecoItemVO
 * and ties it to the company's default price table, the chosen packaging, the invoice's formation
 * record and the invoice item whose encrypted key is in a hidden field. After
 * SaveNotaFiscalFornecedorFormacaoPreco it fetches the first matching row of the same invoice from
 * NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW. It shows that row in the simplified or full
 * window, depending on the company's formation type, and otherwise hides windowProduto.
 */
#region [+] Referências

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.FormacaoPreco;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Web.UI.Entity.Extensions;

#endregion

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
  public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
  {
    public void btnConfirmarFormacaoPreco_Click(object sender, DirectEventArgs e)
    {
      // Every failure from validation onward, including the save and the follow-up query, ends in
      // a message box that shows only ex.Message. Nothing is rethrown, and Hide is never reached,
      // so the window stays open.
      try
      {
        // If validation fails, the handler returns early, before any database read or save, and
        // leaves the window open for correction.
        if (!ValidateFormacaoPrecoNovo()) return;

        var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
        // Only ProdutoEmbalagem.Id and RegraTributaria are requested. The entity is used here only
        // for its PrimaryKey, which links the saved row back to the invoice item. The key is
        // decrypted from hiddenNotaFiscalFornecedorItemNovo after FormatString.
        notaFiscalFornecedorItem = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorItemVO>(notaFiscalFornecedorItem,ExpressionList.New<object>(() => notaFiscalFornecedorItem.ProdutoEmbalagem.Id, () => notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria), DetachedCriteria.NewFromKeys(notaFiscalFornecedorItem, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFiscalFornecedorItemNovo.StatelessValue))));

        var empresaVW = PageUtils.GetEmpresaVWLogada(Page);
        // Every formation saved here belongs to this default table. The simplified loader looks up
        // the previous formation by the same pair of TabelaPreco and ProdutoEmbalagem.
        var tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVW);

        var produtoEmbalagem = new ProdutoEmbalagemVO();
        // The packaging comes from the entity held by txtProdutoEmbalagem, not from the invoice
        // item loaded above. Nothing here requires the two to be the same packaging.
        produtoEmbalagem = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New<object>(() => produtoEmbalagem.Id));
        // The invoice's formation header is keyed by the decrypted hiddenNotaPrimaryKey. The same
        // hidden value rebuilds NotaFiscalFornecedor below, so both steps refer to one invoice.
        var notaFiscalFornecedorFormacaoPreco = GetNotaFiscalFormacaoPreco(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)), null);

        var notaFiscalFormacaoPrecoItem = new NotaFiscalFornecedorFormacaoPrecoItemVO();
        notaFiscalFormacaoPrecoItem.TabelaPreco = tabelaPreco;
        notaFiscalFormacaoPrecoItem.ProdutoEmbalagem = produtoEmbalagem;
        notaFiscalFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco = notaFiscalFornecedorFormacaoPreco;
        // These are audit fields: the logged user and the server's local time from DateTime.Now,
        // taken at confirmation rather than at save.
        notaFiscalFormacaoPrecoItem.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(Page);
        notaFiscalFormacaoPrecoItem.DataUltimaAlteracao = DateTime.Now;
        // Values are copied as displayed, and nothing is recalculated here. The stored percentages
        // and amounts are whatever the last calculation on the form left in the fields, so a stale
        // field is saved as it stands.
        notaFiscalFormacaoPrecoItem.PrecoCompra = txtPrecoCompraNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.FreteValorEntradaPercentual = txtFreteEntradaPercentualNovo.GetDecimalValue();

        notaFiscalFormacaoPrecoItem.OutrasDespesasEntradaPercentual = txtOutrasDespesasEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.DescontoValorEntradaPercentual = txtDescontoEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsEntradaPercentual = txtAliquotaIcmsEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.IcmsDesoneradoEntradaPercentual = txtIcmsDesoneradoEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsStCreditoEntradaPercentual = txtAliquotaIcmsStCreditoEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaReducaoIcmsEntradaPercentual = txtAliquotaReducaoIcmsEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaReducaoIcmsStEntradaPercentual = txtAliquotaReducaoIcmsStEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsStEntradaPercentual = txtAliquotaIcmsStEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.MvaEntradaPercentual = txtMvaEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.PautaEntradaValor = txtPautaEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIpiEntradaPercentual = txtAliquotaIpiEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaPisEntradaPercentual = txtAliquotaPisEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaCofinsEntradaPercentual = txtAliquotaCofinsEntradaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.FreteFaturamentoEntradaValor = txtFreteFaturamentoEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.ImpostosFaturamentoEntradaValor = txtImpostosFaturamentoEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.OutrosFaturamentoEntradaValor = txtOutrosFaturamentoEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.PrecoCusto = txtPrecoCustoNovo.GetDecimalValue();
        // The Simples output rate is saved with the full formation. The simplified loader in this
        // class copies no AliquotaSimplesSaida values into its item.
        notaFiscalFormacaoPrecoItem.AliquotaSimplesSaidaPercentual = txtAliquotaSimplesSaidaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.ImpostoRendaSaidaPercentual = txtImpostoRendaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaCsllSaidaPercentual = txtAliquotaCsllPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaCppSaidaPercentual = txtAliquotaCppPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsSaidaPercentual = txtAliquotaIcmsSaidaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaReducaoIcmsSaidaPercentual = txtAliquotaReducaoIcmsSaidaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaReducaoIcmsStSaidaPercentual = txtAliquotaReducaoIcmsStSaidaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsStSaidaPercentual = txtAliquotaIcmsStSaidaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.MvaSaidaPercentual = txtMvaSaidaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIpiSaidaPercentual = txtAliquotaIpiSaidaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaPisSaidaPercentual = txtAliquotaPisSaidaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaCofinsSaidaPercentual = txtAliquotaCofinsSaidaPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.CustoFuncionalPercentual = txtCustoFuncionalPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.ComissaoSaidaPercentual = txtComissaoPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.LucroPercentual = txtLucroPercentualNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.LucroAtacadoPercentual = txtLucroAtacadoPercentualNovo.GetDecimalValue();

        // The amount for each percentage above is stored in its own field. Readers of the saved
        // item therefore get both numbers without recomputing amounts from PrecoCompra or
        // PrecoCusto.
        notaFiscalFormacaoPrecoItem.FreteValorEntradaValor = txtFreteEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.OutrasDespesasEntradaValor = txtOutrasDespesasEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.DescontoValorEntradaValor = txtDescontoEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsEntradaValor = txtAliquotaIcmsEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.IcmsDesoneradoEntradaValor = txtIcmsDesoneradoEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsStCreditoEntradaValor = txtAliquotaIcmsStCreditoEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaReducaoIcmsEntradaValor = txtAliquotaReducaoIcmsEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaReducaoIcmsStEntradaValor = txtAliquotaReducaoIcmsStEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsStEntradaValor = txtAliquotaIcmsStEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.MvaEntradaValor = txtMvaEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.PautaEntradaValor = txtPautaEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIpiEntradaValor = txtAliquotaIpiEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaPisEntradaValor = txtAliquotaPisEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaCofinsEntradaValor = txtAliquotaCofinsEntradaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.PrecoCusto = txtPrecoCustoNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaSimplesSaidaValor = txtAliquotaSimplesSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.ImpostoRendaSaidaValor = txtImpostoRendaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaCsllSaidaValor = txtAliquotaCsllValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaCppSaidaValor = txtAliquotaCppValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsSaidaValor = txtAliquotaIcmsSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaReducaoIcmsSaidaValor = txtAliquotaReducaoIcmsSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaReducaoIcmsStSaidaValor = txtAliquotaReducaoIcmsStSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIcmsStSaidaValor = txtAliquotaIcmsStSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.MvaSaidaValor = txtMvaSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.PautaSaidaValor = txtPautaSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaIpiSaidaValor = txtAliquotaIpiSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaPisSaidaValor = txtAliquotaPisSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.AliquotaCofinsSaidaValor = txtAliquotaCofinsSaidaValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.CustoFuncionalValor = txtCustoFuncionalValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.ComissaoSaidaValor = txtComissaoValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.LucroValor = txtLucroValorNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.LucroAtacadoValor = txtLucroAtacadoValorNovo.GetDecimalValue();

        // PrecoVendaAnterior is read from the non-"Novo" field. This keeps the price in force
        // before this formation alongside the new PrecoVenda in the same row.
        notaFiscalFormacaoPrecoItem.PrecoVendaAnterior = txtPrecoVendaAnterior.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.PrecoVenda = txtPrecoVendaNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.QtdeMinimaPrecoAtacado = txtQtdeMinimaPrecoAtacadoNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.PrecoAtacado = txtPrecoAtacadoNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.PrecoEquilibrio = txtPrecoEquilibrioNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.PrecoEquilibrioFiscal = txtPrecoEquilibrioFiscalNovo.GetDecimalValue();
        // Both markups are stored as typed, one over cost and one over purchase price. For
        // example, a cost of 10 and a sale price of 15 would show 50 percent if the form computed
        // it as the simplified loader does.
        notaFiscalFormacaoPrecoItem.MarkUpPercentual = txtMarkUpNovo.GetDecimalValue();
        notaFiscalFormacaoPrecoItem.MarkUpPrecoCompraPercentual = txtMarkUpPrecoCompraNovo.GetDecimalValue();

        // This link to the invoice item is the only use of the entity loaded at the start of the
        // handler.
        notaFiscalFormacaoPrecoItem.NotaFiscalFornecedorItemPrimaryKey = notaFiscalFornecedorItem.PrimaryKey;
        // The save runs before the continuation check. If the save throws, the handler skips both
        // the next-item lookup and hiding the window, and goes straight to the message box.
        SaveNotaFiscalFornecedorFormacaoPreco(notaFiscalFormacaoPrecoItem, false);

        var usuario = PageUtils.GetUsuarioLogado(Page);
        // Continuing to the next item needs both the user preference for continuous pricing and a
        // non-null hiddenEditarFormacaoPreco. If either is missing, the window is simply hidden.
        if (PreferenciaUsuarioEstoqueBusiness.IsFormarPrecoNotaFiscalFornecedorContinuamente(PageUtils.GetEmpresaLogada(Page), usuario) && hiddenEditarFormacaoPreco.StatelessValue != null)
        {
          NotaFiscalFornecedor = new NotaFiscalFornecedorVO();
          // This replaces the page's NotaFiscalFornecedor property with an object built only from
          // the decrypted key. The criteria below read Empresa, Pessoa, Modelo, Serie and Numero
          // from it, so the query depends on what SetPrimaryKey fills in.
          NotaFiscalFornecedor.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));
          var notaFiscalFornecedorItemSemFormacaoPreco = new NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW();

          // The view is filtered on company, supplier, model, series and number, ordered by Id and
          // limited to one row. FirstOrDefault then yields the lowest-Id match or null. The
          // columns requested include the invoice's freight, tax and other billing totals and
          // percentages, plus the packaging, unit and product fields used to start the next
          // formation.
          notaFiscalFornecedorItemSemFormacaoPreco = EntityUtils.GetAll(notaFiscalFornecedorItemSemFormacaoPreco,
            ExpressionList.New<object>(
              () => notaFiscalFornecedorItemSemFormacaoPreco,
              () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.FreteFaturamentoValor,
              () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.ImpostosFaturamentoValor,
              () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.OutrosFaturamentoValor,
              () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.FreteFaturamentoPercentual,
              () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.ImpostosFaturamentoPercentual,
              () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.OutrosFaturamentoPercentual,
              () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Id,
              () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Descricao,
              () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Ean,
              () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.ProdutoUnidade.Sigla,
              () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Produto.Id,
              () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Produto.Descricao,
              () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.RegraTributaria.Id),
            DetachedCriteria.New(
                () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.Empresa.Id == NotaFiscalFornecedor.Empresa.Id,
                () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.Pessoa.Id == NotaFiscalFornecedor.Pessoa.Id,
                () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.Modelo.Id == NotaFiscalFornecedor.Modelo.Id,
                () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.Serie == NotaFiscalFornecedor.Serie,
                () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.Numero == NotaFiscalFornecedor.Numero 
            ),
                OrderBy.NewArray(
                () => notaFiscalFornecedorItemSemFormacaoPreco.Id
            ), 1).FirstOrDefault();

          // A null result ends the sequence and closes windowProduto, the same outcome as when
          // continuation is off.
          if (notaFiscalFornecedorItemSemFormacaoPreco != null)
          {
            // The formation type is read from the company preferences on every confirmation, so a
            // changed setting applies to the next item opened.
            var tipo = PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresaVW);

            // SimplificadaTabelaDois and Simples both open the simplified window, and every other
            // type opens the full window. In both branches GetFormacaoPrecoBase builds the
            // starting values from the view row, and its PrimaryKey identifies the item being
            // priced.
            if (tipo == FormacaoPrecoTipoEnum.SimplificadaTabelaDois || tipo == FormacaoPrecoTipoEnum.Simples)
              ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(GetFormacaoPrecoBase(notaFiscalFornecedorItemSemFormacaoPreco), notaFiscalFornecedorItemSemFormacaoPreco.PrimaryKey);
            else
              ShowWindowFormacaoPrecoCompleta(GetFormacaoPrecoBase(notaFiscalFornecedorItemSemFormacaoPreco), notaFiscalFornecedorItemSemFormacaoPreco.PrimaryKey);
          }
          else
            windowProduto.Hide();
        }
        else
          windowProduto.Hide();
     }
      catch (Exception ex) { ControlUtils.ShowMessageBox(ex.Message, null); }
    }
  }
}
