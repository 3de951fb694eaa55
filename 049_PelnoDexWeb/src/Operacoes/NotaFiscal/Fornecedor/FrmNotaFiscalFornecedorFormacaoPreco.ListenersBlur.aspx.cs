/*
 * Sets up the browser-side price formation for the supplier invoice form. The standard layout
 * registers BlurGenericListenerPadrao on its entry, exit, profit and display boxes. It links four
 * entry percentage and value pairs to the purchase price through textBoxVincularPorcentagem. It
 * also emits a startup script defining calcularFormacaoPrecoPadrao, which reads the boxes into a
 * TributacaoArgs object, runs CalcularValores and writes the result back into the page. The
 * simplified layout sends the blur of its three boxes to one handler instead. BlockEdit switches
 * the invoice header controls and the pricing menu on or off together.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Core;
using PelnoDex.Domain;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Utils;
using System;
using System.Data.SqlClient;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor {
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica {

        /// <summary>
        /// Must run once the controls have their client IDs, because every ID and the company's
        /// fiscal regime are copied into the generated JavaScript as text at this moment. If the
        /// regime changes later, the script does not see it until this runs again. Every box here
        /// shares the single BlurGenericListenerPadrao, so any behaviour that differs per field has
        /// to live in that listener, not in this wiring. The first statement makes focus move from
        /// the wholesale suggested price box to btnConfirmarFormacaoPreco.
        /// </summary>
        private void ConfigureBlurListenersPadrao() {
            /*Facilitador*/
            this.txtPrecoAtacadoSugeridoNovo.NextComponentFocus = this.btnConfirmarFormacaoPreco;

            /*Blurs PrecoInicial*/
            this.txtPrecoCompraNovo.AddBlurListener(BlurGenericListenerPadrao);

            /*Blurs ENTRADA*/
            this.txtFreteEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // Freight, other expenses and discount are sent as amounts (EntradaFreteValor,
            // EntradaOutrasDespesasValor, EntradaDescontosValor). They are then replaced by the
            // amounts the result returns under the same names, so a recalculation can change the
            // box the user just left.
            this.txtOutrasDespesasEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtDescontoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // For the tax rows the listener sits on the Valor box, but the calculation script
            // reads the rate from the matching Percentual box, such as
            // txtAliquotaIcmsEntradaPercentualNovo. It then overwrites this Valor box with the
            // computed amount, here EntradaIcmsValor.
            this.txtAliquotaIcmsEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // ICMS desonerado is the one entry tax whose amount is sent in
            // (EntradaIcmsDesoneradoValor) and whose percentage is written back
            // (EntradaIcmsDesoneradoPercentual). Its pair is also linked to the purchase price
            // further down.
            this.txtIcmsDesoneradoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaReducaoIcmsEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaReducaoIcmsStEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // The ICMS ST Valor box is both sent as EntradaIcmsStValor and overwritten from the
            // result. The ST credit rate comes from txtAliquotaIcmsStCreditoEntradaPercentualNovo,
            // which gets no listener here.
            this.txtAliquotaIcmsStEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtMvaEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // The pauta box is read into EntradaPautaValor and then written back from that same
            // args object, not from the result, so the script sets it to what it read rather than
            // to a computed amount.
            this.txtPautaEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaIpiEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaPisEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaCofinsEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);

            /*TOTAL*/
            this.txtPrecoCustoNovo.AddBlurListener(BlurGenericListenerPadrao);

            /*Blurs SAIDA*/
            this.txtAliquotaSimplesSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // Exit rates for Simples, income tax, CSLL and CPP are read from their Percentual
            // boxes. These Valor boxes receive SaidaSimplesValor, ImpostoRendaValor, CsllValor and
            // CppValor.
            this.txtImpostoRendaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaCsllValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaCppValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // Exit ICMS also depends on SaidaCstIcms, which is taken from the CstIcmsSaida
            // property of txtProdutoEmbalagem rather than from a box value. If that property is
            // not set when the function runs, undefined is passed.
            this.txtAliquotaIcmsSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // The exit ICMS ST rate, ST credit, ST reduction, MVA and pauta are read from boxes
            // that get no listener and receive no result.
            this.txtAliquotaReducaoIcmsSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaIpiSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaPisSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtAliquotaCofinsSaidaValorNovo.AddBlurListener(BlurGenericListenerPadrao);

            // These three billing amounts sit in the exit block but feed the entry-side arguments
            // EntradaFreteFaturamentoValor, EntradaImpostosFaturamentoValor and
            // EntradaOutrosFaturamentoValor. The script reads them without writing them back.
            this.txtFreteFaturamentoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtImpostosFaturamentoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtOutrosFaturamentoEntradaValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtPrecoCustoNovo.AddBlurListener(BlurGenericListenerPadrao);

            /*Blurs LUCRO/APURACAO*/
            this.txtCustoFuncionalValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            // Profit rows register both boxes of each pair. The script sends only the percentages
            // and writes back the amounts. LucroPercentual and LucroAtacadoPercentual are also
            // overwritten from the result, while the functional cost and commission percentages
            // are left as typed.
            this.txtCustoFuncionalPercentualNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtComissaoValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtComissaoPercentualNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtLucroValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtLucroPercentualNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtLucroAtacadoValorNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtLucroAtacadoPercentualNovo.AddBlurListener(BlurGenericListenerPadrao);

            /*Blurs DEMONSTRACAO*/
            this.txtPrecoEquilibrioFiscalNovo.AddBlurListener(BlurGenericListenerPadrao);
            // Display boxes receive PrecoEquilibrioFiscal, PrecoEquilibrio, MarkUp, PrecoVenda and
            // PrecoAtacado from the result. txtMarkUpPrecoCompraNovo is filled as well
            // (MarkUpPrecoCompra) but has no blur listener.
            this.txtPrecoEquilibrioNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtMarkUpNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtPrecoVendaNovo.AddBlurListener(BlurGenericListenerPadrao);
            // The two suggested-price boxes are inputs only: their values go into
            // PrecoVendaSugerido and PrecoAtacadoSugerido, and the script never writes to them.
            this.txtPrecoVendaSugeridoNovo.AddBlurListener(BlurGenericListenerPadrao);
            this.txtPrecoAtacadoNovo.AddBlurListener(BlurGenericListenerPadrao);
            // Leaving this box both fires the shared blur listener and, through the
            // NextComponentFocus set at the top, moves focus to btnConfirmarFormacaoPreco.
            this.txtPrecoAtacadoSugeridoNovo.AddBlurListener(BlurGenericListenerPadrao);

            // Each call passes textBoxVincularPorcentagem the purchase price box first, then a
            // Percentual box and its Valor box, for freight, other expenses, discount and ICMS
            // desonerado. The client IDs are concatenated as bare JavaScript identifiers, so each
            // one must name a component object that exists on the page when this code executes.
            ControlUtils.Call(@"
                textBoxVincularPorcentagem(" + this.txtPrecoCompraNovo.ClientID + ", " + this.txtFreteEntradaPercentualNovo.ClientID + "," + this.txtFreteEntradaValorNovo.ClientID + @");
                textBoxVincularPorcentagem(" + this.txtPrecoCompraNovo.ClientID + ", " + this.txtOutrasDespesasEntradaPercentualNovo.ClientID + "," + this.txtOutrasDespesasEntradaValorNovo.ClientID + @");
                textBoxVincularPorcentagem(" + this.txtPrecoCompraNovo.ClientID + ", " + this.txtDescontoEntradaPercentualNovo.ClientID + "," + this.txtDescontoEntradaValorNovo.ClientID + @");
                textBoxVincularPorcentagem(" + this.txtPrecoCompraNovo.ClientID + ", " + this.txtIcmsDesoneradoEntradaPercentualNovo.ClientID + "," + this.txtIcmsDesoneradoEntradaValorNovo.ClientID + @");
            ");

            /*Function que chama método*/
            string statementCalcularTributacao = string.Format(@"
                    var calcularFormacaoPrecoPadrao = function () {{
                        var formacaoPrecoArgs = new TributacaoArgs({{
                                PrecoInicial : " + this.txtPrecoCompraNovo.ClientID + @".getDecimalValue(),
                                PrecoVendaSugerido : " + this.txtPrecoVendaSugeridoNovo.ClientID + @".getDecimalValue(),
                                PrecoAtacadoSugerido : " + this.txtPrecoAtacadoSugeridoNovo.ClientID + @".getDecimalValue(),
                                //PERCENTUAIS ENTRADA
                                EntradaFreteValor : " + this.txtFreteEntradaValorNovo.ClientID + @".getDecimalValue(),
                                EntradaOutrasDespesasValor : " + this.txtOutrasDespesasEntradaValorNovo.ClientID + @".getDecimalValue(),
                                EntradaDescontosValor : " + this.txtDescontoEntradaValorNovo.ClientID + @".getDecimalValue(),
                                EntradaIcmsPercentual : " + this.txtAliquotaIcmsEntradaPercentualNovo.ClientID + @".getDecimalValue(),
                                EntradaIcmsDesoneradoValor : " + this.txtIcmsDesoneradoEntradaValorNovo.ClientID + @".getDecimalValue(),
                                EntradaReducaoIcmsPercentual : " + this.txtAliquotaReducaoIcmsEntradaPercentualNovo.ClientID + @".getDecimalValue(),
                                EntradaReducaoIcmsStPercentual : " + this.txtAliquotaReducaoIcmsStEntradaPercentualNovo.ClientID + @".getDecimalValue(),
                                EntradaIcmsCreditoStPercentual : " + this.txtAliquotaIcmsStCreditoEntradaPercentualNovo.ClientID + @".getDecimalValue(),
                                EntradaIcmsStPercentual : " + this.txtAliquotaIcmsStEntradaPercentualNovo.ClientID + @".getDecimalValue(),
                                EntradaIcmsStValor : " + this.txtAliquotaIcmsStEntradaValorNovo.ClientID + @".getDecimalValue(),
                                EntradaMvaStPercentual : " + this.txtMvaEntradaPercentualNovo.ClientID + @".getDecimalValue(),
                                EntradaPautaValor : " + this.txtPautaEntradaValorNovo.ClientID + @".getDecimalValue(),
                                EntradaIpiPercentual : " + this.txtAliquotaIpiEntradaPercentualNovo.ClientID + @".getDecimalValue(),
                                EntradaPisPercentual : " + this.txtAliquotaPisEntradaPercentualNovo.ClientID + @".getDecimalValue(),
                                EntradaCofinsPercentual : " + this.txtAliquotaCofinsEntradaPercentualNovo.ClientID + @".getDecimalValue(),
                                EntradaFreteFaturamentoValor : " + this.txtFreteFaturamentoEntradaValorNovo.ClientID + @".getDecimalValue(),
                                EntradaImpostosFaturamentoValor : " + this.txtImpostosFaturamentoEntradaValorNovo.ClientID + @".getDecimalValue(),
                                EntradaOutrosFaturamentoValor : " + this.txtOutrosFaturamentoEntradaValorNovo.ClientID + @".getDecimalValue(),
                                //PERCENTUAIS SAIDA
                                SaidaAliquotaSimples : " + this.txtAliquotaSimplesSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                ImpostoRendaPercentual : " + this.txtImpostoRendaPercentualNovo.ClientID + @".getDecimalValue(),
                                CsllPercentual : " + this.txtAliquotaCsllPercentualNovo.ClientID + @".getDecimalValue(),
                                CppPercentual : " + this.txtAliquotaCppPercentualNovo.ClientID + @".getDecimalValue(),
                                SaidaCstIcms : " + this.txtProdutoEmbalagem.ClientID + @".CstIcmsSaida,
                                SaidaIcmsPercentual : " + this.txtAliquotaIcmsSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                SaidaReducaoIcmsPercentual : " + this.txtAliquotaReducaoIcmsSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                SaidaReducaoIcmsStPercentual : " + this.txtAliquotaReducaoIcmsStSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                SaidaIcmsCreditoStPercentual : " + this.txtAliquotaIcmsStCreditoSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                SaidaIcmsStPercentual : " + this.txtAliquotaIcmsStSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                SaidaMvaStPercentual : " + this.txtMvaSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                SaidaPautaValor : " + this.txtPautaSaidaValorNovo.ClientID + @".getDecimalValue(),
                                SaidaIpiPercentual : " + this.txtAliquotaIpiSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                SaidaPisPercentual : " + this.txtAliquotaPisSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                SaidaCofinsPercentual : " + this.txtAliquotaCofinsSaidaPercentualNovo.ClientID + @".getDecimalValue(),
                                //PERCENTUAIS LUCRO/APURACAO
                                CustoFuncionalPercentual : " + this.txtCustoFuncionalPercentualNovo.ClientID + @".getDecimalValue(),
                                ComissaoPercentual : " + this.txtComissaoPercentualNovo.ClientID + @".getDecimalValue(),
                                LucroPercentual : " + this.txtLucroPercentualNovo.ClientID + @".getDecimalValue(),
                                LucroAtacadoPercentual : " + this.txtLucroAtacadoPercentualNovo.ClientID + @".getDecimalValue(),
                                RegimeFiscal : " + ConvertibleUtils.ToInteger(PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(this.Page.GetEmpresaLogada(), false).Id).ToString() + @"
                        }});

                        var tributacaoResult = CalcularValores(formacaoPrecoArgs);

                        //ATRIBUICAO VALORES ENTRADA
                        " + this.txtFreteEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaFreteValor);
                        " + this.txtOutrasDespesasEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaOutrasDespesasValor);
                        " + this.txtDescontoEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaDescontosValor);
                        " + this.txtAliquotaIcmsEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaIcmsValor);
                        " + this.txtIcmsDesoneradoEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaIcmsDesoneradoValor);
                        " + this.txtIcmsDesoneradoEntradaPercentualNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaIcmsDesoneradoPercentual);
                        " + this.txtAliquotaReducaoIcmsEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaReducaoIcmsValor);
                        " + this.txtAliquotaReducaoIcmsStEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaReducaoIcmsStValor);
                        " + this.txtAliquotaIcmsStEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaIcmsStValor);
                        " + this.txtMvaEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaMvaStValor);
                        " + this.txtPautaEntradaValorNovo.ClientID + @".setDecimalValue(formacaoPrecoArgs.EntradaPautaValor);
                        " + this.txtAliquotaIpiEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaIpiValor);
                        " + this.txtAliquotaPisEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaPisValor);
                        " + this.txtAliquotaCofinsEntradaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.EntradaCofinsValor);

                        " + this.txtPrecoCustoNovo.ClientID + @".setDecimalValue(tributacaoResult.PrecoCusto);

                        //ATRIBUICAO VALORES SAIDA
                        " + this.txtAliquotaSimplesSaidaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.SaidaSimplesValor);
                        " + this.txtImpostoRendaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.ImpostoRendaValor);
                        " + this.txtAliquotaCsllValorNovo.ClientID + @".setDecimalValue(tributacaoResult.CsllValor);
                        " + this.txtAliquotaCppValorNovo.ClientID + @".setDecimalValue(tributacaoResult.CppValor);
                        " + this.txtAliquotaIcmsSaidaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.SaidaIcmsValor);
                        " + this.txtAliquotaReducaoIcmsSaidaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.SaidaReducaoIcmsValor);
                        " + this.txtAliquotaIpiSaidaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.SaidaIpiValor);
                        " + this.txtAliquotaPisSaidaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.SaidaPisValor);
                        " + this.txtAliquotaCofinsSaidaValorNovo.ClientID + @".setDecimalValue(tributacaoResult.SaidaCofinsValor);
                        " + this.txtPrecoCustoNovo.ClientID + @".setDecimalValue(tributacaoResult.PrecoCusto);

                        //ATRIBUICAO VALORES LUCRO/APURAÇÃO
                        " + this.txtCustoFuncionalValorNovo.ClientID + @".setDecimalValue(tributacaoResult.CustoFuncionalValor);
                        " + this.txtComissaoValorNovo.ClientID + @".setDecimalValue(tributacaoResult.ComissaoValor);

                        //LUCRO
                        " + this.txtLucroValorNovo.ClientID + @".setDecimalValue(tributacaoResult.LucroValor);
                        " + this.txtLucroPercentualNovo.ClientID + @".setDecimalValue(tributacaoResult.LucroPercentual);
                        //LUCRO ATACADO
                        " + this.txtLucroAtacadoValorNovo.ClientID + @".setDecimalValue(tributacaoResult.LucroAtacadoValor);
                        " + this.txtLucroAtacadoPercentualNovo.ClientID + @".setDecimalValue(tributacaoResult.LucroAtacadoPercentual);

                        //DEMONSTRACAO
                        " + this.txtPrecoEquilibrioFiscalNovo.ClientID + @".setDecimalValue(tributacaoResult.PrecoEquilibrioFiscal);
                        " + this.txtPrecoEquilibrioNovo.ClientID + @".setDecimalValue(tributacaoResult.PrecoEquilibrio);
                        " + this.txtMarkUpNovo.ClientID + @".setDecimalValue(tributacaoResult.MarkUp);
                        " + this.txtMarkUpPrecoCompraNovo.ClientID + @".setDecimalValue(tributacaoResult.MarkUpPrecoCompra);
                        " + this.txtPrecoVendaNovo.ClientID + @".setDecimalValue(tributacaoResult.PrecoVenda);
                        " + this.txtPrecoAtacadoNovo.ClientID + @".setDecimalValue(tributacaoResult.PrecoAtacado);

                        SetTooltip(" + this.btnDescricaoIcmsEntradaNovo.ToolTips[0].ClientID + @", tributacaoResult.EntradaDescricaoIcms);
                        SetTooltip(" + this.btnDescricaoIcmsStEntradaNovo.ToolTips[0].ClientID + @", tributacaoResult.EntradaDescricaoIcmsSt);
                        SetTooltip(" + this.btnDescricaoIcmsSaidaNovo.ToolTips[0].ClientID + @", tributacaoResult.SaidaDescricaoIcms);

                        " + this.hiddenIsValoresCalculadosNovo.ClientID + @".setValue(1);
                    }}
                ");

            // The script was built with string.Format and no arguments, so its JavaScript braces
            // are doubled; a single { or } added to it would make string.Format throw
            // FormatException. The three ICMS description buttons must each have a tooltip at
            // index 0 when the text is built, because that tooltip's client ID is read then. The
            // text only defines calcularFormacaoPrecoPadrao, and nothing here calls it. Its last
            // step sets hiddenIsValoresCalculadosNovo to 1, so if CalcularValores throws, the flag
            // is left unchanged. The final true makes ASP.NET add the script tags, and only the
            // first registration for this type and key in a request is kept.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "calcularFormacaoPreco", statementCalcularTributacao, true);
        }

        /// <summary>
        /// Unlike the standard layout, these three boxes get no generated script. Their blur goes
        /// to btnCalcularValoresSimplificadaNovo_GenericEvent, a single handler shared by all
        /// three, each passing an empty string as the second argument.
        /// </summary>
        private void AddBlurEventsSimplificada() {
            this.txtPrecoCustoSimplificadaNovo.AddBlur(this.btnCalcularValoresSimplificadaNovo_GenericEvent, "");
            this.txtMarkUpPercentualSimplificadaNovo.AddBlur(this.btnCalcularValoresSimplificadaNovo_GenericEvent, "");
            this.txtPrecoVendaSugeridoSimplificadaNovo.AddBlur(this.btnCalcularValoresSimplificadaNovo_GenericEvent, "");
        }

        /// <summary>
        /// Passing true disables the confirm button, the model, series and number fields and the
        /// pricing menu; passing false enables them again. Only these five controls change, so the
        /// pricing boxes keep whatever state they already had.
        /// </summary>
        public void BlockEdit(bool value) {
            this.btnConfirmar.Disabled = value;
            this.txtModelo.Disabled = value;
            this.txtSerie.Disabled = value;
            this.txtNumero.Disabled = value;
            this.menuFormarPreco.Disabled = value;
        }
    }
}
