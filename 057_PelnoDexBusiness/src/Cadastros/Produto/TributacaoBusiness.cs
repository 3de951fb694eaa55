/*
 * Computes a product line's purchase taxes, cost, break-even, wholesale and retail prices,
 * sale-side taxes and profit, and picks the tax rule (RegraTributariaVO) that applies to a package
 * in a given operation. CalcularValores is one long pass over a single TributacaoResult, and each
 * region reads fields that earlier regions wrote. Purchase taxes feed PrecoCusto, PrecoCusto feeds
 * the price formulas, and those prices feed the sale-side taxes and profit. CalcularValoresSimples
 * only applies a markup. The GetRegraTributariaCorreta* methods either open their own entity
 * manager or take one, walk a fixed priority chain to choose a rule id, and then load that rule
 * with every field listed in RegraTributariaExpressionList.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Enums;
using System.Linq.Expressions;
using PelnoDex.Domain.Enums.Pessoa;

namespace PelnoDex.Business.Cadastros.Produto
{
    /// <summary>
    /// Funcionalidades de tributação para os produtos e negócios.
    /// </summary>
    public static class TributacaoBusiness
    {
        #region Tributação de Cadastro e Compra

        /// <summary>
        /// Calcula os impostos e valores de compra, venda, markup e lucro..
        /// </summary>
        public static TributacaoResult CalcularValores(TributacaoArgs tributacaoArgs)
        {
            // Resultado.
            var result = new TributacaoResult();

            #region Valores de Compra

            // Frete da Compra.
            if (tributacaoArgs.ImpostoFreteValor == 0m)
            {
                // When no absolute freight is given, it is derived from the percentage over the
                // line's gross value: 5% on a unit price of 10 with quantity 3 gives 0.05 × 10 × 3
                // = 1.50. Insurance, other expenses, discounts and relieved ICMS below follow the
                // same pairing, and a non-zero value always takes precedence over its percentage.
                result.ImpostoFreteValor = ((tributacaoArgs.ImpostoFretePercentual / 100) * tributacaoArgs.PrecoInicial) * tributacaoArgs.Quantidade;
                result.ImpostoFretePercentual = tributacaoArgs.ImpostoFretePercentual;
            }
            else
            {
                result.ImpostoFreteValor = tributacaoArgs.ImpostoFreteValor;
                // With an explicit value, the percentage is recomputed as value × 100 /
                // (PrecoInicial × Quantidade) through MathUtils.DivZero, which receives 100 as its
                // third argument. A freight of 3.00 on a gross of 30.00 comes back as 10%.
                result.ImpostoFretePercentual = Veltatec.Base.Utils.MathUtils.DivZero(tributacaoArgs.ImpostoFreteValor * 100, tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade, 100);
            }

            // Seguro da Compra.
            if (tributacaoArgs.ImpostoSeguroValor == 0m)
            {
                // Insurance fills both result fields the same way, but unlike freight it is not
                // added to PrecoCusto further down.
                result.ImpostoSeguroValor = ((tributacaoArgs.ImpostoSeguroPercentual / 100) * tributacaoArgs.PrecoInicial) * tributacaoArgs.Quantidade;
                result.ImpostoSeguroPercentual = tributacaoArgs.ImpostoSeguroPercentual;
            }
            else
            {
                result.ImpostoSeguroValor = tributacaoArgs.ImpostoSeguroValor;
                // The back-computed insurance percentage uses the same gross divisor, so a
                // quantity change alters the percentage while the entered value stays fixed.
                result.ImpostoSeguroPercentual = Veltatec.Base.Utils.MathUtils.DivZero(tributacaoArgs.ImpostoSeguroValor * 100, tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade, 100);
            }

            // Outras Despesas da Compra.
            if (tributacaoArgs.ImpostoOutrasDespesasValor == 0m)
            {
                // Other expenses are derived the same way. Unlike freight and insurance, this
                // amount can also enter the ICMS base and the PIS and COFINS bases below when
                // IsSomaOutrasDespesasBaseCalculoEntrada is set.
                result.ImpostoOutrasDespesasValor = ((tributacaoArgs.ImpostoOutrasDespesasPercentual / 100) * tributacaoArgs.PrecoInicial) * tributacaoArgs.Quantidade;
                result.ImpostoOutrasDespesasPercentual = tributacaoArgs.ImpostoOutrasDespesasPercentual;
            }
            else
            {
                result.ImpostoOutrasDespesasValor = tributacaoArgs.ImpostoOutrasDespesasValor;
                result.ImpostoOutrasDespesasPercentual = Veltatec.Base.Utils.MathUtils.DivZero(tributacaoArgs.ImpostoOutrasDespesasValor * 100, tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade, 100);
            }


            // Desconto da Compra.
            if (tributacaoArgs.ImpostoDescontosValor == 0m)
            {
                // The discount settled here is subtracted from the gross value in every
                // purchase-side base below (ICMS, ICMS ST credit, IPI, ISSQN, PIS, COFINS) and in
                // PrecoCusto, so it must be known before any of them.
                result.ImpostoDescontosValor = ((tributacaoArgs.ImpostoDescontosPercentual / 100) * tributacaoArgs.PrecoInicial) * tributacaoArgs.Quantidade;
                result.ImpostoDescontosPercentual = tributacaoArgs.ImpostoDescontosPercentual;
            }
            else
            {
                result.ImpostoDescontosValor = tributacaoArgs.ImpostoDescontosValor;
                result.ImpostoDescontosPercentual = Veltatec.Base.Utils.MathUtils.DivZero(tributacaoArgs.ImpostoDescontosValor * 100, tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade, 100);
            }

            // Icms Desonerado da compra.
            if (tributacaoArgs.ImpostoIcmsDesoneradoValor == 0m)
            {
                // Relieved ICMS enters no tax base. Its only effect in this method is being
                // subtracted from PrecoCusto at the end of the purchase section.
                result.ImpostoIcmsDesoneradoValor = ((tributacaoArgs.ImpostoIcmsDesoneradoPercentual / 100) * tributacaoArgs.PrecoInicial) * tributacaoArgs.Quantidade;
                result.ImpostoIcmsDesoneradoPercentual = tributacaoArgs.ImpostoIcmsDesoneradoPercentual;
            }
            else
            {
                result.ImpostoIcmsDesoneradoValor = tributacaoArgs.ImpostoIcmsDesoneradoValor;
                // The explicit relieved ICMS value is kept and its percentage is back-computed
                // over the gross value, as for the other purchase amounts.
                result.ImpostoIcmsDesoneradoPercentual = Veltatec.Base.Utils.MathUtils.DivZero(tributacaoArgs.ImpostoIcmsDesoneradoValor * 100, tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade, 100);
            }

            #endregion

            #region Impostos da Compra

            // Preço líquido da Compra.
            decimal precoLiquido = tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade - result.ImpostoDescontosValor;

            // Other expenses join the net price only under this flag. TotalLiquido, set next,
            // therefore holds gross minus discount (plus other expenses when the flag is on),
            // taken before the ICMS base reduction changes precoLiquido.
            if (tributacaoArgs.IsSomaOutrasDespesasBaseCalculoEntrada)
                precoLiquido += result.ImpostoOutrasDespesasValor;

            result.TotalLiquido = precoLiquido;

            // Base Cálculo.
            if (tributacaoArgs.ImpostoReducaoIcmsPercentual > 0)
            {
                // The reduction percentage is the share removed from the base: a 40% reduction on
                // a net of 1,000 leaves (100 − 40) / 100 × 1,000 = 600. From here on precoLiquido
                // holds the reduced base, which feeds both the ICMS base and the ICMS credit.
                precoLiquido = (100 - tributacaoArgs.ImpostoReducaoIcmsPercentual) / 100 * precoLiquido;
            }

            // ICMS.
            if (tributacaoArgs.ImpostoBaseCalculoIcms > 0 || (tributacaoArgs.ImpostoBaseCalculoIcms == 0 && tributacaoArgs.ImpostoIcmsPercentual > 0))
            {
                // The ICMS base takes the reduced net price whenever the caller's base is positive
                // or the rate is positive. The caller's base figure itself is never copied; it
                // only acts as a trigger.
                result.ImpostoBaseCalculoIcms = precoLiquido;
            }

            // A zero rate forces the base back to zero even if the branch above filled it, so a
            // line without ICMS shows no ICMS base.
            if (tributacaoArgs.ImpostoIcmsPercentual == 0)
                result.ImpostoBaseCalculoIcms = 0;

            // A base of 600 at 18% gives 108.00. The value is not rounded here.
            result.ImpostoIcmsValor = result.ImpostoBaseCalculoIcms * (tributacaoArgs.ImpostoIcmsPercentual / 100);

            // FCP uses the same ICMS base. With a zero or negative FCP rate, the result's FCP
            // value is left as constructed.
            if (tributacaoArgs.ImpostoFcpPercentual > 0)
            {
                result.ImpostoFcpValor = result.ImpostoBaseCalculoIcms * (tributacaoArgs.ImpostoFcpPercentual / 100);
            }

            // The credit is computed from the reduced net price whatever the ICMS rate is, so a
            // credit can be reported on a line whose own ICMS base was zeroed.
            if (tributacaoArgs.IsCalculaIcmsCredito)
            {
                result.ImpostoBaseCalculoIcmsCredito = precoLiquido;
                // A reduced net of 600 with a 12% credit rate gives a credit of 72.
                result.ImpostoIcmsCreditoValor = precoLiquido * (tributacaoArgs.ImpostoIcmsCreditoPercentual / 100);
            }

            // ICMS ST.

            var precoCompraLiquido = ((tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade) - result.ImpostoDescontosValor);

            // The ST credit base starts from gross minus discount, without other expenses or the
            // ICMS reduction. It is filled automatically only when the caller gave no base and an
            // ST rate exists; otherwise the caller's base, possibly zero, is kept.
            if (tributacaoArgs.ImpostoBaseCalculoIcmsCreditoSt == 0 && tributacaoArgs.ImpostoIcmsStPercentual > 0)
                result.ImpostoBaseCalculoIcmsCreditoSt = precoCompraLiquido;
            else
                result.ImpostoBaseCalculoIcmsCreditoSt = tributacaoArgs.ImpostoBaseCalculoIcmsCreditoSt;

            if (tributacaoArgs.ImpostoReducaoIcmsStPercentual > 0)
            {
                // Here the reduction percentage is the share of the base that is kept: base 1,000,
                // reduction 60 and credit rate 12 give 1,000 × 0.60 × 0.12 = 72. This credit is
                // computed before the MVA block below adds the margin to the same field, so it
                // stays on the pre-MVA base.
                result.ImpostoCreditoIcmsStValor = result.ImpostoBaseCalculoIcmsCreditoSt * (tributacaoArgs.ImpostoReducaoIcmsStPercentual / 100) * (tributacaoArgs.ImpostoIcmsCreditoStPercentual / 100);
            }
            else
            {
                // Without an ST reduction, the whole credit base is used: 1,000 at 12% gives a
                // credit of 120.
                result.ImpostoCreditoIcmsStValor = result.ImpostoBaseCalculoIcmsCreditoSt * (tributacaoArgs.ImpostoIcmsCreditoStPercentual / 100);
            }
            // ICMS-ST ultiliza como base de cálculo do ICMS-ST o ICMS calculado.
            result.ImpostoBaseCalculoIcmsSt = 0;
            // Both ST outputs are reset so that, when neither MVA nor pauta applies, the ST base
            // stays zero. The computed ST value then comes out as zero minus the credit and is
            // clamped to zero further down.
            result.ImpostoMvaStValor = 0;
            // Descrição dos cálculos dos impostos.
            result.ImpostoDescricaoIcms = string.Format(
                "Cálculo ICMS:<br /><br />BaseIcms = PreçoCompraLiquido - ReduçãoICMS<br />BaseIcms = {0:0.00} - {1:0.00} = {2:0.00}<br /><br />Icms = BaseIcms * AliquotaIcms<br />Icms = {2:0.00} * {3:0.00}(%) = {4:0.00}",
                precoLiquido, result.ImpostoReducaoIcmsValor, result.ImpostoBaseCalculoIcms, tributacaoArgs.ImpostoIcmsPercentual, result.ImpostoIcmsValor);

            // The ST explanation starts with this header. The MVA, pauta and value lines are
            // appended only when their branch runs.
            result.ImpostoDescricaoIcmsSt = "Cálculo ICMS ST:";

            if (tributacaoArgs.ImpostoMvaStPercentual > 0)
            {
                // Calcular MVA ST primeiro, pois o valor total entra na base do ICMS.
                result.ImpostoMvaStValor = result.ImpostoBaseCalculoIcmsCreditoSt * (tributacaoArgs.ImpostoMvaStPercentual / 100);
                // Continuing the example, an MVA of 40% on a base of 1,000 adds 400, giving 1,400.
                // A 60% reduction then keeps 840. The field is overwritten in place, so after this
                // block ImpostoBaseCalculoIcmsCreditoSt holds the marked-up base rather than the
                // credit base.
                result.ImpostoBaseCalculoIcmsCreditoSt = result.ImpostoBaseCalculoIcmsCreditoSt + result.ImpostoMvaStValor;

                // Se houver redução da base de cálculo ICMS ST, aplica a redução.
                if (tributacaoArgs.ImpostoReducaoIcmsStPercentual > 0)
                    result.ImpostoBaseCalculoIcmsCreditoSt *= tributacaoArgs.ImpostoReducaoIcmsStPercentual / 100;

                // A non-zero ST base from the caller overrides the computed one. The computed
                // figure still remains in ImpostoBaseCalculoIcmsCreditoSt.
                if (tributacaoArgs.ImpostoBaseCalculoIcmsSt == 0)
                    result.ImpostoBaseCalculoIcmsSt = result.ImpostoBaseCalculoIcmsCreditoSt;
                else
                    result.ImpostoBaseCalculoIcmsSt = tributacaoArgs.ImpostoBaseCalculoIcmsSt;

                result.ImpostoDescricaoIcmsSt += string.Format("<br /><br />BaseIcmsSt = BaseIcmsCreditoSt + MVA<br />BaseIcmsSt = {0:0.00} + {1:0.00}({2:0.00}(%)) = {3:0.00}"
                                                                 , result.ImpostoBaseCalculoIcmsSt
                                                                 , result.ImpostoMvaStValor
                                                                 , tributacaoArgs.ImpostoMvaStPercentual
                                                                 , result.ImpostoBaseCalculoIcmsSt);
            }
            else if (tributacaoArgs.ImpostoPautaValor > 0)
            {
                // With no MVA but a pauta, the pauta replaces the credit base outright. The credit
                // value was computed earlier, so it is not affected.
                result.ImpostoBaseCalculoIcmsCreditoSt = tributacaoArgs.ImpostoPautaValor;

                if (tributacaoArgs.ImpostoReducaoIcmsStPercentual > 0)
                    result.ImpostoBaseCalculoIcmsCreditoSt *= tributacaoArgs.ImpostoReducaoIcmsStPercentual / 100;

                // As in the MVA branch, the caller's ST base takes precedence when it is non-zero.
                if (tributacaoArgs.ImpostoBaseCalculoIcmsSt == 0)
                    result.ImpostoBaseCalculoIcmsSt = result.ImpostoBaseCalculoIcmsCreditoSt;
                else
                    result.ImpostoBaseCalculoIcmsSt = tributacaoArgs.ImpostoBaseCalculoIcmsSt;

                // The text records the final ST base, which is the caller's figure when one was
                // given, so it can differ from the pauta.
                result.ImpostoDescricaoIcmsSt += string.Format("<br /><br />BaseIcmsSt = Pauta<br />BaseIcmsSt = {0:0.00}", result.ImpostoBaseCalculoIcmsSt);
            }


            if (tributacaoArgs.ImpostoIcmsStValor == 0)
            {
                // Both sides are rounded to two places before subtracting, so the ST value is a
                // difference of cent amounts. Continuing the example, 840 × 18% = 151.20, minus
                // the credit of 72.00, gives 79.20.
                var calculoTotalArredondado = MathUtils.Round(result.ImpostoBaseCalculoIcmsSt * (tributacaoArgs.ImpostoIcmsStPercentual / 100), 2);
                var valorCalculadoComCreditoArredondado = MathUtils.Round(result.ImpostoCreditoIcmsStValor, 2);

                result.ImpostoIcmsStValor = calculoTotalArredondado - valorCalculadoComCreditoArredondado;
            }
            else
            {
                // A caller-supplied ST value is taken as is, bypassing base and credit. It is
                // still subject to the clamp and the ICMS offset that follow.
                result.ImpostoIcmsStValor = tributacaoArgs.ImpostoIcmsStValor;   
            }

            //kb_30739-edição: Se atingir esta situação então definimos o valor com zero, pois significa que quem vendeu e quem comprou deveria ter cobrado no momento
            if (result.ImpostoIcmsStValor < 0)
            {
                // A negative difference is stored as zero. This happens when the credit exceeds
                // the ST due, or when no ST base exists and the credit is positive.
                result.ImpostoIcmsStValor = 0;
            }

            // The formula line is appended only when there is a positive ST amount to explain.
            if (result.ImpostoIcmsStValor > 0m)
            {
                result.ImpostoDescricaoIcmsSt += string.Format("<br /><br />IcmsSt(R$) = (BaseIcmsSt * AliquotaIcmsSt) - CreditoIcmsSt<br />IcmsSt(R$) = ({0:0.00} * {1:0.00}(%)) - {3:0.00} = {2:0.00}", result.ImpostoBaseCalculoIcmsSt, tributacaoArgs.ImpostoIcmsStPercentual, result.ImpostoIcmsStValor, result.ImpostoCreditoIcmsStValor);
            }

            // The ICMS rate is echoed into the result as given. The ICMS value itself was already
            // derived from the base.
            result.ImpostoIcmsPercentual = tributacaoArgs.ImpostoIcmsPercentual;

            if (tributacaoArgs.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida)
            {
                // With this option, the line's own ICMS is used as extra credit against ST: an ST
                // of 79.20 and ICMS of 108.00 leave −28.80, which is clamped to zero. This runs
                // after the description text was built, so the text shows the value before the
                // offset.
                result.ImpostoIcmsStValor -= result.ImpostoIcmsValor;

                if (result.ImpostoIcmsStValor < 0)
                    result.ImpostoIcmsStValor = 0;
            }

            decimal impostoFcpStBaseCalculo;
            if (tributacaoArgs.ImpostoFcpStPercentual > 0)
            {
                // FCP ST falls only on the part of the ST base above the ICMS base: an ST base of
                // 840 and an ICMS base of 600 give 240, and a 2% rate yields 4.80. When the ST
                // base does not exceed the ICMS base, the result's FCP ST value is left as
                // constructed.
                impostoFcpStBaseCalculo = result.ImpostoBaseCalculoIcmsSt - result.ImpostoBaseCalculoIcms;

                if (impostoFcpStBaseCalculo > 0)
                {
                    result.ImpostoFcpStValor = impostoFcpStBaseCalculo * (tributacaoArgs.ImpostoFcpStPercentual / 100);
                }

            }

            // IPI.
            if (tributacaoArgs.ImpostoIpiPercentual == 0)
            {
                // A zero IPI rate zeroes the base. Otherwise the base is gross minus discount,
                // ignoring the ICMS reduction and other expenses.
                result.ImpostoBaseCalculoIpi = 0;
            }
            else
            {
                result.ImpostoBaseCalculoIpi = (tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade) - result.ImpostoDescontosValor;
            }

            if (tributacaoArgs.ImpostoIpiValor == 0)
            {
                // With no explicit value, IPI is rate times base: 10% on a base of 300 gives 30.
                result.ImpostoIpiValor = (tributacaoArgs.ImpostoIpiPercentual / 100) * result.ImpostoBaseCalculoIpi;
                result.ImpostoIpiPercentual = tributacaoArgs.ImpostoIpiPercentual;
            }
            else
            {
                result.ImpostoIpiValor = tributacaoArgs.ImpostoIpiValor;
                // An explicit IPI value back-computes the rate: 15 on a base of 300 gives 5%. A
                // zero base echoes the caller's rate instead of dividing, which is why this must
                // run after the base is set.
                result.ImpostoIpiPercentual = result.ImpostoBaseCalculoIpi == 0 ? tributacaoArgs.ImpostoIpiPercentual : (tributacaoArgs.ImpostoIpiValor * 100) / result.ImpostoBaseCalculoIpi;
            }

            // ISSQN.
            if (tributacaoArgs.ImpostoIssqnPercentual == 0)
            {
                // ISSQN follows the IPI pattern: the base is gross minus discount, and only when a
                // rate exists.
                result.ImpostoBaseCalculoIssqn = 0;
            }
            else
            {
                result.ImpostoBaseCalculoIssqn = (tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade) - result.ImpostoDescontosValor;
            }

            if (tributacaoArgs.ImpostoIssqnValor == 0)
            {
                result.ImpostoIssqnValor = (tributacaoArgs.ImpostoIssqnPercentual / 100) * result.ImpostoBaseCalculoIssqn;
                result.ImpostoIssqnPercentual = tributacaoArgs.ImpostoIssqnPercentual;
            }
            else
            {
                result.ImpostoIssqnValor = tributacaoArgs.ImpostoIssqnValor;
                // As with IPI, an explicit ISSQN value back-computes the rate, and a zero base
                // returns the caller's rate unchanged.
                result.ImpostoIssqnPercentual = result.ImpostoBaseCalculoIssqn == 0 ? tributacaoArgs.ImpostoIssqnPercentual : (tributacaoArgs.ImpostoIssqnValor * 100) / result.ImpostoBaseCalculoIssqn;
            }

            // P.I.S.
            if (tributacaoArgs.ImpostoPisPercentual == 0)
            {
                // A zero PIS rate normally means a zero base. The helper call below still fills
                // the gross-minus-discount base when PodePreencherBaseCalculoPisCofinsMonofasico
                // accepts the CST and invoice model, so a base is reported although no PIS is
                // charged.
                result.ImpostoBaseCalculoPis = 0;
                if (PodePreencherBaseCalculoPisCofinsMonofasico(tributacaoArgs.NotaFiscalModelo, tributacaoArgs.CstPis))
                {
                    result.ImpostoBaseCalculoPis = (tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade) - result.ImpostoDescontosValor;
                }
            }
            else
            {
                result.ImpostoBaseCalculoPis = (tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade) - result.ImpostoDescontosValor;

                // ICMS is taken out of the PIS base only when the flag is set and ICMS was
                // actually computed on a positive base: a base of 300 with ICMS of 54 becomes 246.
                // The clamp at zero happens before other expenses are added.
                if (tributacaoArgs.IsExcluirIcmsDaBaseCalculoPisCofins && result.ImpostoIcmsValor > 0 && result.ImpostoBaseCalculoIcms > 0)
                {
                    result.ImpostoBaseCalculoPis -= result.ImpostoIcmsValor;

                    if (result.ImpostoBaseCalculoPis < 0)
                        result.ImpostoBaseCalculoPis = 0;
                }

                // Other expenses are added after the ICMS exclusion, so the exclusion never
                // reduces them.
                if (tributacaoArgs.IsSomaOutrasDespesasBaseCalculoEntrada)
                    result.ImpostoBaseCalculoPis += result.ImpostoOutrasDespesasValor;
            }

            if (tributacaoArgs.ImpostoPisValor == 0)
            {
                // With the base fixed, a zero PIS value means the rate drives it: 1.65% on 246
                // gives 4.059, left unrounded.
                result.ImpostoPisValor = (tributacaoArgs.ImpostoPisPercentual / 100) * result.ImpostoBaseCalculoPis;
                result.ImpostoPisPercentual = tributacaoArgs.ImpostoPisPercentual;
            }
            else
            {
                result.ImpostoPisValor = tributacaoArgs.ImpostoPisValor;
                // An explicit PIS value back-computes the rate over the final base, including any
                // ICMS exclusion and other expenses.
                result.ImpostoPisPercentual = result.ImpostoBaseCalculoPis == 0 ? tributacaoArgs.ImpostoPisPercentual : (tributacaoArgs.ImpostoPisValor * 100) / result.ImpostoBaseCalculoPis;
            }


            // COFINS.
            if (tributacaoArgs.ImpostoCofinsPercentual == 0)
            {
                result.ImpostoBaseCalculoCofins = 0;
                // COFINS repeats the PIS logic step for step, using CstCofins for the helper
                // check. Keep the two blocks in step when changing either.
                if (PodePreencherBaseCalculoPisCofinsMonofasico(tributacaoArgs.NotaFiscalModelo, tributacaoArgs.CstCofins))
                {
                    result.ImpostoBaseCalculoCofins = (tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade) - result.ImpostoDescontosValor;
                }
            }
            else
            {
                result.ImpostoBaseCalculoCofins = (tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade) - result.ImpostoDescontosValor;

                if (tributacaoArgs.IsExcluirIcmsDaBaseCalculoPisCofins && result.ImpostoIcmsValor > 0 && result.ImpostoBaseCalculoIcms > 0)
                {
                    // The COFINS base gets the same ICMS exclusion and zero clamp as the PIS base,
                    // and under the same three conditions.
                    result.ImpostoBaseCalculoCofins -= result.ImpostoIcmsValor;

                    if (result.ImpostoBaseCalculoCofins < 0)
                        result.ImpostoBaseCalculoCofins = 0;
                }

                if (tributacaoArgs.IsSomaOutrasDespesasBaseCalculoEntrada)
                    result.ImpostoBaseCalculoCofins += result.ImpostoOutrasDespesasValor;
            }


            if (tributacaoArgs.ImpostoCofinsValor == 0)
            {
                result.ImpostoCofinsValor = (tributacaoArgs.ImpostoCofinsPercentual / 100) * result.ImpostoBaseCalculoCofins;
                result.ImpostoCofinsPercentual = tributacaoArgs.ImpostoCofinsPercentual;
            }
            else
            {
                result.ImpostoCofinsValor = tributacaoArgs.ImpostoCofinsValor;
                // An explicit COFINS value back-computes the rate over the final COFINS base, with
                // the caller's rate echoed when that base is zero.
                result.ImpostoCofinsPercentual = result.ImpostoBaseCalculoCofins == 0 ? tributacaoArgs.ImpostoCofinsPercentual : (tributacaoArgs.ImpostoCofinsValor * 100) / result.ImpostoBaseCalculoCofins;
            }

            // Destaque do cálculo dos impostos.
            precoCompraLiquido = (tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade) - result.ImpostoDescontosValor;
            
            // PrecoCusto is built in this order: gross minus discount; plus freight and other
            // expenses (insurance is not included); plus ST, the caller's ImpostoFcpStValor and
            // IPI; plus the three invoicing amounts; minus relieved ICMS. Gross 300, freight 10,
            // other 5, ST 20 and IPI 30 give 365.
            result.PrecoCusto = precoCompraLiquido;
            result.PrecoCusto += result.ImpostoFreteValor + result.ImpostoOutrasDespesasValor;
            result.PrecoCusto += result.ImpostoIcmsStValor;
            result.PrecoCusto += tributacaoArgs.ImpostoFcpStValor;
            result.PrecoCusto += result.ImpostoIpiValor;
            result.PrecoCusto += tributacaoArgs.ImpostoFreteFaturamentoValor;
            result.PrecoCusto += tributacaoArgs.ImpostoImpostosFaturamentoValor;
            result.PrecoCusto += tributacaoArgs.ImpostoOutrosFaturamentoValor;
            result.PrecoCusto -= result.ImpostoIcmsDesoneradoValor;

            // The effective purchase price is snapshotted and rounded to cents before ICMS, PIS
            // and COFINS are taken out under the regime rules below.
            result.PrecoEfetivoDeCompra = MathUtils.Round(result.PrecoCusto, 2);

            // Under lucro presumido or lucro real, the line's ICMS is removed from the cost.
            // RegimeFiscal is compared as a double, so the enum is cast. Any other regime,
            // including Simples Nacional, leaves ICMS in the cost.
            if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.LUCRO_PRESUMIDO || tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.LUCRO_REAL)
            {
                result.PrecoCusto -= result.ImpostoIcmsValor;
            }

            // Only lucro real also removes PIS and COFINS. Under lucro presumido with ICMS of 54,
            // a cost of 365 becomes 311.
            if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.LUCRO_REAL)
            {
                result.PrecoCusto -= result.ImpostoPisValor;
                result.PrecoCusto -= result.ImpostoCofinsValor;
            }

            #endregion

            #region Valor de Equilíbrio Fiscal

            // Rounding PrecoCusto here makes all four price formulas and every profit figure below
            // start from the same cent value.
            result.PrecoCusto = MathUtils.Round(result.PrecoCusto, 2);

            // Each price formula solves P × (percentage / 100) = cost. The percentage starts at
            // 100 and loses one term per tax or expense share.
            decimal precoEquilibrioFiscalPercentual = 100;

            // ICMS Percentual de Preço - Calcula o valor da redução.
            precoEquilibrioFiscalPercentual -= (tributacaoArgs.PrecoIcmsPercentual - (tributacaoArgs.PrecoIcmsPercentual * (tributacaoArgs.PrecoReducaoIcmsPercentual / 100)));
            // IPI.
            precoEquilibrioFiscalPercentual -= tributacaoArgs.PrecoIpiPercentual;
            // Imposto de Renda.
            precoEquilibrioFiscalPercentual -= tributacaoArgs.PrecoImpostoRendaPercentual;
            // Csll.
            precoEquilibrioFiscalPercentual -= tributacaoArgs.PrecoCsllPercentual;
            // Cpp.
            precoEquilibrioFiscalPercentual -= tributacaoArgs.PrecoCppPercentual;

            // PIS and COFINS are deducted only under lucro real, and the Simples rate only under
            // Simples Nacional. Lucro presumido deducts neither.
            if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.LUCRO_REAL)
            {
                // PIS.
                precoEquilibrioFiscalPercentual -= tributacaoArgs.PrecoPisPercentual;
                // COFINS.
                precoEquilibrioFiscalPercentual -= tributacaoArgs.PrecoCofinsPercentual;
            }
            else if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                // SIMPLES NACIONAL.
                precoEquilibrioFiscalPercentual -= tributacaoArgs.PrecoAliquotaSimples;
            }

            // A cost of 311 with 75% remaining gives 311 × 100 / 75 = 414.67 after rounding. This
            // percentage is not floored like the wholesale and retail ones, so a total of exactly
            // 0 makes the decimal division throw DivideByZeroException, and a negative total gives
            // a negative price.
            result.PrecoEquilibrioFiscal = (result.PrecoCusto * 100) / precoEquilibrioFiscalPercentual;
            result.PrecoEquilibrioFiscal = MathUtils.Round(result.PrecoEquilibrioFiscal, 2);

            #endregion

            #region Valor de Equilíbrio

            // This break-even price leaves IPI out of the deductions and adds the operating cost
            // and commission shares. Those three terms are the only differences from the fiscal
            // break-even above.
            decimal precoEquilibrioPercentual = 100;

            // ICMS Percentual de Preço - Calcula o valor da redução.
            precoEquilibrioPercentual -= (tributacaoArgs.PrecoIcmsPercentual - (tributacaoArgs.PrecoIcmsPercentual * (tributacaoArgs.PrecoReducaoIcmsPercentual / 100)));
            // Imposto de Renda.
            precoEquilibrioPercentual -= tributacaoArgs.PrecoImpostoRendaPercentual;
            // Csll.
            precoEquilibrioPercentual -= tributacaoArgs.PrecoCsllPercentual;
            // Cpp.
            precoEquilibrioPercentual -= tributacaoArgs.PrecoCppPercentual;
            // Custo Funcional.
            precoEquilibrioPercentual -= tributacaoArgs.PrecoCustoFuncionalPercentual;
            // Comissão.
            precoEquilibrioPercentual -= tributacaoArgs.PrecoComissaoPercentual;

            // The regime terms match the fiscal break-even, so lucro presumido again deducts
            // neither PIS/COFINS nor the Simples rate.
            if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.LUCRO_REAL)
            {
                // PIS.
                precoEquilibrioPercentual -= tributacaoArgs.PrecoPisPercentual;
                // COFINS.
                precoEquilibrioPercentual -= tributacaoArgs.PrecoCofinsPercentual;
            }
            else if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                // SIMPLES NACIONAL.
                precoEquilibrioPercentual -= tributacaoArgs.PrecoAliquotaSimples;
            }

            // Same division, and the same behaviour on a zero or negative total, as the fiscal
            // break-even.
            result.PrecoEquilibrio = (result.PrecoCusto * 100) / precoEquilibrioPercentual;
            result.PrecoEquilibrio = MathUtils.Round(result.PrecoEquilibrio, 2);

            #endregion

            #region Valor de Atacado

            // The wholesale price uses the break-even deductions plus the wholesale profit margin.
            // That margin is the only extra term.
            decimal precoAtacadoPercentual = 100;

            // ICMS Percentual de Preço - Calcula o valor da redução.
            precoAtacadoPercentual -= (tributacaoArgs.PrecoIcmsPercentual - (tributacaoArgs.PrecoIcmsPercentual * (tributacaoArgs.PrecoReducaoIcmsPercentual / 100)));
            // Imposto de Renda.
            precoAtacadoPercentual -= tributacaoArgs.PrecoImpostoRendaPercentual;
            // Csll.
            precoAtacadoPercentual -= tributacaoArgs.PrecoCsllPercentual;
            // Cpp.
            precoAtacadoPercentual -= tributacaoArgs.PrecoCppPercentual;
            // Custo Funcional.
            precoAtacadoPercentual -= tributacaoArgs.PrecoCustoFuncionalPercentual;
            // Comissão.
            precoAtacadoPercentual -= tributacaoArgs.PrecoComissaoPercentual;
            // Lucro.
            precoAtacadoPercentual -= tributacaoArgs.PrecoLucroAtacadoPercentual;

            // The regime terms match the other formulas. Keep the four blocks aligned when adding
            // or removing a tax share.
            if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.LUCRO_REAL)
            {
                // PIS.
                precoAtacadoPercentual -= tributacaoArgs.PrecoPisPercentual;
                // COFINS.
                precoAtacadoPercentual -= tributacaoArgs.PrecoCofinsPercentual;
            }
            else if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                // SIMPLES NACIONAL.
                precoAtacadoPercentual -= tributacaoArgs.PrecoAliquotaSimples;
            }

            // Se o percentual de lucro ficar negativo, redistribui os percentuais (evita prejuízo).
            if (precoAtacadoPercentual < 0)
            {
                // Recalcula os percentuais de acordo com os impostos e percentuais atuais.
                tributacaoArgs.PrecoLucroAtacadoPercentual += precoAtacadoPercentual;

                // Corrige o percentual negativo.
                precoAtacadoPercentual = 0.01M;

                // Redistribui o percentual de lucro.
                tributacaoArgs.PrecoLucroAtacadoPercentual -= precoAtacadoPercentual;
            }
            else if (precoAtacadoPercentual == 0)
            {
                // In both the negative and the zero case, the divisor becomes 0.01 and the
                // shortfall is charged to the caller's PrecoLucroAtacadoPercentual, which this
                // method mutates. A total of −5 with a 20% margin leaves the margin at 20 − 5 −
                // 0.01 = 14.99; the zero case leaves 20 − 0.01 = 19.99. With a divisor of 0.01,
                // the computed price becomes cost × 10,000.
                precoAtacadoPercentual = 0.01M;
                // Redistribui o percentual de lucro.
                tributacaoArgs.PrecoLucroAtacadoPercentual -= precoAtacadoPercentual;
            }

            // A suggested wholesale price replaces the formula entirely. The margin adjustment
            // above has still been applied to the caller's args.
            if (tributacaoArgs.PrecoAtacadoSugerido > 0)
            {
                result.PrecoAtacado = tributacaoArgs.PrecoAtacadoSugerido;
                result.PrecoVenda = MathUtils.Round(tributacaoArgs.PrecoAtacadoSugerido, Veltatec.Base.Utils.MathUtils.GetDecimalPlaces(tributacaoArgs.PrecoAtacadoSugerido));
            }
            else
            {
                // A cost of 311 with 60% remaining gives 311 × 100 / 60 = 518.33 after rounding.
                result.PrecoAtacado = (result.PrecoCusto * 100) / precoAtacadoPercentual;
                result.PrecoAtacado = MathUtils.Round(result.PrecoAtacado, 2);
            }

            #endregion

            #region Valor de Venda

            // The retail price uses the same deductions as wholesale, but with
            // PrecoLucroPercentual as the margin.
            decimal precoVendaPercentual = 100;

            // ICMS Percentual de Preço - Calcula o valor da redução.
            precoVendaPercentual -= (tributacaoArgs.PrecoIcmsPercentual - (tributacaoArgs.PrecoIcmsPercentual * (tributacaoArgs.PrecoReducaoIcmsPercentual / 100)));
            // Imposto de Renda.
            precoVendaPercentual -= tributacaoArgs.PrecoImpostoRendaPercentual;
            // Csll.
            precoVendaPercentual -= tributacaoArgs.PrecoCsllPercentual;
            // Cpp.
            precoVendaPercentual -= tributacaoArgs.PrecoCppPercentual;
            // Custo Funcional.
            precoVendaPercentual -= tributacaoArgs.PrecoCustoFuncionalPercentual;
            // Comissão.
            precoVendaPercentual -= tributacaoArgs.PrecoComissaoPercentual;
            // Lucro.
            precoVendaPercentual -= tributacaoArgs.PrecoLucroPercentual;

            // The regime terms are identical to the wholesale block.
            if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.LUCRO_REAL)
            {
                // PIS.
                precoVendaPercentual -= tributacaoArgs.PrecoPisPercentual;
                // COFINS.
                precoVendaPercentual -= tributacaoArgs.PrecoCofinsPercentual;
            }
            else if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                // SIMPLES NACIONAL.
                precoVendaPercentual -= tributacaoArgs.PrecoAliquotaSimples;
            }

            // Se o percentual de lucro ficar negativo, redistribui os percentuais (evita prejuízo).
            if (precoVendaPercentual < 0)
            {
                // Recalcula os percentuais de acordo com os impostos e percentuais atuais.
                tributacaoArgs.PrecoLucroPercentual += precoVendaPercentual;

                // Corrige o percentual negativo.
                precoVendaPercentual = 0.01M;

                // Redistribui o percentual de lucro.
                tributacaoArgs.PrecoLucroPercentual -= precoVendaPercentual;
            }
            else if (precoVendaPercentual == 0)
            {
                // The 0.01 floor and margin adjustment match wholesale but apply to
                // PrecoLucroPercentual. The markup check near the end reads this adjusted margin.
                precoVendaPercentual = 0.01M;
                // Redistribui o percentual de lucro.
                tributacaoArgs.PrecoLucroPercentual -= precoVendaPercentual;
            }

            // A suggested sale price skips the formula. It is rounded to the decimal count that
            // MathUtils.GetDecimalPlaces reports for it, instead of to two places as in the
            // formula branch.
            if (tributacaoArgs.PrecoVendaSugerido > 0)
            {
                result.PrecoVenda = tributacaoArgs.PrecoVendaSugerido;
                // Tratamento para pegar a casa de corte baseada no valor sugerido.
                result.PrecoVenda = MathUtils.Round(tributacaoArgs.PrecoVendaSugerido, Veltatec.Base.Utils.MathUtils.GetDecimalPlaces(tributacaoArgs.PrecoVendaSugerido));
            }
            else
            {
                // Computed retail prices are always rounded to cents.
                result.PrecoVenda = (result.PrecoCusto * 100) / precoVendaPercentual;
                result.PrecoVenda = MathUtils.Round(result.PrecoVenda, 2);
            }

            #endregion

            #region Custo dos Impostos

            // Frete.
            if (tributacaoArgs.PrecoFreteValor == 0m)
            {
                // The sale-side freight, other expenses, insurance and discount use the same
                // value-or-percentage rule as the purchase side, still over PrecoInicial ×
                // Quantidade. None of these is read again later in this method.
                result.PrecoFreteValor = ((tributacaoArgs.PrecoFretePercentual / 100) * tributacaoArgs.PrecoInicial) * tributacaoArgs.Quantidade;
                result.PrecoFretePercentual = tributacaoArgs.PrecoFretePercentual;
            }
            else
            {
                result.PrecoFreteValor = tributacaoArgs.PrecoFreteValor;
                result.PrecoFretePercentual = Veltatec.Base.Utils.MathUtils.DivZero(tributacaoArgs.PrecoFreteValor * 100, tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade, 100);
            }

            // Outras Despesas.
            if (tributacaoArgs.PrecoOutrasDespesasValor == 0m)
            {
                result.PrecoOutrasDespesasValor = ((tributacaoArgs.PrecoOutrasDespesasPercentual / 100) * tributacaoArgs.PrecoInicial) * tributacaoArgs.Quantidade;
                result.PrecoOutrasDespesasPercentual = tributacaoArgs.PrecoOutrasDespesasPercentual;
            }
            else
            {
                result.PrecoOutrasDespesasValor = tributacaoArgs.PrecoOutrasDespesasValor;
                result.PrecoOutrasDespesasPercentual = Veltatec.Base.Utils.MathUtils.DivZero(tributacaoArgs.PrecoOutrasDespesasValor * 100, tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade, 100);
            }

            // Seguro.
            if (tributacaoArgs.PrecoSeguroValor == 0m)
            {
                result.PrecoSeguroValor = ((tributacaoArgs.PrecoSeguroPercentual / 100) * tributacaoArgs.PrecoInicial) * tributacaoArgs.Quantidade;
                result.PrecoSeguroPercentual = tributacaoArgs.PrecoSeguroPercentual;
            }
            else
            {
                result.PrecoSeguroValor = tributacaoArgs.PrecoSeguroValor;
                result.PrecoSeguroPercentual = Veltatec.Base.Utils.MathUtils.DivZero(tributacaoArgs.PrecoSeguroValor * 100, tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade, 100);
            }

            // Descontos.
            if (tributacaoArgs.PrecoDescontosValor == 0m)
            {
                result.PrecoDescontosValor = ((tributacaoArgs.PrecoDescontosPercentual / 100) * tributacaoArgs.PrecoInicial) * tributacaoArgs.Quantidade;
                result.PrecoDescontosPercentual = tributacaoArgs.PrecoDescontosPercentual;
            }
            else
            {
                // An explicit sale discount is accepted only when the unit price is positive.
                // Otherwise the result's discount fields are left as constructed.
                if (tributacaoArgs.PrecoInicial > 0)
                {
                    result.PrecoDescontosValor = tributacaoArgs.PrecoDescontosValor;
                    result.PrecoDescontosPercentual = Veltatec.Base.Utils.MathUtils.DivZero(tributacaoArgs.PrecoDescontosValor * 100, tributacaoArgs.PrecoInicial * tributacaoArgs.Quantidade, 100);
                }
            }
            #endregion

            // From here on, the sale-side taxes are computed over the retail and wholesale prices
            // just fixed. The ICMS reduction value is the reduced part: 20% of a price of 500 is
            // 100.
            var precoVenda = result.PrecoVenda;
            result.PrecoReducaoIcmsValor = precoVenda * (tributacaoArgs.PrecoReducaoIcmsPercentual / 100);

            var precoAtacado = result.PrecoAtacado;
            // Wholesale uses the same ICMS reduction percentage as retail, applied to its own
            // price.
            result.PrecoReducaoIcmsAtacadoValor = precoAtacado * (tributacaoArgs.PrecoReducaoIcmsPercentual / 100);

            #region ICMS

            if (tributacaoArgs.PrecoBaseCalculoIcms == 0 && tributacaoArgs.PrecoIcmsPercentual > 0)
            {
                // When the caller gives no base and a rate exists, the base is price minus
                // reduction, for example 500 − 100 = 400. Otherwise the full price is used, not
                // the caller's base figure.
                result.PrecoBaseCalculoIcms = precoVenda - result.PrecoReducaoIcmsValor;
                result.PrecoBaseCalculoIcmsAtacado = precoAtacado - result.PrecoReducaoIcmsAtacadoValor;
            }
            else
            {
                result.PrecoBaseCalculoIcms = precoVenda;
                result.PrecoBaseCalculoIcmsAtacado = precoAtacado;
            }

            // A zero rate zeroes both bases, whichever branch ran above.
            if (tributacaoArgs.PrecoIcmsPercentual == 0)
            {
                result.PrecoBaseCalculoIcms = 0;
                result.PrecoBaseCalculoIcmsAtacado = 0;
            }

            int cstIcmsSuspensoes;
            // The CST is parsed as an integer, so a null or non-numeric code skips the check, and
            // a code with a leading zero such as "040" still matches 40.
            if (tributacaoArgs.PrecoCstIcms != null && int.TryParse(tributacaoArgs.PrecoCstIcms, out cstIcmsSuspensoes))
            {
                switch (cstIcmsSuspensoes)
                {
                    // 30 - Situação Tributária 30 (Isenta ou não tributada e com cobrança do ICMS por substituição tributária)
                    // 40 - Situação Tributária 40 (Suspenção)
                    // 41 - Situação Tributária 41 (Não tributada)
                    // 50 - Situação Tributária 50 (Suspenção)
                    // 60 - Situação Tributária 60 (ICMS ST Retido)
                    // 70 - Situação Tributária 70 (Redução de Base de Cálculo Icms e ICMS-ST)
                    case 30:
                    case 40:
                    case 41:
                    case 50:
                    case 60:
                    case 70:
                        // The listed CSTs zero both ICMS bases after the rate check, so these
                        // lines show no own ICMS on sale even when a rate is configured.
                        result.PrecoBaseCalculoIcms = 0;
                        result.PrecoBaseCalculoIcmsAtacado = 0;
                        break;
                }
            }

            // ICMS values follow from the final bases: 400 at 18% gives 72, and a zeroed base
            // gives 0.
            result.PrecoIcmsValor = result.PrecoBaseCalculoIcms * (tributacaoArgs.PrecoIcmsPercentual / 100);
            result.PrecoIcmsAtacadoValor = result.PrecoBaseCalculoIcmsAtacado * (tributacaoArgs.PrecoIcmsPercentual / 100);
            // ST reduction is taken over the retail price only. No ST figures are computed for
            // wholesale.
            result.PrecoReducaoIcmsStValor = precoVenda * (tributacaoArgs.PrecoReducaoIcmsStPercentual / 100);

            if (tributacaoArgs.PrecoBaseCalculoIcmsCreditoSt == 0 && tributacaoArgs.PrecoIcmsStPercentual > 0)
            {
                // The sale ST credit base is price minus ST reduction when the caller gave none
                // and an ST rate exists. Here the reduction is the removed part: 500 with 10%
                // gives 450.
                result.PrecoBaseCalculoIcmsCreditoSt = precoVenda - result.PrecoReducaoIcmsStValor;
            }
            else
            {
                result.PrecoBaseCalculoIcmsCreditoSt = tributacaoArgs.PrecoBaseCalculoIcmsCreditoSt;
            }

            // The credit is the credit base times the ST credit rate, unrounded: 450 at 12% gives
            // 54.
            result.PrecoCreditoIcmsStValor = result.PrecoBaseCalculoIcmsCreditoSt * (tributacaoArgs.PrecoIcmsCreditoStPercentual / 100);

            result.PrecoDescricaoIcms = string.Format(
                "Cálculo ICMS:<br /><br />BaseIcms = PreçoCompraLiquido - ReduçãoICMS<br />BaseIcms = {0:0.00} - {1:0.00} = {2:0.00}<br /><br />Icms = BaseIcms * AliquotaIcms<br />Icms = {2:0.00} * {3:0.00}(%) = {4:0.00}",
                precoVenda, result.PrecoReducaoIcmsValor, result.PrecoBaseCalculoIcms, tributacaoArgs.PrecoIcmsPercentual, result.PrecoIcmsValor);

            #endregion

            #region Substituição Tributária

            // ICMS-ST ultiliza como base de cálculo do ICMS-ST o ICMS calculado.
            result.PrecoBaseCalculoIcmsSt = 0;
            // Resetting base and MVA makes the case with neither MVA nor pauta yield an ST base of
            // zero, so the ST value becomes minus the credit.
            result.PrecoMvaStValor = 0;
            result.PrecoDescricaoIcmsSt = "Cálculo ICMS ST:";

            if (tributacaoArgs.PrecoMvaStPercentual > 0)
            {
                // Unlike the purchase side, the MVA is added with no further reduction: a credit
                // base of 450 with 40% MVA adds 180, giving an ST base of 630 unless the caller
                // supplied a non-zero ST base.
                result.PrecoMvaStValor = result.PrecoBaseCalculoIcmsCreditoSt * (tributacaoArgs.PrecoMvaStPercentual / 100);

                if (tributacaoArgs.PrecoBaseCalculoIcmsSt == 0)
                    result.PrecoBaseCalculoIcmsSt = result.PrecoBaseCalculoIcmsCreditoSt + result.PrecoMvaStValor;
                else
                    result.PrecoBaseCalculoIcmsSt = tributacaoArgs.PrecoBaseCalculoIcmsSt;

                result.PrecoDescricaoIcmsSt += string.Format("<br /><br />BaseIcmsSt = BaseIcmsCreditoSt + MVA<br />BaseIcmsSt = {0:0.00} + {1:0.00}({2:0.00}(%)) = {3:0.00}"
                    , result.PrecoBaseCalculoIcms, result.PrecoMvaStValor, tributacaoArgs.PrecoMvaStPercentual, result.PrecoBaseCalculoIcmsSt);
            }

            else if (tributacaoArgs.PrecoPautaValor > 0)
            {
                // The pauta becomes the ST base only when the caller gave no ST base. The credit
                // base is left as it was.
                if (tributacaoArgs.PrecoBaseCalculoIcmsSt == 0)
                    result.PrecoBaseCalculoIcmsSt = tributacaoArgs.PrecoPautaValor;
                else
                    result.PrecoBaseCalculoIcmsSt = tributacaoArgs.PrecoBaseCalculoIcmsSt;

                result.PrecoDescricaoIcmsSt += string.Format("<br /><br />BaseIcmsSt = Pauta<br />BaseIcmsSt = {0:0.00}", tributacaoArgs.PrecoPautaValor);
            }

            // The sale ST value is neither rounded nor clamped, so a credit larger than the ST due
            // yields a negative PrecoIcmsStValor. In the example, 630 × 18% = 113.40 minus 54.00
            // gives 59.40.
            result.PrecoIcmsStValor = (result.PrecoBaseCalculoIcmsSt * (tributacaoArgs.PrecoIcmsStPercentual / 100)) - result.PrecoCreditoIcmsStValor;

            if (result.PrecoIcmsStValor > 0m)
            {
                result.PrecoDescricaoIcmsSt += string.Format("<br /><br />IcmsSt(R$) = (BaseIcmsSt * AliquotaIcmsSt) - CreditoIcmsSt<br />IcmsSt(R$) = ({0:0.00} * {1:0.00}(%)) - {3:0.00} = {2:0.00}"
                    , result.PrecoBaseCalculoIcmsSt, tributacaoArgs.PrecoIcmsStPercentual, result.PrecoIcmsStValor, result.PrecoCreditoIcmsStValor);
            }

            #endregion

            #region ISSQN

            if (tributacaoArgs.PrecoIssqnPercentual == 0)
            {
                result.PrecoBaseCalculoIssqn = 0;
            }
            else
            {
                // ISSQN on sale uses the retail price as base, and only when a rate exists. No
                // wholesale ISSQN is computed.
                result.PrecoBaseCalculoIssqn = result.PrecoVenda;
            }
            result.PrecoIssqnValor = (tributacaoArgs.PrecoIssqnPercentual / 100) * result.PrecoBaseCalculoIssqn;

            #endregion

            #region SIMPLES NACIONAL

            if (tributacaoArgs.PrecoAliquotaSimples == 0)
            {
                result.PrecoBaseCalculoSimples = 0;
            }
            else
            {
                // The Simples amount is computed for retail and wholesale from the same rate
                // regardless of RegimeFiscal. The regime only decides, further down, whether it is
                // subtracted from profit. A retail price of 518.33 at 6% gives 31.0998.
                result.PrecoBaseCalculoSimples = result.PrecoVenda;
            }
            result.PrecoSimplesValor = (tributacaoArgs.PrecoAliquotaSimples / 100) * result.PrecoBaseCalculoSimples;

            if (tributacaoArgs.PrecoAliquotaSimples == 0)
            {
                result.PrecoBaseCalculoSimplesAtacado = 0;
            }
            else
            {
                // The wholesale Simples base mirrors retail, using PrecoAtacado when the rate is
                // non-zero.
                result.PrecoBaseCalculoSimplesAtacado = result.PrecoAtacado;
            }
            result.PrecoSimplesAtacadoValor = (tributacaoArgs.PrecoAliquotaSimples / 100) * result.PrecoBaseCalculoSimplesAtacado;

            #endregion

            #region Estratégias

            // Custo funcional.
            result.CustoFuncionalValor = (tributacaoArgs.PrecoCustoFuncionalPercentual / 100) * result.PrecoVenda;

            // Comissão.
            result.ComissaoValor = (tributacaoArgs.PrecoComissaoPercentual / 100) * result.PrecoVenda;

            // Custo Funcional Atacado.
            result.CustoFuncionalAtacadoValor = (tributacaoArgs.PrecoCustoFuncionalPercentual / 100) * result.PrecoAtacado;

            // Comissão Atacado.
            result.ComissaoAtacadoValor = (tributacaoArgs.PrecoComissaoPercentual / 100) * result.PrecoAtacado;

            #endregion

            #region IPI

            // IR.
            result.ImpostoRendaValor = (tributacaoArgs.PrecoImpostoRendaPercentual / 100) * result.PrecoVenda;

            // CSLL.
            result.CsllValor = (tributacaoArgs.PrecoCsllPercentual / 100) * result.PrecoVenda;

            // CPP.
            result.CppValor = (tributacaoArgs.PrecoCppPercentual / 100) * result.PrecoVenda;

            // IR Atacado.
            result.ImpostoRendaAtacadoValor = (tributacaoArgs.PrecoImpostoRendaPercentual / 100) * result.PrecoAtacado;

            // CSLL Atacado.
            result.CsllAtacadoValor = (tributacaoArgs.PrecoCsllPercentual / 100) * result.PrecoAtacado;

            // CPP Atacado.
            result.CppAtacadoValor = (tributacaoArgs.PrecoCppPercentual / 100) * result.PrecoAtacado;

            // IPI on sale uses the retail price as base when a rate exists. It is not subtracted
            // from profit below.
            if (tributacaoArgs.PrecoIpiPercentual == 0)
            {
                result.PrecoBaseCalculoIpi = 0;
            }
            else
            {
                result.PrecoBaseCalculoIpi = result.PrecoVenda;
            }
            result.PrecoIpiValor = (tributacaoArgs.PrecoIpiPercentual / 100) * result.PrecoBaseCalculoIpi;

            #endregion

            #region P.I.S.

            if (tributacaoArgs.PrecoPisPercentual == 0)
            {
                result.PrecoBaseCalculoPis = 0;
                result.PrecoBaseCalculoPisAtacado = 0;
            }
            else
            {
                // PIS and COFINS on sale use the unreduced retail and wholesale prices as bases
                // whenever their rate is non-zero.
                result.PrecoBaseCalculoPis = result.PrecoVenda;
                result.PrecoBaseCalculoPisAtacado = result.PrecoAtacado;
            }
            result.PrecoPisValor = (tributacaoArgs.PrecoPisPercentual / 100) * result.PrecoBaseCalculoPis;
            // Wholesale PIS follows the wholesale base: 518.33 at 1.65% gives about 8.55,
            // unrounded.
            result.PrecoPisAtacadoValor = (tributacaoArgs.PrecoPisPercentual / 100) * result.PrecoBaseCalculoPisAtacado;

            #endregion

            #region COFINS

            if (tributacaoArgs.PrecoCofinsPercentual == 0)
            {
                result.PrecoBaseCalculoCofins = 0;
                result.PrecoBaseCalculoCofinsAtacado = 0;
            }
            else
            {
                result.PrecoBaseCalculoCofins = result.PrecoVenda;
                // The COFINS bases mirror the PIS ones, with the retail and wholesale prices taken
                // as they are.
                result.PrecoBaseCalculoCofinsAtacado = result.PrecoAtacado;
            }
            result.PrecoCofinsValor = (tributacaoArgs.PrecoCofinsPercentual / 100) * result.PrecoBaseCalculoCofins;
            result.PrecoCofinsAtacadoValor = (tributacaoArgs.PrecoCofinsPercentual / 100) * result.PrecoBaseCalculoCofinsAtacado;

            #endregion

            #region Outros cálculos

            // Lucro.
            result.LucroValor = result.PrecoVenda;
            // Profit is the retail price minus, in order, operating cost, commission, sale ICMS,
            // CPP, CSLL, income tax and PrecoCusto. IPI, ISSQN and ST are not subtracted.
            result.LucroValor -= result.CustoFuncionalValor;
            result.LucroValor -= result.ComissaoValor;
            result.LucroValor -= result.PrecoIcmsValor;
            result.LucroValor -= result.CppValor;
            result.LucroValor -= result.CsllValor;
            result.LucroValor -= result.ImpostoRendaValor;
            result.LucroValor -= result.PrecoCusto;

            // PIS and COFINS are then subtracted under lucro real, or the Simples amount under
            // Simples Nacional, using the same regime terms as the price formulas.
            if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.LUCRO_REAL)
            {
                result.LucroValor -= result.PrecoCofinsValor;
                result.LucroValor -= result.PrecoPisValor;
            }
            else if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                result.LucroValor -= result.PrecoSimplesValor;
            }

            // Profit is rounded to cents before the percentage below is derived from it.
            result.LucroValor = MathUtils.Round(result.LucroValor, 2);

            // The markup path replaces the retail price only when it is enabled, no sale price was
            // suggested and the profit margin is exactly zero; the margin is no longer zero if the
            // 0.01 floor above adjusted it. A cost of 311 with 30% markup gives 404.30. This runs
            // after LucroValor and the sale taxes, so those keep the formula price while the
            // ratios below use the markup price.
            if (tributacaoArgs.IsCalcularPrecoPorMarkUp && tributacaoArgs.PrecoVendaSugerido == 0 && tributacaoArgs.PrecoLucroPercentual == 0 && tributacaoArgs.PrecoMarkUpPercentual > 0)
            {
                result.PrecoVenda = MathUtils.Round(result.PrecoCusto + (result.PrecoCusto * (tributacaoArgs.PrecoMarkUpPercentual / 100)), 2);
            }

            if (result.PrecoVenda > 0)
            {
                // The profit percentage is taken over the final retail price. It is skipped when
                // that price is zero or negative, leaving the field as constructed.
                result.LucroPercentual = (result.LucroValor * 100) / result.PrecoVenda;

                if (result.PrecoCusto > 0)
                {
                    // MarkUp is measured over PrecoCusto and rounded to five places: a price of
                    // 404.30 over a cost of 311 gives 30.00000.
                    result.MarkUp = MathUtils.Round(((result.PrecoVenda - result.PrecoCusto) * 100) / result.PrecoCusto, 5);
                }

                if (tributacaoArgs.PrecoInicial > 0)
                {
                    // MarkUpPrecoCompra compares the retail price with the unit PrecoInicial
                    // instead of the cost, so freight, taxes and credits do not affect it.
                    result.MarkUpPrecoCompra = MathUtils.Round(((result.PrecoVenda - tributacaoArgs.PrecoInicial) * 100) / tributacaoArgs.PrecoInicial, 5);
                }
            }

            if (tributacaoArgs.PrecoInicial > 0)
            {
                // The absolute margins are filled whenever their reference value is positive, even
                // when the retail price is zero, in which case they come out negative.
                result.MarkUpPrecoCompraValor = result.PrecoVenda - tributacaoArgs.PrecoInicial;
            }

            if (result.PrecoCusto > 0)
            {
                result.MarkUpValor = result.PrecoVenda - result.PrecoCusto;
            }

            // Lucro atacado.
            result.LucroAtacadoValor = result.PrecoAtacado;
            // Wholesale profit repeats the retail deductions with the wholesale amounts, but
            // subtracts the same PrecoCusto.
            result.LucroAtacadoValor -= result.CustoFuncionalAtacadoValor;
            result.LucroAtacadoValor -= result.ComissaoAtacadoValor;
            result.LucroAtacadoValor -= result.PrecoIcmsAtacadoValor;
            result.LucroAtacadoValor -= result.CppAtacadoValor;
            result.LucroAtacadoValor -= result.CsllAtacadoValor;
            result.LucroAtacadoValor -= result.ImpostoRendaAtacadoValor;
            result.LucroAtacadoValor -= result.PrecoCusto;

            // The regime-dependent deductions match the retail profit block.
            if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.LUCRO_REAL)
            {
                result.LucroAtacadoValor -= result.PrecoCofinsAtacadoValor;
                result.LucroAtacadoValor -= result.PrecoPisAtacadoValor;
            }
            else if (tributacaoArgs.RegimeFiscal == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                result.LucroAtacadoValor -= result.PrecoSimplesAtacadoValor;
            }

            // Rounded to cents before the percentage is derived.
            result.LucroAtacadoValor = MathUtils.Round(result.LucroAtacadoValor, 2);

            if (result.PrecoAtacado > 0)
            {
                // A wholesale price of 518.33 with a profit of 103.67 gives about 20.0%.
                result.LucroAtacadoPercentual = (result.LucroAtacadoValor * 100) / result.PrecoAtacado;
            }
            else
            {
                // With no positive wholesale price, the percentage falls back to the caller's
                // wholesale margin, which may already carry the adjustment from the wholesale
                // floor above.
                result.LucroAtacadoPercentual = tributacaoArgs.PrecoLucroAtacadoPercentual;
            }

            #endregion

            return result;
        }

        /// <summary>
        /// Allows a PIS/COFINS base at zero rate only when IsCstPisCofinsMonofasico accepts the CST
        /// and IsNFCe rejects the model. Both checks are exact string comparisons.
        /// </summary>
        private static bool PodePreencherBaseCalculoPisCofinsMonofasico(string notaFiscalModelo, string cstPisCofins)
        {
            return IsCstPisCofinsMonofasico(cstPisCofins) && !IsNFCe(notaFiscalModelo);
        }

        private static bool IsNFCe(string notaFiscalModelo)
        {
            // Only the exact string "65" matches. Null or any other value returns false.
            return notaFiscalModelo == "65";
        }

        private static bool IsCstPisCofinsMonofasico(string cstPisCofins)
        {
            // Only the exact string "04" matches, so "4" or a padded code returns false.
            return cstPisCofins == "04";
        }
        
        /// <summary>
        /// Each read builds a fresh RegraTributariaVO and a new list of member-access lambdas over
        /// it. The rule loaders in this class pass this list to EntityUtils.GetEntityByCriteria as
        /// the field list for the load. Nested paths such as CfopEntrada.CfopParametros.Id also
        /// request fields of related entities.
        /// </summary>
        public static ICollection<Expression<Func<object>>> RegraTributariaExpressionList
        {
            get
            {
                var regraTributaria = new RegraTributariaVO(); //entidade que vamos utilizar o mapeamento de seus campos
                var expressions = ExpressionList.New(() => regraTributaria.Id // tem que ser a prop, e não a FK quando o cast for de double para int (não é precisão, é range... e Double pode dar estouro!).
                                                            ,() => regraTributaria.IdRegraTributariaDevolucao
                                                            ,() => regraTributaria.RegraTributariaNaoContribuinte.Id
                                                            ,() => regraTributaria.RegraTributariaSimplesNacional.Id
                                                            ,() => regraTributaria.CalreLiaRegraTributaria.Id
                                                            ,() => regraTributaria.ContaContabilEntrada.Id
                                                            ,() => regraTributaria.ContaContabilSaida.Id
                                                            ,() => regraTributaria.AliquotaCofinsEntrada
                                                            ,() => regraTributaria.AliquotaCofinsSaida
                                                            ,() => regraTributaria.AliquotaCofinsSaidaFora
                                                            ,() => regraTributaria.AliquotaSimplesNacionalSaida
                                                            ,() => regraTributaria.AliquotaImpostoRendaSaida
                                                            ,() => regraTributaria.AliquotaCsllSaida
                                                            ,() => regraTributaria.AliquotaCppSaida
                                                            ,() => regraTributaria.AliquotaIcmsEcfSaida
                                                            ,() => regraTributaria.AliquotaIcmsEntrada
                                                            ,() => regraTributaria.AliquotaIcmsSaida
                                                            ,() => regraTributaria.AliquotaIcmsSaidaFora
                                                            ,() => regraTributaria.AliquotaIcmsStCreditoEntrada
                                                            ,() => regraTributaria.AliquotaIcmsStCreditoSaida
                                                            ,() => regraTributaria.AliquotaIcmsStCreditoSaidaFora
                                                            ,() => regraTributaria.AliquotaIcmsStEntrada
                                                            ,() => regraTributaria.AliquotaIcmsStSaida
                                                            ,() => regraTributaria.AliquotaIcmsStSaidaFora
                                                            ,() => regraTributaria.AliquotaIpiEntrada
                                                            ,() => regraTributaria.AliquotaIpiSaida
                                                            ,() => regraTributaria.AliquotaIpiSaidaFora
                                                            ,() => regraTributaria.AliquotaPisEntrada
                                                            ,() => regraTributaria.AliquotaPisSaida
                                                            ,() => regraTributaria.AliquotaPisSaidaFora
                                                            ,() => regraTributaria.AliquotaReducaoIcmsEntrada
                                                            ,() => regraTributaria.AliquotaReducaoIcmsSaida
                                                            ,() => regraTributaria.AliquotaReducaoIcmsSaidaFora
                                                            ,() => regraTributaria.AliquotaReducaoIcmsStEntrada
                                                            ,() => regraTributaria.AliquotaReducaoIcmsStSaida
                                                            ,() => regraTributaria.AliquotaReducaoIcmsStSaidaFora
                                                            ,() => regraTributaria.CfopEntrada.Id
                                                            ,() => regraTributaria.CfopEntrada.Descricao
                                                            ,() => regraTributaria.CfopEntrada.IsEntrada
                                                            ,() => regraTributaria.CfopEntrada.IsBonificacao
                                                            ,() => regraTributaria.CfopEntrada.IsDevolucao
                                                            ,() => regraTributaria.CfopEntrada.IsTransferencia
                                                            ,() => regraTributaria.CfopEntrada.IsForaUF
                                                            ,() => regraTributaria.CfopEntrada.IsCombustivel
                                                            ,() => regraTributaria.CfopEntrada.IsServicoEnergiaEletrica
                                                            ,() => regraTributaria.CfopEntrada.IsServicoComunicacao
                                                            ,() => regraTributaria.CfopEntrada.IsTransporte
                                                            ,() => regraTributaria.CfopEntrada.IsImobilizado
                                                            ,() => regraTributaria.CfopEntrada.IsConsumo
                                                            ,() => regraTributaria.CfopEntrada.IsComodato
                                                            ,() => regraTributaria.CfopEntrada.IsExterior
                                                            ,() => regraTributaria.CfopEntrada.IsCategoria
                                                            ,() => regraTributaria.CfopEntrada.IsReferenciado
                                                            ,() => regraTributaria.CfopEntrada.IsVendaEntregaFutura
                                                            ,() => regraTributaria.CfopEntrada.IsVendaRetirada
                                                            ,() => regraTributaria.CfopEntrada.IsSemPagamento
                                                            ,() => regraTributaria.CfopEntrada.CfopParametros.Id
                                                            ,() => regraTributaria.CfopEntradaFora.Id
                                                            ,() => regraTributaria.CfopEntradaFora.Descricao
                                                            ,() => regraTributaria.CfopEntradaFora.IsEntrada
                                                            ,() => regraTributaria.CfopEntradaFora.IsBonificacao
                                                            ,() => regraTributaria.CfopEntradaFora.IsDevolucao
                                                            ,() => regraTributaria.CfopEntradaFora.IsTransferencia
                                                            ,() => regraTributaria.CfopEntradaFora.IsForaUF
                                                            ,() => regraTributaria.CfopEntradaFora.IsCombustivel
                                                            ,() => regraTributaria.CfopEntradaFora.IsServicoEnergiaEletrica
                                                            ,() => regraTributaria.CfopEntradaFora.IsServicoComunicacao
                                                            ,() => regraTributaria.CfopEntradaFora.IsTransporte
                                                            ,() => regraTributaria.CfopEntradaFora.IsImobilizado
                                                            ,() => regraTributaria.CfopEntradaFora.IsConsumo
                                                            ,() => regraTributaria.CfopEntradaFora.IsComodato
                                                            ,() => regraTributaria.CfopEntradaFora.IsExterior
                                                            ,() => regraTributaria.CfopEntradaFora.IsCategoria
                                                            ,() => regraTributaria.CfopEntradaFora.IsReferenciado
                                                            ,() => regraTributaria.CfopEntradaFora.IsVendaEntregaFutura
                                                            ,() => regraTributaria.CfopEntradaFora.IsVendaRetirada
                                                            ,() => regraTributaria.CfopEntradaFora.IsSemPagamento
                                                            ,() => regraTributaria.CfopEntradaFora.CfopParametros.Id
                                                            ,() => regraTributaria.CfopSaida.Id
                                                            ,() => regraTributaria.CfopSaida.Descricao
                                                            ,() => regraTributaria.CfopSaida.IsEntrada
                                                            ,() => regraTributaria.CfopSaida.IsBonificacao
                                                            ,() => regraTributaria.CfopSaida.IsDevolucao
                                                            ,() => regraTributaria.CfopSaida.IsTransferencia
                                                            ,() => regraTributaria.CfopSaida.IsForaUF
                                                            ,() => regraTributaria.CfopSaida.IsCombustivel
                                                            ,() => regraTributaria.CfopSaida.IsServicoEnergiaEletrica
                                                            ,() => regraTributaria.CfopSaida.IsServicoComunicacao
                                                            ,() => regraTributaria.CfopSaida.IsTransporte
                                                            ,() => regraTributaria.CfopSaida.IsImobilizado
                                                            ,() => regraTributaria.CfopSaida.IsConsumo
                                                            ,() => regraTributaria.CfopSaida.IsComodato
                                                            ,() => regraTributaria.CfopSaida.IsExterior
                                                            ,() => regraTributaria.CfopSaida.IsCategoria
                                                            ,() => regraTributaria.CfopSaida.IsReferenciado
                                                            ,() => regraTributaria.CfopSaida.IsVendaEntregaFutura
                                                            ,() => regraTributaria.CfopSaida.IsVendaRetirada
                                                            ,() => regraTributaria.CfopSaida.IsSemPagamento
                                                            ,() => regraTributaria.CfopSaida.CfopParametros.Id
                                                            ,() => regraTributaria.CfopSaidaFora.Id
                                                            ,() => regraTributaria.CfopSaidaFora.Descricao
                                                            ,() => regraTributaria.CfopSaidaFora.IsEntrada
                                                            ,() => regraTributaria.CfopSaidaFora.IsBonificacao
                                                            ,() => regraTributaria.CfopSaidaFora.IsDevolucao
                                                            ,() => regraTributaria.CfopSaidaFora.IsTransferencia
                                                            ,() => regraTributaria.CfopSaidaFora.IsForaUF
                                                            ,() => regraTributaria.CfopSaidaFora.IsCombustivel
                                                            ,() => regraTributaria.CfopSaidaFora.IsServicoEnergiaEletrica
                                                            ,() => regraTributaria.CfopSaidaFora.IsServicoComunicacao
                                                            ,() => regraTributaria.CfopSaidaFora.IsTransporte
                                                            ,() => regraTributaria.CfopSaidaFora.IsImobilizado
                                                            ,() => regraTributaria.CfopSaidaFora.IsConsumo
                                                            ,() => regraTributaria.CfopSaidaFora.IsComodato
                                                            ,() => regraTributaria.CfopSaidaFora.IsExterior
                                                            ,() => regraTributaria.CfopSaidaFora.IsCategoria
                                                            ,() => regraTributaria.CfopSaidaFora.IsReferenciado
                                                            ,() => regraTributaria.CfopSaidaFora.IsVendaEntregaFutura
                                                            ,() => regraTributaria.CfopSaidaFora.IsVendaRetirada
                                                            ,() => regraTributaria.CfopSaidaFora.IsSemPagamento
                                                            ,() => regraTributaria.CfopSaidaFora.CfopParametros.Id
                                                            ,() => regraTributaria.CstCofinsEntrada.Id
                                                            ,() => regraTributaria.CstCofinsEntrada.Descricao
                                                            ,() => regraTributaria.CstCofinsSaida.Id
                                                            ,() => regraTributaria.CstCofinsSaida.Descricao
                                                            ,() => regraTributaria.CstCofinsSaidaFora.Id
                                                            ,() => regraTributaria.CstCofinsSaidaFora.Descricao
                                                            ,() => regraTributaria.CstIcmsEntrada.Id
                                                            ,() => regraTributaria.CstIcmsEntrada.Descricao
                                                            ,() => regraTributaria.CstIcmsSaida.Id
                                                            ,() => regraTributaria.CstIcmsSaida.Descricao
                                                            ,() => regraTributaria.CstIcmsSaidaFora.Id
                                                            ,() => regraTributaria.CstIcmsSaidaFora.Descricao
                                                            ,() => regraTributaria.CstIpiEntrada.Id
                                                            ,() => regraTributaria.CstIpiEntrada.Descricao
                                                            ,() => regraTributaria.CstIpiSaida.Id
                                                            ,() => regraTributaria.CstIpiSaida.Descricao
                                                            ,() => regraTributaria.CstIpiSaidaFora.Id
                                                            ,() => regraTributaria.CstIpiSaidaFora.Descricao
                                                            ,() => regraTributaria.CstPisEntrada.Id
                                                            ,() => regraTributaria.CstPisEntrada.Descricao
                                                            ,() => regraTributaria.CstPisSaida.Id
                                                            ,() => regraTributaria.CstPisSaida.Descricao
                                                            ,() => regraTributaria.CstPisSaidaFora.Id
                                                            ,() => regraTributaria.CstPisSaidaFora.Descricao
                                                            ,() => regraTributaria.DataUltimaAlteracao
                                                            ,() => regraTributaria.Descricao
                                                            ,() => regraTributaria.Empresa.Id
                                                            ,() => regraTributaria.IsUsarIcmsNotaEntrada
                                                            ,() => regraTributaria.IsUsarIcmsStNotaEntrada
                                                            ,() => regraTributaria.IsImportarIpiNotaEntrada
                                                            ,() => regraTributaria.IsSomaIpiOutrasDespesasEntrada
                                                            ,() => regraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada
                                                            ,() => regraTributaria.IsUsarStComoOutrasDespesasEntrada
                                                            ,() => regraTributaria.ModalidadeStEntrada
                                                            ,() => regraTributaria.ModalidadeStSaida
                                                            ,() => regraTributaria.ModalidadeStSaidaFora
                                                            ,() => regraTributaria.MvaEntrada
                                                            ,() => regraTributaria.MvaSaida
                                                            ,() => regraTributaria.MvaSaidaFora
                                                            ,() => regraTributaria.PautaEntrada
                                                            ,() => regraTributaria.PautaSaida
                                                            ,() => regraTributaria.PautaSaidaFora
                                                            ,() => regraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida
                                                            ,() => regraTributaria.ClassificacaoTributariaIbs.Id
                                                            ,() => regraTributaria.ClassificacaoTributariaIbs.CstIbsCbs.Id
                                                            ,() => regraTributaria.AliquotaIbsUf
                                                            ,() => regraTributaria.AliquotaIbsMun
                                                            ,() => regraTributaria.ReducaoIbs
                                                            ,() => regraTributaria.ReducaoBaseCalculoIbs
                                                            ,() => regraTributaria.ClassificacaoTributariaCbs.Id
                                                            ,() => regraTributaria.ClassificacaoTributariaCbs.CstIbsCbs.Id
                                                            ,() => regraTributaria.AliquotaCbs
                                                            ,() => regraTributaria.ReducaoCbs
                                                            ,() => regraTributaria.ReducaoBaseCalculoCbs
                                                            );
                return expressions;
            }
        }
           

        /// <summary>
        /// Applies only a markup. No taxes, costs or profit are computed, and only PrecoVenda and
        /// MarkUp are set on the result.
        /// </summary>
        public static TributacaoResult CalcularValoresSimples(TributacaoArgs tributacaoArgs)
        {
            // Resultado.
            var result = new TributacaoResult();

            // A zero purchase price returns at once with PrecoVenda of zero, so a suggested sale
            // price is ignored in that case.
            if (tributacaoArgs.PrecoInicial == 0)
            {
                result.PrecoVenda = 0;
                return result;
            }

            #region Impostos da Compra

            // Without a suggestion, the price is purchase price plus markup, rounded to cents: 50
            // at 20% gives 60.00, and MarkUp is left unset.
            if (tributacaoArgs.PrecoVendaSugerido > 0)
            {
                // Não calculamos a venda se o usuário informou manualmente uma venda, apenas calculamos o markup.
                result.PrecoVenda = tributacaoArgs.PrecoVendaSugerido;

                // Compara a venda com a compra para obter o markup.
                if (tributacaoArgs.PrecoInicial > 0)
                {
                    // The markup of a suggested price over the purchase price is rounded to two
                    // places here, not five as in CalcularValores: 60 over 50 gives 20.00. A
                    // negative purchase price skips it.
                    result.MarkUp = MathUtils.Round(((result.PrecoVenda - tributacaoArgs.PrecoInicial) * 100) / tributacaoArgs.PrecoInicial, 2);
                }
            }
            else
            {
                // Calcula a venda através do markup.
                result.PrecoVenda = MathUtils.Round((tributacaoArgs.PrecoMarkUpPercentual / 100) * tributacaoArgs.PrecoInicial + tributacaoArgs.PrecoInicial, 2);
            }

            #endregion

            return result;
        }

        /// <summary>
        /// Captura a regra tributária correta para NF de compra não fiscal.
        /// </summary>
        public static RegraTributariaVO GetRegraTributariaCorretaCompraNaoFiscalTranferencia(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem, CompraNaoFiscalVO compraNaoFiscal)
        {
            // Sempre pega a regra tributária da embalagem.
            var idRegraTributariaCorreta = produtoEmbalagem.RegraTributaria.Id;

            // The package's rule id is the default. The entry type's own rule replaces it when it
            // has an id, and the package's transfer rule replaces both when the entry type is
            // linked to a stock-exit type. produtoEmbalagem.RegraTributaria must be non-null, and
            // an id that ends up null makes .Value throw InvalidOperationException.
            if (compraNaoFiscal.TipoEntrada != null)
            {
                // The null-conditional treats a missing rule on the entry type the same as a rule
                // without an id.
                if (compraNaoFiscal.TipoEntrada.RegraTributaria?.Id.HasValue == true)
                {
                    idRegraTributariaCorreta = compraNaoFiscal.TipoEntrada.RegraTributaria.Id;
                }

                if (compraNaoFiscal.TipoEntrada.TipoSaidaDiversaEstoque != null && produtoEmbalagem.RegraTributaria.IdRegraTributariaTransferencia.HasValue)
                {
                    // This is checked after the entry type's rule, so the transfer rule wins when
                    // both apply.
                    idRegraTributariaCorreta = produtoEmbalagem.RegraTributaria.IdRegraTributariaTransferencia;
                }
            }

            var regraTributariaCorreta = new RegraTributariaVO();
            // The empty RegraTributariaVO is the load target. The resolved id is the only filter,
            // and every field from RegraTributariaExpressionList is requested.
            regraTributariaCorreta = EntityUtils.GetEntityByCriteria(em, regraTributariaCorreta, RegraTributariaExpressionList, DetachedCriteria.New(() => regraTributariaCorreta.Id == idRegraTributariaCorreta.Value));

            return regraTributariaCorreta;
        }

        /// <summary>
        /// Captura a regra tributária correta para NF de saída de estoque.
        /// </summary>
        public static RegraTributariaVO GetRegraTributariaCorretaSaidaDiversaEstoqueTransferencia(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem, SaidaDiversaEstoqueVO saidaDiversaEstoque)
        {
            // Sempre pega a regra tributária da embalagem.
            var idRegraTributariaCorreta = produtoEmbalagem.RegraTributaria.Id;

            // Mirrors the non-fiscal purchase lookup: the exit type's rule over the package's
            // rule, and the package's transfer rule over both when the exit type is linked to a
            // stock-entry type.
            if (saidaDiversaEstoque.TipoSaida != null)
            {
                if (saidaDiversaEstoque.TipoSaida.RegraTributaria?.Id.HasValue == true)
                {
                    idRegraTributariaCorreta = saidaDiversaEstoque.TipoSaida.RegraTributaria.Id;
                }

                if (saidaDiversaEstoque.TipoSaida.TipoEntradaDiversaEstoque != null && produtoEmbalagem.RegraTributaria.IdRegraTributariaTransferencia.HasValue)
                {
                    // Checked last, so the transfer rule takes precedence over the exit type's
                    // rule.
                    idRegraTributariaCorreta = produtoEmbalagem.RegraTributaria.IdRegraTributariaTransferencia;
                }
            }

            var regraTributariaCorreta = new RegraTributariaVO();
            // Same full-field load by the resolved id as in the purchase lookup.
            regraTributariaCorreta = EntityUtils.GetEntityByCriteria(em, regraTributariaCorreta, RegraTributariaExpressionList, DetachedCriteria.New(() => regraTributariaCorreta.Id == idRegraTributariaCorreta.Value));

            return regraTributariaCorreta;
        }

        /// <summary>
        /// Captura a regra tributária correta para a embalagem.
        /// </summary>
        public static RegraTributariaVO GetRegraTributariaCorretaImportacaoNFeFornecedor(EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem, EfdCfopVO cfop, PessoaVO destinatarioPessoa)
        {
            // Opens its own entity manager, disposed when the call returns, for callers that have
            // none.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                return GetRegraTributariaCorretaImportacaoNFeFornecedor(em, empresa, produtoEmbalagem, cfop, destinatarioPessoa);
            }
        }

        /// <summary>
        /// Captura a regra tributária correta para a embalagem.
        /// </summary>
        public static RegraTributariaVO GetRegraTributariaCorretaImportacaoNFeFornecedor(IEntityManager em, EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem, EfdCfopVO cfop, PessoaVO destinatarioPessoa)
        {   
            // Primeiro gera a nota e na tela de Gerenciar nota de recebimento (grid que lista os itens) cai na situação em que o campo da operação fica em branco.
            // Feito à alteração que verifica o campo operação ao carregar a lista, definido que pessoa destinatária (empresa) fica como isenta.
            if (destinatarioPessoa != null && destinatarioPessoa.IndicadorIe == default(PessoaIndicadorIeEnum))
            {
                // Mutates the caller's PessoaVO: an unset IndicadorIe becomes Isento, so the rule
                // chain compares Isento rather than the default value.
                destinatarioPessoa.IndicadorIe = PessoaIndicadorIeEnum.Isento;
            }

            // Ignora o calreLia, pois a importação não deve setar a regra do calreLia, caso a EF tenha o módulo e a embalagem tenha regra calreLia.
            return GetRegraTributariaCorreta(em, empresa, produtoEmbalagem, cfop, destinatarioPessoa, true);
        }

        /// <summary>
        /// Captura a regra tributária correta para a embalagem.
        /// </summary>
        public static RegraTributariaVO GetRegraTributariaCorreta(EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem, EfdCfopVO cfop)
        {
            // Passes a null recipient, which the rule chain treats as NaoContribuinte.
            return GetRegraTributariaCorreta(empresa, produtoEmbalagem, cfop, null);
        }

        /// <summary>
        /// Captura a regra tributária correta para a embalagem considerando o cfop.
        /// </summary>
        public static RegraTributariaVO GetRegraTributariaCorreta(EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem, EfdCfopVO cfop, PessoaVO destinatarioPessoa, bool isIgnorarCalreLia = false)
        {
            // Opens its own entity manager for the call, disposed on return.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                return GetRegraTributariaCorreta(em, empresa, produtoEmbalagem, cfop, destinatarioPessoa, isIgnorarCalreLia);
            }
        }

        /// <summary>
        /// Captura a regra tributária correta para a embalagem considerando o cfop.
        /// </summary>
        public static RegraTributariaVO GetRegraTributariaCorreta(IEntityManager em, EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem, EfdCfopVO cfop, PessoaVO destinatarioPessoa, bool isIgnorarCalreLia = false)
        {   
            // Sempre pega a da embalagem.
            var regraTributariaCorreta = new RegraTributariaVO();
            regraTributariaCorreta = produtoEmbalagem.RegraTributaria;

            // A package without a rule fails with TributacaoException before any query runs.
            if (regraTributariaCorreta == null)
            {
                throw new TributacaoException($"A embalagem {produtoEmbalagem.Id:0} não possui regra tributária cadastrada.");
            }
            
             // Verifica se a empresa tem o calreLia e a embalagem tem regra calreLia.
            double? idRegraTributariaCorreta = null;
            // The import path passes isIgnorarCalreLia as true. Otherwise
            // ModuloBusiness.HasModuloCalreLia decides whether the calreLia branch is considered
            // at all.
            if (!isIgnorarCalreLia && ModuloBusiness.HasModuloCalreLia(empresa))
            {
                // The calreLia rule applies only when the company has the module, the package has
                // that rule and the CFOP is not an entry. It then bypasses the whole CFOP, return,
                // Simples and non-contributor chain. cfop must not be null here.
                if (produtoEmbalagem.RegraTributariaModuloCalreLia != null && !cfop.IsEntrada)
                {
                    regraTributariaCorreta = produtoEmbalagem.RegraTributariaModuloCalreLia;
                    idRegraTributariaCorreta = regraTributariaCorreta.Id;
                }
            }

            // In the normal path, the package's rule is reloaded by primary key with just the four
            // fields the chain reads: its id and its non-contributor, Simples and return links.
            if (idRegraTributariaCorreta == null)
            {
                // Pega a regra normal.
                regraTributariaCorreta = EntityUtils.GetEntityByCriteria(em, regraTributariaCorreta, new List<Expression<Func<object>>> { () => regraTributariaCorreta.Id
                                                                                                                                           , () => regraTributariaCorreta.RegraTributariaNaoContribuinte.Id
                                                                                                                                           , () => regraTributariaCorreta.RegraTributariaSimplesNacional.Id
                                                                                                                                           , () => regraTributariaCorreta.IdRegraTributariaDevolucao }, DetachedCriteria.NewFromKeys(regraTributariaCorreta, regraTributariaCorreta.PrimaryKey));

                // The chain returns a plain double, so the final load below always has a non-null
                // filter value.
                idRegraTributariaCorreta = GetRegraTributariaCorreta(em, empresa, regraTributariaCorreta, cfop, destinatarioPessoa);
            }

            // Captura a regra tributária correta final com todos os campos.
            regraTributariaCorreta = new RegraTributariaVO();
            // The final load uses the full field list whichever path chose the id, and returns a
            // different instance from the package's rule.
            regraTributariaCorreta = EntityUtils.GetEntityByCriteria(em, regraTributariaCorreta, RegraTributariaExpressionList, DetachedCriteria.New(() => regraTributariaCorreta.Id == idRegraTributariaCorreta));
            return regraTributariaCorreta;
        }

        /// <summary>
        /// Captura a regra tributária correta da embalagem baseado no cfop.
        /// </summary>
        private static double GetRegraTributariaCorreta(IEntityManager em, EmpresaVO empresa, RegraTributariaVO regraTributaria, EfdCfopVO cfop, PessoaVO destinatarioPessoa)
        {
            PessoaIndicadorIeEnum indicadorIe;
            if (destinatarioPessoa == null)
            {
                // A null recipient counts as NaoContribuinte, so the non-contributor rule applies
                // to operations without a recipient.
                indicadorIe = PessoaIndicadorIeEnum.NaoContribuinte;
            }
            else
            {
                indicadorIe = destinatarioPessoa.IndicadorIe;
            }

            return GetRegraTributariaCorreta(em, empresa, regraTributaria, cfop, indicadorIe);
        }

        /// <summary>
        /// Priority, first match wins: a rule mapped to the CFOP; the return rule for a return
        /// CFOP; the Simples rule when the company is under Simples Nacional; the non-contributor
        /// rule for a non-contributor recipient; otherwise the rule itself. A return CFOP with no
        /// CFOP mapping therefore yields IdRegraTributariaDevolucao even for a Simples company.
        /// </summary>
        private static double GetRegraTributariaCorreta(IEntityManager em, EmpresaVO empresa, RegraTributariaVO regraTributaria, EfdCfopVO cfop, PessoaIndicadorIeEnum indicadorIe)
        {
            // Prioriza por CFOP.
            var regraTributariaCfop = new RegraTributariaCfopVO();
            // The CFOP mapping is filtered by CFOP id alone, not by company or by the package's
            // rule, so a mapping for that CFOP overrides the rule of every package.
            regraTributariaCfop = EntityUtils.GetEntityByCriteria(em, regraTributariaCfop, ExpressionList.New(() => regraTributariaCfop.RegraTributaria.Id), DetachedCriteria.New(() => regraTributariaCfop.Cfop.Id == cfop.Id));

            if (regraTributariaCfop != null)
            {  
               // The mapped rule must have an id; .Value throws InvalidOperationException
               // otherwise.
               return regraTributariaCfop.RegraTributaria.Id.Value;
            }

            // Trata a previsão quando for devolução com uma regra tributária que deve ser chamada na devolução.
            if (regraTributaria.IdRegraTributariaDevolucao.HasValue && cfop.IsDevolucao)
            {
                // The return rule is used only when the rule has one and the CFOP is flagged as a
                // return.
                return regraTributaria.IdRegraTributariaDevolucao.Value;
            }

            // Pega a regra de simples se existir e a empresa for do regime simples nacional.
            if (regraTributaria.RegraTributariaSimplesNacional != null)
            {
                // The regime is queried only when a Simples rule is linked. A null regime falls
                // through to the next check.
                var regimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, empresa);

                if (regimeFiscal?.Id == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
                {
                    return regraTributaria.RegraTributariaSimplesNacional.Id.Value;
                }
            }

            // Verifica se a pessoa compradora é não contribuinte.
            if (regraTributaria.RegraTributariaNaoContribuinte != null && indicadorIe == PessoaIndicadorIeEnum.NaoContribuinte)
            {
                // The non-contributor rule needs both the link and an exact NaoContribuinte
                // indicator. Isento or any other value falls through to the rule's own id.
                return regraTributaria.RegraTributariaNaoContribuinte.Id.Value;
            }

            // Retorna a regra tributária definida na embalagem.
            return regraTributaria.Id.Value;
        }

        /// <summary>
        /// Captura a conta contábil cadastrada para o CFOP.
        /// </summary>
        public static ContaContabilVO GetContaContabil(EmpresaVO empresa, EfdCfopVO cfop)
        {
            // Opens its own entity manager for callers without one, disposed on return.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                return GetContaContabil(em, empresa, cfop);
            }
        }
        
        /// <summary>
        /// Captura a conta contábil cadastrada para o CFOP.
        /// </summary>
        public static ContaContabilVO GetContaContabil(IEntityManager em, EmpresaVO empresa, EfdCfopVO cfop)
        {
            // Looks up the CFOP's ledger account for this company, loading only the account's id,
            // code and name. When no mapping exists, the null-conditional returns null instead of
            // throwing.
            var cfopContaContabil = new EfdCfopContaContabilVO();
            cfopContaContabil = EntityUtils.GetEntityByCriteria(em, cfopContaContabil, ExpressionList.New(() => cfopContaContabil.ContaContabil.Id
                                                                                                                , () => cfopContaContabil.ContaContabil.CodigoConta
                                                                                                                , () => cfopContaContabil.ContaContabil.NomeConta), DetachedCriteria.New(() => cfopContaContabil.Cfop.Id == cfop.Id, () => cfopContaContabil.Empresa.Id == empresa.Id));
            return cfopContaContabil?.ContaContabil;
        }

        /// <summary>
        /// Returns true only when both the IBS and CBS classifications exist and each has its
        /// CstIbsCbs. A null rule or any missing piece gives false.
        /// </summary>
        public static bool ContemClassTribIbsCbs(RegraTributariaVO regraTributaria)
        {
            if (regraTributaria == null)
            {
                return false;
            }
            else if (regraTributaria.ClassificacaoTributariaIbs == null || regraTributaria.ClassificacaoTributariaCbs == null)
            {
                return false;
            }
            else if (regraTributaria.ClassificacaoTributariaIbs.CstIbsCbs != null && regraTributaria.ClassificacaoTributariaCbs.CstIbsCbs != null)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
