/*
 * Drives the price-formation page on both server and browser. The print menu sends the origin
 * operation's company and id to a stored report. For standard mode, the page attaches blur
 * listeners to the editable value fields, links percentage/value pairs on the client, and
 * registers a browser function. That function packs every field into TributacaoArgs, runs
 * CalcularValores and writes the results back into the form. Loading an operation first calls any
 * nested loader. On the first request it creates and saves a new OperacaoFormacaoPrecoVO in a
 * transaction when none exists for the hidden key, and then reloads both grids. The getters open
 * their own entity manager when none is supplied and fetch entities by primary key.
 */
using Veltatec.Base.Utils;
using Ext.Net;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    /// <summary>
    /// Public Class WMFormacaoPrecoOperacao
    /// </summary>
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        #region METHODS

        #region Events

        /// <summary>
        /// Prints the price-formation report for the origin operation. Any exception, including a
        /// failed lookup of the origin operation or the report, is caught and shown as an error
        /// notification instead of ending the direct event.
        /// </summary>
        private void MenuImprimir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The origin operation supplies both report parameters and the tab title, so it is
                // read once here before anything else is built.
                OperacaoVO operacaoOrigem = this.GetOperacaoOrigem();

                // Each parameter is passed as text: typeof(string).ToString() gives
                // "System.String", and the ids are formatted with FormatInteger before being
                // stored as Value.
                Dictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
                parameters.Add("cEmpresa", new ParameterItem { Type = typeof(string).ToString(), Value = operacaoOrigem.Empresa.Id.FormatInteger() });
                parameters.Add("cOperacao", new ParameterItem { Type = typeof(string).ToString(), Value = operacaoOrigem.Id.FormatInteger() });

                // The report definition is taken from the repository's cache by a numeric key
                // written as a double literal. If the key is absent, the indexer's exception lands
                // in the catch below.
                Domain.Entities.Sistema.Relatorio.RelatorioVO relatorio = Repository.RelatoriosById[233d];
                // The title formats the origin id with the custom format "0", so no decimal places
                // appear; for example, an id of 15 renders as "Formação de Preço - 15".
                Util.ReportUtils.PrintReportTab(this.Page, "formacaoPreco", $"Formação de Preço - {operacaoOrigem.Id:0}", relatorio, parameters, true);
            }
            catch (Exception ex)
            {
                // Only the message text reaches the user; the exception itself is not rethrown or
                // logged here.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        #region PADRAO OU SIMPLIFICADA

        /// <summary>
        /// Sets up client-side recalculation for the standard form. It sets the last field's focus
        /// target, attaches BlurGenericListenerPadrao to the value, cost, profit and price boxes,
        /// links four percentage/value pairs, and registers calcularFormacaoPrecoPadrao as a
        /// startup script. Every box listed here uses the same listener, so a new editable field
        /// that should trigger recalculation must be added to this list as well.
        /// </summary>
        private void ConfigureBlurListenersPadrao()
        {
            // Sets the confirm button as the next focus target of the suggested wholesale price
            // box, the last input in the form's entry order.
            this.txtPrecoAtacadoSugeridoNovo.NextComponentFocus = this.btnConfirmarFormacaoPreco;

            // Entry-side fields: purchase price, freight, other expenses, discount and the
            // individual tax value boxes.
            this.txtPrecoCompraNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtFreteEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtOutrasDespesasEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtDescontoEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaIcmsEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtIcmsDesoneradoEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaReducaoIcmsEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaReducaoIcmsStEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaIcmsStEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtFcpStEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtMvaEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtPautaEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaIpiEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaPisEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaCofinsEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);

            // Exit-side fields: cost price and the Simples, income tax, CSLL, CPP, ICMS, IPI, PIS
            // and COFINS value boxes.
            this.txtPrecoCustoNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaSimplesSaidaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtImpostoRendaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaCsllValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaCppValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaIcmsSaidaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaReducaoIcmsSaidaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaIpiSaidaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaPisSaidaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtAliquotaCofinsSaidaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);

            // Billing-entry fields for freight, taxes and other amounts, which feed
            // EntradaFreteFaturamentoValor, EntradaImpostosFaturamentoValor and
            // EntradaOutrosFaturamentoValor in the script.
            this.txtFreteFaturamentoEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtImpostosFaturamentoEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtOutrosFaturamentoEntradaValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);

            // Operating cost and commission, both as values and as percentages; the script reads
            // only the percentage forms of these two.
            this.txtPrecoCustoNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtCustoFuncionalValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtCustoFuncionalPercentualNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtComissaoValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtComissaoPercentualNovo.AddBlurListener(this.BlurGenericListenerPadrao);

            // Retail and wholesale profit, both as values and as percentages; the script
            // recomputes both forms and writes them back.
            this.txtLucroValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtLucroPercentualNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtLucroAtacadoValorNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtLucroAtacadoPercentualNovo.AddBlurListener(this.BlurGenericListenerPadrao);

            // Result fields. A user may also edit these, so they get the same listener as the
            // inputs.
            this.txtPrecoEquilibrioFiscalNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtPrecoEquilibrioNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtMarkUpNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtPrecoVendaNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtPrecoVendaSugeridoNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtPrecoAtacadoNovo.AddBlurListener(this.BlurGenericListenerPadrao);
            this.txtPrecoAtacadoSugeridoNovo.AddBlurListener(this.BlurGenericListenerPadrao);

            // Each textBoxVincularPorcentagem call passes the purchase-price box first, then a
            // percentage box and its matching value box. This is done for freight, other expenses,
            // discount and exonerated ICMS, the four entries whose value, not percentage, is read
            // by the calculation script.
            ControlUtils.Call($@"
                textBoxVincularPorcentagem({this.txtPrecoCompraNovo.ClientID}, {this.txtFreteEntradaPercentualNovo.ClientID},{this.txtFreteEntradaValorNovo.ClientID});
                textBoxVincularPorcentagem({this.txtPrecoCompraNovo.ClientID}, {this.txtOutrasDespesasEntradaPercentualNovo.ClientID},{this.txtOutrasDespesasEntradaValorNovo.ClientID});
                textBoxVincularPorcentagem({this.txtPrecoCompraNovo.ClientID}, {this.txtDescontoEntradaPercentualNovo.ClientID},{this.txtDescontoEntradaValorNovo.ClientID});
                textBoxVincularPorcentagem({this.txtPrecoCompraNovo.ClientID}, {this.txtIcmsDesoneradoEntradaPercentualNovo.ClientID},{this.txtIcmsDesoneradoEntradaValorNovo.ClientID});
            ");

            // The interpolated string turns each {{{{ into {{, and string.Format (called with no
            // arguments) then turns {{ into {, so the emitted JavaScript gets single braces;
            // dropping either layer of escaping breaks the script. All ClientIDs and RegimeFiscal
            // are filled in on the server, so the regime is a constant inside the script until it
            // is registered again. The function reads purchase price, suggested prices, the value
            // boxes for freight, other expenses, discount, exonerated ICMS, FCP ST and pauta, the
            // other taxes as percentages, and CstIcmsSaida from the product package component. It
            // then writes computed values back into the form, sets three ICMS tooltips, and
            // finally sets hiddenIsValoresCalculadosNovo to 1 as a marker that a calculation ran.
            // Pauta and FCP ST are written back from formacaoPrecoArgs, not from tributacaoResult,
            // so they keep the values the user typed.
            string script = string.Format($@"
                    var calcularFormacaoPrecoPadrao = function () {{{{
                        var formacaoPrecoArgs = new TributacaoArgs({{{{
                                PrecoInicial : {this.txtPrecoCompraNovo.ClientID}.getDecimalValue(),
                                PrecoVendaSugerido : {this.txtPrecoVendaSugeridoNovo.ClientID}.getDecimalValue(),
                                PrecoAtacadoSugerido : {this.txtPrecoAtacadoSugeridoNovo.ClientID}.getDecimalValue(),

                                //PERCENTUAIS ENTRADA
                                EntradaFreteValor : {this.txtFreteEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaOutrasDespesasValor : {this.txtOutrasDespesasEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaDescontosValor : {this.txtDescontoEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsPercentual : {this.txtAliquotaIcmsEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsDesoneradoValor : {this.txtIcmsDesoneradoEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsCreditoStPercentual : {this.txtAliquotaIcmsStCreditoEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaReducaoIcmsPercentual : {this.txtAliquotaReducaoIcmsEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaReducaoIcmsStPercentual : {this.txtAliquotaReducaoIcmsStEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsStPercentual : {this.txtAliquotaIcmsStEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaIcmsStValor : {this.txtAliquotaIcmsStEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaFcpStValor : {this.txtFcpStEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaMvaStPercentual : {this.txtMvaEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaPautaValor : {this.txtPautaEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaIpiPercentual : {this.txtAliquotaIpiEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaPisPercentual : {this.txtAliquotaPisEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaCofinsPercentual : {this.txtAliquotaCofinsEntradaPercentualNovo.ClientID}.getDecimalValue(),
                                EntradaFreteFaturamentoValor : {this.txtFreteFaturamentoEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaImpostosFaturamentoValor : {this.txtImpostosFaturamentoEntradaValorNovo.ClientID}.getDecimalValue(),
                                EntradaOutrosFaturamentoValor : {this.txtOutrosFaturamentoEntradaValorNovo.ClientID}.getDecimalValue(),

                                //PERCENTUAIS SAIDA
                                SaidaAliquotaSimples : {this.txtAliquotaSimplesSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                ImpostoRendaPercentual : {this.txtImpostoRendaPercentualNovo.ClientID}.getDecimalValue(),
                                CsllPercentual : {this.txtAliquotaCsllPercentualNovo.ClientID}.getDecimalValue(),
                                CppPercentual : {this.txtAliquotaCppPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaCstIcms : {this.txtProdutoEmbalagem.ClientID}.CstIcmsSaida,
                                SaidaIcmsPercentual : {this.txtAliquotaIcmsSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaReducaoIcmsPercentual : {this.txtAliquotaReducaoIcmsSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaReducaoIcmsStPercentual : {this.txtAliquotaReducaoIcmsStSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaIcmsCreditoStPercentual : {this.txtAliquotaIcmsStCreditoSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaIcmsStPercentual : {this.txtAliquotaIcmsStSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaMvaStPercentual : {this.txtMvaSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaPautaValor : {this.txtPautaSaidaValorNovo.ClientID}.getDecimalValue(),
                                SaidaIpiPercentual : {this.txtAliquotaIpiSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaPisPercentual : {this.txtAliquotaPisSaidaPercentualNovo.ClientID}.getDecimalValue(),
                                SaidaCofinsPercentual : {this.txtAliquotaCofinsSaidaPercentualNovo.ClientID}.getDecimalValue(),

                                //PERCENTUAIS LUCRO/APURACAO
                                CustoFuncionalPercentual : {this.txtCustoFuncionalPercentualNovo.ClientID}.getDecimalValue(),
                                ComissaoPercentual : {this.txtComissaoPercentualNovo.ClientID}.getDecimalValue(),
                                LucroPercentual : {this.txtLucroPercentualNovo.ClientID}.getDecimalValue(),
                                LucroAtacadoPercentual : {this.txtLucroAtacadoPercentualNovo.ClientID}.getDecimalValue(),
                                RegimeFiscal : {PelnoDex.Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(this.Page.GetEmpresaLogada(), false).Id.ToInteger()}
                        }}}});

                        var tributacaoResult = CalcularValores(formacaoPrecoArgs);

                        //ATRIBUICAO VALORES ENTRADA
                        {this.txtFreteEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaFreteValor);
                        {this.txtOutrasDespesasEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaOutrasDespesasValor);
                        {this.txtDescontoEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaDescontosValor);
                        {this.txtAliquotaIcmsEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsValor);
                        {this.txtIcmsDesoneradoEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsDesoneradoValor);
                        {this.txtAliquotaReducaoIcmsEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaReducaoIcmsValor);
                        {this.txtIcmsDesoneradoEntradaPercentualNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsDesoneradoPercentual);
                        
                        {this.txtAliquotaIcmsStCreditoEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaCreditoIcmsStValor);
                        {this.txtAliquotaReducaoIcmsStEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaReducaoIcmsStValor);
                        {this.txtAliquotaIcmsStEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsStValor);
                        {this.txtMvaEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaMvaStValor);
                        {this.txtPautaEntradaValorNovo.ClientID}.setDecimalValue(formacaoPrecoArgs.EntradaPautaValor);

                        {this.txtFcpStEntradaValorNovo.ClientID}.setDecimalValue(formacaoPrecoArgs.EntradaFcpStValor);
                        {this.txtAliquotaIpiEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaIpiValor);
                        {this.txtAliquotaPisEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaPisValor);
                        {this.txtAliquotaCofinsEntradaValorNovo.ClientID}.setDecimalValue(tributacaoResult.EntradaCofinsValor);

                        {this.txtPrecoEfetivoDeCompra.ClientID}.setDecimalValue(tributacaoResult.PrecoEfetivoDeCompra);
                        {this.txtPrecoCustoNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoCusto);

                        //ATRIBUICAO VALORES SAIDA
                        {this.txtAliquotaSimplesSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaSimplesValor);
                        {this.txtImpostoRendaValorNovo.ClientID}.setDecimalValue(tributacaoResult.ImpostoRendaValor);
                        {this.txtAliquotaCsllValorNovo.ClientID}.setDecimalValue(tributacaoResult.CsllValor);
                        {this.txtAliquotaCppValorNovo.ClientID}.setDecimalValue(tributacaoResult.CppValor);
                        {this.txtAliquotaIcmsSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaIcmsValor);
                        {this.txtAliquotaReducaoIcmsSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaReducaoIcmsValor);
                        {this.txtAliquotaIpiSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaIpiValor);
                        {this.txtAliquotaPisSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaPisValor);
                        {this.txtAliquotaCofinsSaidaValorNovo.ClientID}.setDecimalValue(tributacaoResult.SaidaCofinsValor);

                        //ATRIBUICAO VALORES LUCRO/APURAÇÃO
                        {this.txtCustoFuncionalValorNovo.ClientID}.setDecimalValue(tributacaoResult.CustoFuncionalValor);
                        {this.txtComissaoValorNovo.ClientID}.setDecimalValue(tributacaoResult.ComissaoValor);

                        //LUCRO
                        {this.txtLucroValorNovo.ClientID}.setDecimalValue(tributacaoResult.LucroValor);
                        {this.txtLucroPercentualNovo.ClientID}.setDecimalValue(tributacaoResult.LucroPercentual);
                        //LUCRO ATACADO
                        {this.txtLucroAtacadoValorNovo.ClientID}.setDecimalValue(tributacaoResult.LucroAtacadoValor);
                        {this.txtLucroAtacadoPercentualNovo.ClientID}.setDecimalValue(tributacaoResult.LucroAtacadoPercentual);

                        //DEMONSTRACAO
                        {this.txtPrecoEquilibrioFiscalNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoEquilibrioFiscal);
                        {this.txtPrecoEquilibrioNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoEquilibrio);
                        {this.txtMarkUpNovo.ClientID}.setDecimalValue(tributacaoResult.MarkUp);
                        {this.txtMarkUpPrecoCompraNovo.ClientID}.setDecimalValue(tributacaoResult.MarkUpPrecoCompra);
                        
                        {this.txtPrecoVendaNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoVenda);
                        {this.txtPrecoAtacadoNovo.ClientID}.setDecimalValue(tributacaoResult.PrecoAtacado);

                        SetTooltip({this.btnDescricaoIcmsEntradaNovo.ToolTips[0].ClientID}, tributacaoResult.EntradaDescricaoIcms);
                        SetTooltip({this.btnDescricaoIcmsStEntradaNovo.ToolTips[0].ClientID}, tributacaoResult.EntradaDescricaoIcmsSt);
                        SetTooltip({this.btnDescricaoIcmsSaidaNovo.ToolTips[0].ClientID}, tributacaoResult.SaidaDescricaoIcms);

                        {this.hiddenIsValoresCalculadosNovo.ClientID}.setValue(1);
                    }}}}
                ");

            // Registers the script under the page type and the key "calcularFormacaoPreco", with
            // addScriptTags true so ASP.NET wraps it in script tags. ClientScriptManager ignores a
            // second registration with the same type and key, so calling this method again during
            // one request has no further effect.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "calcularFormacaoPreco", script, true);
        }
        #endregion PADRAO OU SIMPLIFICADA

        #region SIMPLIFICADA
        /// <summary>
        /// In simplified mode only three inputs trigger recalculation on blur: cost price, markup
        /// percentage and suggested sale price. All three use the same handler,
        /// BtnCalcularValoresSimplificadaNovo_GenericEvent.
        /// </summary>
        private void AddBlurEventsSimplificada()
        {
            this.txtPrecoCustoSimplificadaNovo.AddBlur(this.BtnCalcularValoresSimplificadaNovo_GenericEvent);
            this.txtMarkUpPercentualSimplificadaNovo.AddBlur(this.BtnCalcularValoresSimplificadaNovo_GenericEvent);
            this.txtPrecoVendaSugeridoSimplificadaNovo.AddBlur(this.BtnCalcularValoresSimplificadaNovo_GenericEvent);
        }
        #endregion SIMPLIFICADA

        #region PESQUISAR
        /// <summary>
        /// Passing true disables both the confirm button and the price-formation menu; passing
        /// false enables them again. No other controls are affected.
        /// </summary>
        private void BlockEdit(bool value)
        {
            this.btnConfirmar.Disabled = value;
            this.menuFormarPreco.Disabled = value;
        }

        /// <summary>
        /// Loads the selected operation. First it invokes LoadOperacaoNested, if anything is
        /// attached, with primaryKey. Only on the initial request does it look up the
        /// price-formation record, using the decrypted key from HiddenOperacaoPrimaryKey rather
        /// than primaryKey. If no record exists, it creates a new operation and its price-formation
        /// link in one transaction. On every call, initial or postback, it then enables confirm and
        /// reloads the product and formation grids.
        /// </summary>
        private void LoadOperacao(string primaryKey)
        {
            // The null-conditional call means having no nested loader attached is not an error.
            LoadOperacaoNested?.Invoke(primaryKey);
            if (!IsPostBack)
            {
                // The hidden field holds the key encrypted. It is converted with FormatString and
                // decrypted before the lookup, and a null result means no price-formation record
                // exists for it yet.
                OperacaoFormacaoPrecoVO operacaoFormacaoPreco = this.GetOperacaoFormacaoPreco(EncryptUtils.Decrypt(this.HiddenOperacaoPrimaryKey.StatelessValue.FormatString()));
                if (operacaoFormacaoPreco == null)
                {
                    // The logged-in company and user are passed to GerarOperacao to build the new
                    // operation.
                    EmpresaVW empresa = this.Page.GetEmpresaVWLogada();
                    UsuarioVO usuario = this.Page.GetUsuarioLogado();

                    // The entity manager exists only inside this block and is disposed when it
                    // ends, whether the work commits or fails.
                    using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
                    {

                        try
                        {
                            em.BeginTransaction();

                            // The new link points back to the origin operation and to a freshly
                            // generated operation, whose description carries the origin's
                            // DefaultText.
                            operacaoFormacaoPreco = new OperacaoFormacaoPrecoVO();
                            operacaoFormacaoPreco.OperacaoOrigem = this.GetOperacaoOrigem();
                            operacaoFormacaoPreco.Operacao = PelnoDex.Business.Operacoes.Generic.OperacaoBusiness.GerarOperacao(empresa, usuario);
                            operacaoFormacaoPreco.Operacao.Descricao = $"Operação de Formação de Preço: {operacaoFormacaoPreco.OperacaoOrigem.DefaultText}";

                            // The operation is saved before the link entity that references it, in
                            // the same transaction.
                            em.Save(operacaoFormacaoPreco.Operacao);

                            em.Save(operacaoFormacaoPreco);

                            // Both saves become durable together here; if either fails, neither is
                            // kept.
                            em.CommitTransaction();
                        }
                        catch
                        {
                            // Rolls back the partial work and rethrows with throw;, so the caller
                            // sees the original exception and stack trace.
                            em.RollbackTransaction();
                            throw;
                        }
                    }
                }
            }
            // Runs on postbacks as well, so confirm is enabled after every load even if BlockEdit
            // had disabled it before.
            this.btnConfirmar.Disabled = false;
            this.GridProdutos.Reload();
            this.GridFormacoesPreco.Reload();
        }
        #endregion

        #endregion

        #region Getters

        /// <summary>
        /// Convenience overload that opens an entity manager for this one lookup and disposes it
        /// when the call returns. Use the overload that takes an entity manager to read within an
        /// existing transaction.
        /// </summary>
        public OperacaoFormacaoPrecoVO GetOperacaoFormacaoPreco(string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                return this.GetOperacaoFormacaoPreco(em, primaryKey, expressions);
            }
        }
        /// <summary>
        /// Método que retorna a entidade [OperacaoFormacaoPreco] pela sua chave primária
        /// </summary>
        /// <param name="primaryKey">
        /// Chaves primárias codificadas
        /// </param>
        /// <param name="expressions">
        /// Expressões avaliadas para o preenchimento do objeto a ser retornado
        /// </param>
        /// <returns>
        /// Instância da entidade [OperacaoFormacaoPreco]
        /// </returns>
        public OperacaoFormacaoPrecoVO GetOperacaoFormacaoPreco(Veltatec.Data.Framework.Manager.IEntityManager em, string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // The empty instance is a template: NewFromKeys fills the criteria from it and the
            // key, and the default expression lambdas capture it to name the members to load.
            OperacaoFormacaoPrecoVO operacaoFormacaoPreco = new Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoVO();
            // With no expressions supplied, only the ids of OperacaoOrigem, Operacao and
            // Operacao.Empresa are requested. A caller needing other members must pass its own
            // expression list, which then replaces this default entirely.
            if (expressions == null)
            {
                return Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<OperacaoFormacaoPrecoVO>(em, operacaoFormacaoPreco, Veltatec.Data.Framework.Criteria.ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[]
                                                                                                    {
                                                                                                        () => operacaoFormacaoPreco.OperacaoOrigem.Id,
                                                                                                        () => operacaoFormacaoPreco.Operacao.Id,
                                                                                                        () => operacaoFormacaoPreco.Operacao.Empresa.Id
                                                                                                    }),
                                                                                                    Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys<OperacaoFormacaoPrecoVO>(operacaoFormacaoPreco, primaryKey));
            }
            else
                return Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<OperacaoFormacaoPrecoVO>(em, operacaoFormacaoPreco, expressions, Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys<OperacaoFormacaoPrecoVO>(operacaoFormacaoPreco, primaryKey));
        }

        /// <summary>
        /// Opens an entity manager for this one call, passes it with the key and expressions to the
        /// item overload that takes a manager, and disposes it after the result is returned.
        /// </summary>
        public OperacaoFormacaoPrecoItemVO GetOperacaoFormacaoPrecoItem(string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                return this.GetOperacaoFormacaoPrecoItem(em, primaryKey, expressions);
            }
        }
        #endregion

        #endregion
    }
}
