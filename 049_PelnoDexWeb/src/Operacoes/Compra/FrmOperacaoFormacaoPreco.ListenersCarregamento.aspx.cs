/*
 * Wires up the price-formation page for a non-fiscal purchase and loads the purchase and its
 * price-formation record. On the client side, ConfigureBlurListenersPadrao attaches a common blur
 * handler to the value and percentage boxes. It also registers a JavaScript function that reads
 * every input box into a TributacaoArgs object, runs CalcularValores and writes the results back
 * into the boxes. On the server side, LoadCompraNaoFiscal fills the header controls from the
 * purchase, creates the linked OperacaoFormacaoPrecoVO on the first request if none exists yet,
 * and reloads the two grids. The GetCompraNaoFiscalFormacaoPreco and
 * GetCompraNaoFiscalFormacaoPrecoItem overloads either open their own entity manager or reuse one
 * passed in by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
        /// <summary>
        /// Attaches BlurGenericListenerPadrao to the editable boxes of each section and sets the
        /// focus order. It then emits two scripts built from the controls' ClientIDs, so the
        /// controls must already exist with their final IDs when this runs. The first script links
        /// the percentage and value boxes of four entry charges. The second defines
        /// calcularFormacaoPrecoPadrao, which does the whole calculation on the client.
        /// </summary>
        private void ConfigureBlurListenersPadrao()
        {
            //NAVEGACAO AUTOMATICA
            txtPrecoAtacadoSugeridoNovo.NextComponentFocus = btnConfirmarFormacaoPreco;

            //COMPRA
            txtPrecoCompraNovo.AddBlurListener(BlurGenericListenerPadrao);
            
            //COMPRA - IMPOSTOS
            txtFreteEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // Every box in these groups gets the same handler, so any edited field goes through
            // one shared path and not a field-specific calculation.
            txtOutrasDespesasEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtDescontoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaIcmsEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtIcmsDesoneradoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaReducaoIcmsEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaReducaoIcmsStEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaIcmsStEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtMvaEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtPautaEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaIpiEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaPisEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaCofinsEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            
            //CUSTO
            txtPrecoCustoNovo.AddBlurListener(BlurGenericListenerPadrao);
            
            //DESPESAS FUNCIONAIS
            txtImpostoRendaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // CSLL and CPP are listened on their value boxes, but the calculation script reads
            // only their percentage boxes as inputs and writes the value boxes from the result.
            txtAliquotaCsllValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaCppValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            
            //VENDA
            txtAliquotaIcmsSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // The sale boxes listened here are value boxes that the script overwrites from
            // tributacaoResult. The calculation inputs are the matching percentage boxes.
            txtAliquotaReducaoIcmsSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaIpiSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaPisSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtAliquotaCofinsSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // These three billing boxes have "Entrada" in their names but sit in the sale group.
            // The script passes them as EntradaFreteFaturamentoValor,
            // EntradaImpostosFaturamentoValor and EntradaOutrosFaturamentoValor.
            txtFreteFaturamentoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtImpostosFaturamentoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtOutrosFaturamentoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            
            //VENDA - PRECO DE CUSTO
            txtPrecoCustoNovo.AddBlurListener(BlurGenericListenerPadrao);
            
            //LUCRO / APURACAO
            txtCustoFuncionalValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // Both the value and the percentage box of functional cost and commission get the
            // listener. Only the percentage boxes feed the calculation; the value boxes are
            // outputs.
            txtCustoFuncionalPercentualNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtComissaoValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtComissaoPercentualNovo.AddBlurListener(BlurGenericListenerPadrao);
            
            // LUCRO
            txtLucroValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // The profit percentage is both an input (LucroPercentual) and an output: the script
            // overwrites it with tributacaoResult.LucroPercentual, and the wholesale profit is
            // handled the same way.
            txtLucroPercentualNovo.AddBlurListener(BlurGenericListenerPadrao);
            //LUCRO ATACADO
            txtLucroAtacadoValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtLucroAtacadoPercentualNovo.AddBlurListener(BlurGenericListenerPadrao);

            //DEMONSTRACAO
            txtPrecoEquilibrioFiscalNovo.AddBlurListener(BlurGenericListenerPadrao);
            // The demonstration boxes include values the script computes (equilibrium prices,
            // markup, sale and wholesale price). The two suggested-price boxes are the only ones
            // here that are also read as inputs.
            txtPrecoEquilibrioNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtMarkUpNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtPrecoVendaNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtPrecoVendaSugeridoNovo.AddBlurListener(BlurGenericListenerPadrao);
            txtPrecoAtacadoNovo.AddBlurListener(BlurGenericListenerPadrao);
            // This is the last box in the automatic navigation, whose next focus was set to the
            // confirm button at the top of the method.
            txtPrecoAtacadoSugeridoNovo.AddBlurListener(BlurGenericListenerPadrao);

            // Calls the client function textBoxVincularPorcentagem once for each entry charge
            // (freight, other expenses, discount, exempted ICMS). Each call passes the
            // purchase-price box first, then that charge's percentage box and its value box.
            string script = $@"
                textBoxVincularPorcentagem({txtPrecoCompraNovo.ClientID}, {txtFreteEntradaPercentualNovo.ClientID},{txtFreteEntradaValorNovo.ClientID});
                textBoxVincularPorcentagem({txtPrecoCompraNovo.ClientID}, {txtOutrasDespesasEntradaPercentualNovo.ClientID},{txtOutrasDespesasEntradaValorNovo.ClientID});
                textBoxVincularPorcentagem({txtPrecoCompraNovo.ClientID}, {txtDescontoEntradaPercentualNovo.ClientID},{txtDescontoEntradaValorNovo.ClientID});
                textBoxVincularPorcentagem({txtPrecoCompraNovo.ClientID}, {txtIcmsDesoneradoEntradaPercentualNovo.ClientID},{txtIcmsDesoneradoEntradaValorNovo.ClientID});
            ";
            // Hands the linking script to ControlUtils.Call, apart from the startup script
            // registered below.
            ControlUtils.Call(script);

            // The string is interpolated first and then passed through string.Format, so braces
            // are unescaped twice. For example, {{{{ becomes {{ after interpolation and then {
            // after Format, giving plain JavaScript braces. Interpolated values are not
            // re-escaped, so a value containing a brace would upset Format. RegimeFiscal is
            // evaluated on the server while the page renders and embedded as an integer literal,
            // so the client sees the company's regime as of that render. SaidaCstIcms is read from
            // a CstIcmsSaida property on the product-packaging control, not from a box. The pauta
            // value is written back from formacaoPrecoArgs, so it keeps what was typed. After the
            // results and ICMS tooltips are set, the hidden flag is set to 1 to show that values
            // were calculated.
            string js = string.Format($@"
                    var calcularFormacaoPrecoPadrao = function () {{{{
                        var formacaoPrecoArgs = new TributacaoArgs({{{{
                                PrecoInicial : {txtPrecoCompraNovo.ClientID}.getDecimalValue(),
                                PrecoVendaSugerido : {txtPrecoVendaSugeridoNovo.ClientID}.getDecimalValue(),
                                PrecoAtacadoSugerido : {txtPrecoAtacadoSugeridoNovo.ClientID}.getDecimalValue(),
                                //PERCENTUAIS ENTRADA
                                EntradaFreteValor : {txtFreteEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaOutrasDespesasValor : {txtOutrasDespesasEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaDescontosValor : {txtDescontoEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsPercentual : {txtAliquotaIcmsEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsDesoneradoValor : {txtIcmsDesoneradoEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaReducaoIcmsPercentual : {txtAliquotaReducaoIcmsEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaReducaoIcmsStPercentual : {txtAliquotaReducaoIcmsStEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsCreditoStPercentual : {txtAliquotaIcmsStCreditoEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsStPercentual : {txtAliquotaIcmsStEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsStValor : {txtAliquotaIcmsStEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaMvaStPercentual : {txtMvaEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaPautaValor : {txtPautaEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaIpiPercentual : {txtAliquotaIpiEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaPisPercentual : {txtAliquotaPisEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaCofinsPercentual : {txtAliquotaCofinsEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaFreteFaturamentoValor : {txtFreteFaturamentoEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaImpostosFaturamentoValor : {txtImpostosFaturamentoEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaOutrosFaturamentoValor : {txtOutrosFaturamentoEntradaValorNovo.ClientID}.getDecimalValue(),
                                //PERCENTUAIS SAIDA
                                ImpostoRendaPercentual : {txtImpostoRendaPercentualNovo.ClientID}.getDecimalValue(),
                                CsllPercentual : {txtAliquotaCsllPercentualNovo.ClientID}.getDecimalValue(),
                                CppPercentual : {txtAliquotaCppPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaCstIcms : {txtProdutoEmbalagem.ClientID}.CstIcmsSaida,
                                SaidaIcmsPercentual : {txtAliquotaIcmsSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaReducaoIcmsPercentual : {txtAliquotaReducaoIcmsSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaReducaoIcmsStPercentual : {txtAliquotaReducaoIcmsStSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaIcmsCreditoStPercentual : {txtAliquotaIcmsStCreditoSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaIcmsStPercentual : {txtAliquotaIcmsStSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaMvaStPercentual : {txtMvaSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaPautaValor : {txtPautaSaidaValorNovo.ClientID}.getDecimalValue(),
                                SaidaIpiPercentual : {txtAliquotaIpiSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaPisPercentual : {txtAliquotaPisSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaCofinsPercentual : {txtAliquotaCofinsSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                //PERCENTUAIS LUCRO/APURACAO
                                CustoFuncionalPercentual : {txtCustoFuncionalPercentualNovo.ClientID}.getDecimalValue(),
                                ComissaoPercentual : {txtComissaoPercentualNovo.ClientID}.getDecimalValue(),
                                LucroPercentual : {txtLucroPercentualNovo.ClientID}.getDecimalValue(),
                                LucroAtacadoPercentual : {txtLucroAtacadoPercentualNovo.ClientID}.getDecimalValue(),
                                RegimeFiscal : {
                                                    Veltatec.Base.Utils.ConvertibleUtils.ToInteger(PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page), false).Id)
                                               }
                        }}}});

                        var tributacaoResult = CalcularValores(formacaoPrecoArgs);

                        //ATRIBUICAO VALORES ENTRADA
                        {txtFreteEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaFreteValor);
                        {txtOutrasDespesasEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaOutrasDespesasValor);
                        {txtDescontoEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaDescontosValor);
                        {txtAliquotaIcmsEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsValor);
                        {txtIcmsDesoneradoEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsDesoneradoValor);
                        {txtIcmsDesoneradoEntradaPercentualNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsDesoneradoPercentual);
                        {txtAliquotaReducaoIcmsEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaReducaoIcmsValor);
                        {txtAliquotaReducaoIcmsStEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaReducaoIcmsStValor);
                        {txtAliquotaIcmsStEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsStValor);
                        {txtMvaEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaMvaStValor);
                        {txtPautaEntradaValorNovo.ClientID}.setDecimalValue(formacaoPrecoArgs.EntradaPautaValor);
                        {txtAliquotaIpiEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIpiValor);
                        {txtAliquotaPisEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaPisValor);
                        {txtAliquotaCofinsEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaCofinsValor);

                        {txtPrecoCustoNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoCusto);

                        //ATRIBUICAO VALORES SAIDA
                        {txtImpostoRendaValorNovo.ClientID}.setDecimalValue(tributacaoResult.ImpostoRendaValor);
                        {txtAliquotaCsllValorNovo.ClientID}.setDecimalValue(tributacaoResult.CsllValor);
                        {txtAliquotaCppValorNovo.ClientID}.setDecimalValue(tributacaoResult.CppValor);
                        {txtAliquotaIcmsSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaIcmsValor);
                        {txtAliquotaReducaoIcmsSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaReducaoIcmsValor);
                        {txtAliquotaIpiSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaIpiValor);
                        {txtAliquotaPisSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaPisValor);
                        {txtAliquotaCofinsSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaCofinsValor);
                        {txtPrecoCustoNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoCusto);

                        //ATRIBUICAO VALORES LUCRO/APURAÇÃO
                        {txtCustoFuncionalValorNovo.ClientID}.setDecimalValue(tributacaoResult.CustoFuncionalValor);
                        {txtComissaoValorNovo.ClientID}.setDecimalValue(tributacaoResult.ComissaoValor);

                        //LUCRO
                        {txtLucroValorNovo.ClientID}.setDecimalValue(tributacaoResult.LucroValor);
                        {txtLucroPercentualNovo.ClientID}.setDecimalValue(tributacaoResult.LucroPercentual);
                        //LUCRO ATACADO
                        {txtLucroAtacadoValorNovo.ClientID}.setDecimalValue(tributacaoResult.LucroAtacadoValor);
                        {txtLucroAtacadoPercentualNovo.ClientID}.setDecimalValue(tributacaoResult.LucroAtacadoPercentual);

                        //DEMONSTRACAO
                        {txtPrecoEquilibrioFiscalNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoEquilibrioFiscal);
                        {txtPrecoEquilibrioNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoEquilibrio);
                        {txtMarkUpNovo.ClientID}.setDecimalValue(tributacaoResult.MarkUp);
                        {txtMarkUpPrecoCompraNovo.ClientID}.setDecimalValue(tributacaoResult.MarkUpPrecoCompra);
                        {txtPrecoVendaNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoVenda);
                        {txtPrecoAtacadoNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoAtacado);

                        SetTooltip({btnDescricaoIcmsEntradaNovo.ToolTips[0].ClientID}, tributacaoResult.EntradaDescricaoIcms);
                        SetTooltip({btnDescricaoIcmsStEntradaNovo.ToolTips[0].ClientID}, tributacaoResult.EntradaDescricaoIcmsSt);
                        SetTooltip({btnDescricaoIcmsSaidaNovo.ToolTips[0].ClientID}, tributacaoResult.SaidaDescricaoIcms);

                        {hiddenIsValoresCalculadosNovo.ClientID}.setValue(1);
                    }}}}
                ");

            // Registers the script under this page type with the key "calcularFormacaoPreco", so a
            // second registration with the same type and key in a request is ignored. The true
            // argument wraps it in script tags. The script only defines
            // calcularFormacaoPrecoPadrao; it does not call it.
            Page.ClientScript.RegisterStartupScript(GetType(), "calcularFormacaoPreco", js, true);
        }

        /// <summary>
        /// In the simplified form, leaving the cost, markup percentage or suggested sale price box
        /// fires the server-side handler btnCalcularValoresSimplificadaNovo_GenericEvent, with an
        /// empty string as the extra argument.
        /// </summary>
        private void AddBlurEventsSimplificada()
        {
            txtPrecoCustoSimplificadaNovo.AddBlur(btnCalcularValoresSimplificadaNovo_GenericEvent, "");
            txtMarkUpPercentualSimplificadaNovo.AddBlur(btnCalcularValoresSimplificadaNovo_GenericEvent, "");
            txtPrecoVendaSugeridoSimplificadaNovo.AddBlur(btnCalcularValoresSimplificadaNovo_GenericEvent, "");
        }

        /// <summary>
        /// When value is true, both the confirm button and the price-formation menu are disabled;
        /// when false, both are enabled again.
        /// </summary>
        public void BlockEdit(bool value)
        {
            // Chained assignment: menuFormarPreco.Disabled = value yields value, which is then
            // assigned to btnConfirmar.Disabled.
            btnConfirmar.Disabled = menuFormarPreco.Disabled = value;
        }

        /// <summary>
        /// Loads the purchase identified by primaryKey and fills the read-only header from it. On
        /// the first request it makes sure a price-formation operation is linked to the purchase's
        /// operation. On every call it reloads the product and price-formation grids.
        /// </summary>
        private void LoadCompraNaoFiscal(string primaryKey)
        {
            // The new instance serves only as the template for the property lambdas and the key
            // criteria. The loaded entity is stored in CompraNaoFiscal.
            var compraNaoFiscal = new CompraNaoFiscalVO();
            // Only the operation, order number and supplier Id are fetched. Later code must not
            // rely on any other loaded field of CompraNaoFiscal.
            CompraNaoFiscal =
                EntityUtils.GetEntityByCriteria<CompraNaoFiscalVO>(compraNaoFiscal,
                                                                   ExpressionList.New(
                                                                       () => compraNaoFiscal.Operacao,
                                                                       () => compraNaoFiscal.NumeroPedido,
                                                                       () => compraNaoFiscal.Fornecedor.Id),
                                                                       DetachedCriteria.NewFromKeys(compraNaoFiscal, primaryKey));

            // The primary key is encrypted before it goes into the hidden field sent to the
            // browser.
            hiddenOperacaoPrimaryKey.StatelessValue = CompraNaoFiscal.PrimaryKey.Encrypt();
            txtCodigo.SetTextValue(CompraNaoFiscal.Id);
            txtNumeroPedido.SetTextValue(CompraNaoFiscal.NumeroPedido);
            // The criteria loaded only the supplier's Id, so the supplier is passed through
            // EntityUtils.FillEntity before the search box receives it.
            txtFornecedor.SearchEntity(EntityUtils.FillEntity<FornecedorVO>(CompraNaoFiscal.Fornecedor, (string)null));

            //Desabilita controles de manipulacao dos registros
            DisablePrimaryControls();

            // Postbacks skip both the lookup and the creation; the formation record is checked
            // only when the page is first requested.
            if (!IsPostBack)
            {
                // Looks up the formation record with the key of the purchase's operation.
                var formacaoCompraNaoFiscal = GetCompraNaoFiscalFormacaoPreco(CompraNaoFiscal.Operacao.PrimaryKey);

                // The static Equals(object, object) is true when the lookup returned null, meaning
                // no formation exists yet for this purchase.
                if (Equals(formacaoCompraNaoFiscal, null))
                {
                    // The logged-in company and user are passed to OperacaoBusiness.GerarOperacao
                    // to build the new operation.
                    var empresa = PageUtils.GetEmpresaVWLogada(Page);
                    var usuario = PageUtils.GetUsuarioLogado(Page);
                    // The entity manager is disposed at the end of the using block, whether or not
                    // the transaction commits.
                    using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            em.BeginTransaction();

                            // The purchase's operation is recorded as OperacaoOrigem, which is
                            // what ties the new formation to it.
                            formacaoCompraNaoFiscal = new OperacaoFormacaoPrecoVO { OperacaoOrigem = CompraNaoFiscal.Operacao };
                            formacaoCompraNaoFiscal.Operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                            // The description embeds the origin operation's DefaultText so the
                            // generated operation can be traced back to the purchase.
                            formacaoCompraNaoFiscal.Operacao.Descricao = $"Formação de Preço em Operação Não Fiscal: {CompraNaoFiscal.Operacao.DefaultText}";

                            // The operation is saved before the formation record that references
                            // it. Both saves share one transaction, so either both are committed
                            // or neither is.
                            em.Save(formacaoCompraNaoFiscal.Operacao);
                            em.Save(formacaoCompraNaoFiscal);

                            em.CommitTransaction();
                        }
                        catch
                        {
                            // On any failure both saves are rolled back, and the bare throw
                            // rethrows the original exception with its stack trace intact.
                            em.RollbackTransaction();
                            throw;
                        }
                    }
                }
            }

            // Faz o reload dos grids logo após carregarmos o objeto
            gridProdutos.Reload();
            // The grids are reloaded on postbacks as well, and only after CompraNaoFiscal has been
            // loaded.
            gridFormacoesPreco.Reload();
        }

        /// <summary>
        /// Convenience overload that opens its own entity manager and delegates to the overload
        /// that takes one. Exceptions pass through unchanged, and the manager is disposed when the
        /// call returns.
        /// </summary>
        public OperacaoFormacaoPrecoVO GetCompraNaoFiscalFormacaoPreco(string primaryKey, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    return GetCompraNaoFiscalFormacaoPreco(em, primaryKey, expressions);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Finds an OperacaoFormacaoPrecoVO by keys built from primaryKey through an entity manager
        /// the caller owns, so it can run inside an existing transaction. When expressions is null,
        /// a default set of fields is fetched; otherwise the caller's list decides which properties
        /// are loaded.
        /// </summary>
        public OperacaoFormacaoPrecoVO GetCompraNaoFiscalFormacaoPreco(IEntityManager em, string primaryKey, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var formacaoCompraNaoFiscal = new OperacaoFormacaoPrecoVO();
            // The default list loads only the Ids of the origin and generated operations and the
            // Ids of their companies.
            if (expressions == null)
                return EntityUtils.GetEntityByCriteria<OperacaoFormacaoPrecoVO>(em, formacaoCompraNaoFiscal,
                                   ExpressionList.New(
                                       () => formacaoCompraNaoFiscal.OperacaoOrigem.Id,
                                       () => formacaoCompraNaoFiscal.OperacaoOrigem.Empresa.Id,
                                       () => formacaoCompraNaoFiscal.Operacao.Id,
                                       () => formacaoCompraNaoFiscal.Operacao.Empresa.Id),
                                       DetachedCriteria.NewFromKeys(formacaoCompraNaoFiscal, primaryKey));

            // With a caller-supplied list, only those expressions are used; the default fields are
            // not added to it.
            return EntityUtils.GetEntityByCriteria<OperacaoFormacaoPrecoVO>(em, formacaoCompraNaoFiscal, expressions, DetachedCriteria.NewFromKeys(formacaoCompraNaoFiscal, primaryKey));
        }

        /// <summary>
        /// Same pattern for a formation item: opens an entity manager, delegates to the overload
        /// that takes one, and lets any exception propagate while the manager is still disposed.
        /// </summary>
        public OperacaoFormacaoPrecoItemVO GetCompraNaoFiscalFormacaoPrecoItem(string primaryKey, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    return GetCompraNaoFiscalFormacaoPrecoItem(em, primaryKey, expressions);
                }
                catch
                {
                    throw;
                }
            }
        }
    }
}
