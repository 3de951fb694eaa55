/*
 * Loads a full price formation for one product package. It reads the package with its tax rules
 * and the company's default price table, then fills the screen controls and sends the tax data to
 * the client-side package control. It builds a new formation whose purchase-side fields come from
 * the item already posted in this operation, else from a base derived from the origin item, else
 * from a blank object. Its sale-side fields come from the posted item, else from tax-rule rates
 * plus the previous price or the table's percentages. The result is loaded with a package-quantity
 * multiplier and is recalculated only when no item was posted yet.
 */
using System.Drawing;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        /// <summary>
        /// The package key comes from selectedValue when a caller passes one, otherwise from the
        /// combo. The method also decrypts two hidden fields, the origin item and the operation
        /// key, so both must already hold their encrypted values when it is called.
        /// </summary>
        private void ProcessarCarregamentoPrecoCompleto(string selectedValue = null)
        {
            selectedValue = selectedValue ?? this.cmbEmbalagens.SelectedItem.Value;
            var embalagemSelecionada = new ProdutoEmbalagemVO();
            // Only the listed properties are fetched. The nested paths such as
            // RegraTributaria.CstIcmsSaida.Id are needed because the script calls below read them.
            // The row is located by the keys parsed from selectedValue.
            embalagemSelecionada = EntityUtils.GetEntityByCriteria(
                embalagemSelecionada,
                ExpressionList.New(
                    () => embalagemSelecionada.Id,
                    () => embalagemSelecionada.QtdeEmbalagem,
                    () => embalagemSelecionada.Comissao,
                    () => embalagemSelecionada.Descricao,
                    () => embalagemSelecionada.Produto.Descricao,
                    () => embalagemSelecionada.ProdutoUnidade.Sigla,
                    () => embalagemSelecionada.Produto.ComissaoNaVendaPercentual,
                    () => embalagemSelecionada.RegraTributaria,
                    () => embalagemSelecionada.RegraTributaria.CstIcmsSaida.Id,
                    () => embalagemSelecionada.RegraTributariaModuloCalreLia,
                    () => embalagemSelecionada.RegraTributariaModuloCalreLia.CstIcmsSaida.Id,
                    () => embalagemSelecionada.Produto.ProdutoEmbalagemTributavel.Id
                ),
                DetachedCriteria.NewFromKeys<ProdutoEmbalagemVO>(embalagemSelecionada, selectedValue)
            );
            // The calreLia tax rule takes precedence over the package's own rule. At least one of
            // them must be set, because the rule is dereferenced below without a null check.
            var regraTributariaPadrao = embalagemSelecionada.RegraTributariaModuloCalreLia ?? embalagemSelecionada.RegraTributaria;
            // Both search controls are filled with the loaded entities directly, without running a
            // search.
            this.txtProdutoEmbalagem.SearchEntityWithoutSearch(embalagemSelecionada);
            this.txtRegraTributaria.SearchEntityWithoutSearch(regraTributariaPadrao);

            // Emits a script line on the client object of the package control, for example
            // "ctl01_txtProdutoEmbalagem.RegraTributariaId = 12;", so client-side code knows the
            // effective tax rule.
            ControlUtils.Call(string.Format("{0}.RegraTributariaId = {1};", this.txtProdutoEmbalagem.ClientID, regraTributariaPadrao.Id.ToInteger()));
            // The CST id is written inside quotes, so the client receives it as a string rather
            // than a number.
            ControlUtils.Call(string.Format("{0}.CstIcmsSaida = '{1}';", this.txtProdutoEmbalagem.ClientID, regraTributariaPadrao.CstIcmsSaida.Id));
            var empresaVW = PageUtils.GetEmpresaVWLogada(this.Page);
            // The default price table drives both the lookup of the current price and the fallback
            // percentages. Its Id and percentages are read later without a null check, so a table
            // must exist.
            var tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVW);
            // Shows the total stock of this package for the logged company.
            var estoqueAtual = ProdutoBusiness.GetEstoqueTotal(empresaVW, embalagemSelecionada);

            txtEstoqueAtualDisplayNovo.SetTextValue(estoqueAtual);

            // Both panels are cleared before new data is loaded, so values from a previously
            // selected package do not remain.
            this.LimparFormacaoPrecoAnterior();
            this.LimparFormacaoPrecoNovo();

            txtProdutoQtdEmbalagemNovo.SetTextValue(embalagemSelecionada.QtdeEmbalagem);
            // The hidden field holds the origin item encrypted. It is decrypted and then resolved
            // into the item entity, whose package quantity is used later for the multiplier.
            var itemOrigemDescriptografado = EncryptUtils.Decrypt(hiddenItemOrigemNovo.StatelessValue.FormatString());
            var itemOrigem = this.GetItemOrigem(itemOrigemDescriptografado);
            // Optional hook for extra data. The null-conditional call makes this a no-op when no
            // handler is attached.
            this.ProcessarCarregamentoPrecoCompletoDadosExtras?.Invoke(itemOrigem);

            var formacaoPrecoAnterior = new FormacaoPrecoVO();
            // The saved formation for the pair (default table, selected package) is the "current
            // price". When it is null, the page shows zeros and the sale-side percentages fall
            // back to the table.
            formacaoPrecoAnterior = EntityUtils.GetEntityByCriteria(
                formacaoPrecoAnterior,
                ExpressionList.New(() => formacaoPrecoAnterior),
                DetachedCriteria.New(
                    () => formacaoPrecoAnterior.TabelaPreco.Id == tabelaPrecoPadrao.Id,
                    () => formacaoPrecoAnterior.ProdutoEmbalagem.Id == embalagemSelecionada.Id)
            );

            // Base derived from the origin item. It is used only as the second fallback when this
            // operation has no posted item for the package.
            var formacaoPrecoBase = this.GetFormacaoPrecoBase(itemOrigem);

            // The operation key is decrypted from page state and set on an empty VO. Nothing is
            // loaded here; the VO only supplies the key.
            var primaryKeyFormacaoPreco = EncryptUtils.Decrypt(HiddenOperacaoPrimaryKey.StatelessValue.FormatString());

            var operacaoFormacaoPreco = new OperacaoFormacaoPrecoVO();
            ManagedEntityUtils.SetPrimaryKey(operacaoFormacaoPreco, primaryKeyFormacaoPreco);

            // The item is built with just operation, table and package so that its composite
            // PrimaryKey can be read and used to find an item already posted in this operation.
            var operacaoFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();
            operacaoFormacaoPrecoItem.OperacaoFormacaoPreco = operacaoFormacaoPreco;
            operacaoFormacaoPrecoItem.TabelaPreco = tabelaPrecoPadrao;
            operacaoFormacaoPrecoItem.ProdutoEmbalagem = embalagemSelecionada;

            var primaryKeyOperacaoFormacaoPrecoItem = operacaoFormacaoPrecoItem.PrimaryKey;
            // A null result means this package is being formed for the first time in this
            // operation. That choice controls the defaults, the multiplier, the price warning and
            // the recalculation below.
            var operacaoFormacaoPrecoItemLancado = this.GetOperacaoFormacaoPrecoItem(primaryKeyOperacaoFormacaoPrecoItem);

            // When an item was posted, its saved sale-side values are reused as they are, viewed
            // through the base type.
            FormacaoPrecoBaseVO formacaoPrecoDoMomento = operacaoFormacaoPrecoItemLancado;

            if (formacaoPrecoAnterior != null)
            {
                // Formats the current sale price as a bold black 14-point number for the window
                // title.
                var colorRenderer = new CustomTextRenderer
                {
                    Color = ColorTranslator.FromHtml("#000000"),
                    FontSize = 14,
                    FontWeight = FontWeight.Bold,
                    TextRenderer = new DoubleRenderer()
                };

                this.windowProduto.Title = $"Formação de Preço - Preço Atual: {colorRenderer.Print(formacaoPrecoAnterior.PrecoVenda)}";
                // Loads the saved formation into the "previous" panel so it can be compared with
                // the new one.
                this.CarregarFormacaoPrecoAnterior(formacaoPrecoAnterior);
            }
            else
            {
                this.windowProduto.Title = "Formação de Preço";

                // With no current price, the three "current" displays show zero instead of stale
                // values.
                this.txtPrecoCompraAtualDisplayNovo.SetTextValue(0);
                this.txtPrecoCustoAtualDisplayNovo.SetTextValue(0);
                this.txtPrecoVendaAtualDisplayNovo.SetTextValue(0);
            }

            // Only when nothing was posted: sale-side tax rates are seeded from the effective tax
            // rule chosen above.
            if (formacaoPrecoDoMomento == null)
            {
                formacaoPrecoDoMomento = new FormacaoPrecoBaseVO();

                formacaoPrecoDoMomento.AliquotaSimplesSaidaPercentual = regraTributariaPadrao.AliquotaSimplesNacionalSaida;
                formacaoPrecoDoMomento.ImpostoRendaSaidaPercentual = regraTributariaPadrao.AliquotaImpostoRendaSaida;
                formacaoPrecoDoMomento.AliquotaCsllSaidaPercentual = regraTributariaPadrao.AliquotaCsllSaida;
                formacaoPrecoDoMomento.AliquotaCppSaidaPercentual = regraTributariaPadrao.AliquotaCppSaida;
                formacaoPrecoDoMomento.AliquotaIcmsSaidaPercentual = regraTributariaPadrao.AliquotaIcmsSaida;
                formacaoPrecoDoMomento.AliquotaReducaoIcmsSaidaPercentual = regraTributariaPadrao.AliquotaReducaoIcmsSaida;
                formacaoPrecoDoMomento.AliquotaReducaoIcmsStSaidaPercentual = regraTributariaPadrao.AliquotaReducaoIcmsStSaida;
                formacaoPrecoDoMomento.AliquotaIcmsStSaidaPercentual = regraTributariaPadrao.AliquotaIcmsStSaida;
                formacaoPrecoDoMomento.MvaSaidaPercentual = regraTributariaPadrao.MvaSaida;
                formacaoPrecoDoMomento.AliquotaIpiSaidaPercentual = regraTributariaPadrao.AliquotaIpiSaida;
                formacaoPrecoDoMomento.AliquotaPisSaidaPercentual = regraTributariaPadrao.AliquotaPisSaida;
                formacaoPrecoDoMomento.AliquotaCofinsSaidaPercentual = regraTributariaPadrao.AliquotaCofinsSaida;

                // The previous price also carries over the wholesale profit and the wholesale
                // minimum quantity. The table branch leaves those two fields at their defaults.
                if (formacaoPrecoAnterior != null)
                {
                    formacaoPrecoDoMomento.CustoFuncionalPercentual = formacaoPrecoAnterior.CustoFuncionalPercentual;
                    formacaoPrecoDoMomento.ComissaoSaidaPercentual = formacaoPrecoAnterior.ComissaoSaidaPercentual;
                    formacaoPrecoDoMomento.LucroPercentual = formacaoPrecoAnterior.LucroPercentual;
                    formacaoPrecoDoMomento.LucroAtacadoPercentual = formacaoPrecoAnterior.LucroAtacadoPercentual;
                    formacaoPrecoDoMomento.QtdeMinimaPrecoAtacado = formacaoPrecoAnterior.QtdeMinimaPrecoAtacado;
                }
                else
                {
                    formacaoPrecoDoMomento.CustoFuncionalPercentual = tabelaPrecoPadrao.CustoFuncionalPercentual;
                    formacaoPrecoDoMomento.ComissaoSaidaPercentual = tabelaPrecoPadrao.ComissaoPercentual;
                    formacaoPrecoDoMomento.LucroPercentual = tabelaPrecoPadrao.LucroPercentual;
                }

                // The three flags override the percentages from either branch. For example, a
                // previous profit of 10% with a table profit of 12% and the profit flag set gives
                // 12%.
                if (tabelaPrecoPadrao.IsAtualizarCustoFuncionalPercentualAoFormarPreco)
                {
                    formacaoPrecoDoMomento.CustoFuncionalPercentual = tabelaPrecoPadrao.CustoFuncionalPercentual;
                }
                if (tabelaPrecoPadrao.IsAtualizarComissaoPercentualAoFormarPreco)
                {
                    formacaoPrecoDoMomento.ComissaoSaidaPercentual = tabelaPrecoPadrao.ComissaoPercentual;
                }
                if (tabelaPrecoPadrao.IsAtualizarLucroPercentualAoFormarPreco)
                {
                    formacaoPrecoDoMomento.LucroPercentual = tabelaPrecoPadrao.LucroPercentual;
                }
            }

            // Update Formacao Preco Base
            formacaoPrecoBase = operacaoFormacaoPrecoItemLancado ??
                                formacaoPrecoBase ??
                                new FormacaoPrecoBaseVO();

            // The new item combines purchase-side fields from the base with sale-side fields from
            // the formation of the moment.
            var formacaoPrecoNovo = new OperacaoFormacaoPrecoItemVO();

            formacaoPrecoNovo.PrecoCompra = formacaoPrecoBase.PrecoCompra;
            formacaoPrecoNovo.FreteValorEntradaPercentual = formacaoPrecoBase.FreteValorEntradaPercentual;
            formacaoPrecoNovo.OutrasDespesasEntradaPercentual = formacaoPrecoBase.OutrasDespesasEntradaPercentual;
            formacaoPrecoNovo.DescontoValorEntradaPercentual = formacaoPrecoBase.DescontoValorEntradaPercentual;
            formacaoPrecoNovo.AliquotaIcmsEntradaPercentual = formacaoPrecoBase.AliquotaIcmsEntradaPercentual;
            formacaoPrecoNovo.IcmsDesoneradoEntradaPercentual = formacaoPrecoBase.IcmsDesoneradoEntradaPercentual;
            formacaoPrecoNovo.AliquotaIcmsStCreditoEntradaPercentual = formacaoPrecoBase.AliquotaIcmsStCreditoEntradaPercentual;
            formacaoPrecoNovo.AliquotaReducaoIcmsEntradaPercentual = formacaoPrecoBase.AliquotaReducaoIcmsEntradaPercentual;
            formacaoPrecoNovo.AliquotaReducaoIcmsStEntradaPercentual = formacaoPrecoBase.AliquotaReducaoIcmsStEntradaPercentual;
            formacaoPrecoNovo.AliquotaIcmsStEntradaPercentual = formacaoPrecoBase.AliquotaIcmsStEntradaPercentual;
            formacaoPrecoNovo.MvaEntradaPercentual = formacaoPrecoBase.MvaEntradaPercentual;
            formacaoPrecoNovo.PautaEntradaValor = formacaoPrecoBase.PautaEntradaValor;
            formacaoPrecoNovo.AliquotaIpiEntradaPercentual = formacaoPrecoBase.AliquotaIpiEntradaPercentual;
            formacaoPrecoNovo.AliquotaPisEntradaPercentual = formacaoPrecoBase.AliquotaPisEntradaPercentual;
            formacaoPrecoNovo.AliquotaCofinsEntradaPercentual = formacaoPrecoBase.AliquotaCofinsEntradaPercentual;
            formacaoPrecoNovo.PrecoEfetivoDeCompra = formacaoPrecoBase.PrecoEfetivoDeCompra;
            formacaoPrecoNovo.PrecoCusto = formacaoPrecoBase.PrecoCusto;

            // Purchase-side amounts are copied together with their percentages, so the panel shows
            // the base's computed values before any recalculation.
            formacaoPrecoNovo.FreteValorEntradaValor = formacaoPrecoBase.FreteValorEntradaValor;
            formacaoPrecoNovo.OutrasDespesasEntradaValor = formacaoPrecoBase.OutrasDespesasEntradaValor;
            formacaoPrecoNovo.DescontoValorEntradaValor = formacaoPrecoBase.DescontoValorEntradaValor;
            formacaoPrecoNovo.AliquotaIcmsEntradaValor = formacaoPrecoBase.AliquotaIcmsEntradaValor;
            formacaoPrecoNovo.IcmsDesoneradoEntradaValor = formacaoPrecoBase.IcmsDesoneradoEntradaValor;
            formacaoPrecoNovo.AliquotaIcmsStCreditoEntradaValor = formacaoPrecoBase.AliquotaIcmsStCreditoEntradaValor;
            formacaoPrecoNovo.AliquotaReducaoIcmsEntradaValor = formacaoPrecoBase.AliquotaReducaoIcmsEntradaValor;
            formacaoPrecoNovo.AliquotaReducaoIcmsStEntradaValor = formacaoPrecoBase.AliquotaReducaoIcmsStEntradaValor;
            formacaoPrecoNovo.AliquotaIcmsStEntradaValor = formacaoPrecoBase.AliquotaIcmsStEntradaValor;
            formacaoPrecoNovo.MvaEntradaValor = formacaoPrecoBase.MvaEntradaValor;
            formacaoPrecoNovo.PautaEntradaValor = formacaoPrecoBase.PautaEntradaValor;
            formacaoPrecoNovo.FcpStEntradaValor = formacaoPrecoBase.FcpStEntradaValor;
            formacaoPrecoNovo.AliquotaIpiEntradaValor = formacaoPrecoBase.AliquotaIpiEntradaValor;
            formacaoPrecoNovo.AliquotaPisEntradaValor = formacaoPrecoBase.AliquotaPisEntradaValor;
            formacaoPrecoNovo.AliquotaCofinsEntradaValor = formacaoPrecoBase.AliquotaCofinsEntradaValor;
            formacaoPrecoNovo.FreteFaturamentoEntradaValor = formacaoPrecoBase.FreteFaturamentoEntradaValor;
            formacaoPrecoNovo.ImpostosFaturamentoEntradaValor = formacaoPrecoBase.ImpostosFaturamentoEntradaValor;
            formacaoPrecoNovo.OutrosFaturamentoEntradaValor = formacaoPrecoBase.OutrosFaturamentoEntradaValor;
            formacaoPrecoNovo.PrecoEfetivoDeCompra = formacaoPrecoBase.PrecoEfetivoDeCompra;
            formacaoPrecoNovo.PrecoCusto = formacaoPrecoBase.PrecoCusto;

            // When the formation of the moment was built fresh, its amounts and prices are those
            // of a new FormacaoPrecoBaseVO. CalcularValoresNovo recomputes them at the end.
            formacaoPrecoNovo.AliquotaSimplesSaidaPercentual = formacaoPrecoDoMomento.AliquotaSimplesSaidaPercentual;
            formacaoPrecoNovo.ImpostoRendaSaidaPercentual = formacaoPrecoDoMomento.ImpostoRendaSaidaPercentual;
            formacaoPrecoNovo.AliquotaCsllSaidaPercentual = formacaoPrecoDoMomento.AliquotaCsllSaidaPercentual;
            formacaoPrecoNovo.AliquotaCppSaidaPercentual = formacaoPrecoDoMomento.AliquotaCppSaidaPercentual;
            formacaoPrecoNovo.AliquotaIcmsSaidaPercentual = formacaoPrecoDoMomento.AliquotaIcmsSaidaPercentual;
            formacaoPrecoNovo.AliquotaReducaoIcmsSaidaPercentual = formacaoPrecoDoMomento.AliquotaReducaoIcmsSaidaPercentual;
            formacaoPrecoNovo.AliquotaReducaoIcmsStSaidaPercentual = formacaoPrecoDoMomento.AliquotaReducaoIcmsStSaidaPercentual;
            formacaoPrecoNovo.AliquotaIcmsStSaidaPercentual = formacaoPrecoDoMomento.AliquotaIcmsStSaidaPercentual;
            formacaoPrecoNovo.MvaSaidaPercentual = formacaoPrecoDoMomento.MvaSaidaPercentual;
            formacaoPrecoNovo.AliquotaIpiSaidaPercentual = formacaoPrecoDoMomento.AliquotaIpiSaidaPercentual;
            formacaoPrecoNovo.AliquotaPisSaidaPercentual = formacaoPrecoDoMomento.AliquotaPisSaidaPercentual;
            formacaoPrecoNovo.AliquotaCofinsSaidaPercentual = formacaoPrecoDoMomento.AliquotaCofinsSaidaPercentual;
            formacaoPrecoNovo.CustoFuncionalPercentual = formacaoPrecoDoMomento.CustoFuncionalPercentual;
            formacaoPrecoNovo.ComissaoSaidaPercentual = formacaoPrecoDoMomento.ComissaoSaidaPercentual;
            formacaoPrecoNovo.LucroPercentual = formacaoPrecoDoMomento.LucroPercentual;
            formacaoPrecoNovo.LucroAtacadoPercentual = formacaoPrecoDoMomento.LucroAtacadoPercentual;

            formacaoPrecoNovo.AliquotaSimplesSaidaValor = formacaoPrecoDoMomento.AliquotaSimplesSaidaValor;
            formacaoPrecoNovo.ImpostoRendaSaidaValor = formacaoPrecoDoMomento.ImpostoRendaSaidaValor;
            formacaoPrecoNovo.AliquotaCsllSaidaValor = formacaoPrecoDoMomento.AliquotaCsllSaidaValor;
            formacaoPrecoNovo.AliquotaCppSaidaValor = formacaoPrecoDoMomento.AliquotaCppSaidaValor;
            formacaoPrecoNovo.AliquotaIcmsSaidaValor = formacaoPrecoDoMomento.AliquotaIcmsSaidaValor;
            formacaoPrecoNovo.AliquotaReducaoIcmsSaidaValor = formacaoPrecoDoMomento.AliquotaReducaoIcmsSaidaValor;
            formacaoPrecoNovo.AliquotaReducaoIcmsStSaidaValor = formacaoPrecoDoMomento.AliquotaReducaoIcmsStSaidaValor;
            formacaoPrecoNovo.AliquotaIcmsStSaidaValor = formacaoPrecoDoMomento.AliquotaIcmsStSaidaValor;
            formacaoPrecoNovo.MvaSaidaValor = formacaoPrecoDoMomento.MvaSaidaValor;
            formacaoPrecoNovo.PautaSaidaValor = formacaoPrecoDoMomento.PautaSaidaValor;
            formacaoPrecoNovo.AliquotaIpiSaidaValor = formacaoPrecoDoMomento.AliquotaIpiSaidaValor;
            formacaoPrecoNovo.AliquotaPisSaidaValor = formacaoPrecoDoMomento.AliquotaPisSaidaValor;
            formacaoPrecoNovo.AliquotaCofinsSaidaValor = formacaoPrecoDoMomento.AliquotaCofinsSaidaValor;
            formacaoPrecoNovo.CustoFuncionalValor = formacaoPrecoDoMomento.CustoFuncionalValor;
            formacaoPrecoNovo.ComissaoSaidaValor = formacaoPrecoDoMomento.ComissaoSaidaValor;
            formacaoPrecoNovo.LucroValor = formacaoPrecoDoMomento.LucroValor;
            formacaoPrecoNovo.LucroAtacadoValor = formacaoPrecoDoMomento.LucroAtacadoValor;
            formacaoPrecoNovo.PrecoVenda = formacaoPrecoDoMomento.PrecoVenda;
            formacaoPrecoNovo.QtdeMinimaPrecoAtacado = formacaoPrecoDoMomento.QtdeMinimaPrecoAtacado;
            formacaoPrecoNovo.PrecoAtacado = formacaoPrecoDoMomento.PrecoAtacado;
            formacaoPrecoNovo.PrecoEquilibrio = formacaoPrecoDoMomento.PrecoEquilibrio;
            formacaoPrecoNovo.PrecoEquilibrioFiscal = formacaoPrecoDoMomento.PrecoEquilibrioFiscal;
            formacaoPrecoNovo.MarkUpPercentual = formacaoPrecoDoMomento.MarkUpPercentual;
            formacaoPrecoNovo.MarkUpPrecoCompraPercentual = formacaoPrecoDoMomento.MarkUpPrecoCompraPercentual;

            // The multiplier is one when an item was posted, because its values already refer to
            // the selected package. Otherwise it is the selected package quantity divided by the
            // origin package quantity. For example, an origin package of 6 and a selected package
            // of 12 give 2, and a selected package of 3 gives 0.5.
            var qtdMultiplicacao = decimal.One;
            if (operacaoFormacaoPrecoItemLancado == null)
            {
                qtdMultiplicacao = embalagemSelecionada.QtdeEmbalagem / itemOrigem.ProdutoEmbalagem.QtdeEmbalagem;
            }

            // The multiplier is passed along so that the panel can express origin-based values per
            // selected package.
            this.CarregarFormacaoPrecoNovo(formacaoPrecoNovo, qtdMultiplicacao);

            // The warning applies only on a first load that has a current price to compare
            // against.
            if (operacaoFormacaoPrecoItemLancado == null && formacaoPrecoAnterior != null)
            {
                // Both sides are rounded to two places with RoundD before the comparison. For
                // example, a purchase price of 4.995 times a multiplier of 2 gives 9.99, which is
                // below a current 10.00 and raises the notification.
                if ((formacaoPrecoNovo.PrecoCompra * qtdMultiplicacao).RoundD(2) < formacaoPrecoAnterior.PrecoCompra.RoundD(2))
                {
                    ControlUtils.ShowNotificationError("O preço de compra da nota fiscal é menor que o preço atual faturado.");
                }
            }

            // A posted item keeps its saved values. A first load recomputes every amount and price
            // from the percentages set above.
            if (operacaoFormacaoPrecoItemLancado == null)
            {
                CalcularValoresNovo();
            }
        }
    }
}
