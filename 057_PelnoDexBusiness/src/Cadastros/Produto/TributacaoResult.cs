/*
 * Holds tax and price figures as flat, mutable auto-properties with no constructor and no logic,
 * so every decimal starts at 0 and every string at null. Fields split into an Imposto side and a
 * Preco side, and the Preco side adds Atacado twins for ICMS, PIS, COFINS, the other charges,
 * profit and Simples, so retail and wholesale figures sit side by side. Unlike the argument class,
 * it has no Quantidade and no nullable fields, so a reader can't tell a computed zero from a value
 * that was never assigned.
 */
namespace PelnoDex.Business.Cadastros.Produto
{
    public class TributacaoResult
    {
        public decimal ImpostoFretePercentual { get; set; }
        public decimal ImpostoFreteValor { get; set; }

        public decimal ImpostoOutrasDespesasPercentual { get; set; }
        public decimal ImpostoOutrasDespesasValor { get; set; }

        public decimal ImpostoSeguroPercentual { get; set; }
        public decimal ImpostoSeguroValor { get; set; }

        public decimal ImpostoDescontosPercentual { get; set; }
        public decimal ImpostoDescontosValor { get; set; }

        /// <summary>
        /// The desonerated ICMS percentage and value are stored separately, and both default to 0.
        /// </summary>
        public decimal ImpostoIcmsDesoneradoPercentual { get; set; }
        public decimal ImpostoIcmsDesoneradoValor { get; set; }

        public decimal TotalLiquido { get; set; }

        //ICMS
        public decimal ImpostoReducaoIcmsValor { get; set; }
        /// <summary>
        /// Base, value and rate are stored apart and nothing links them: with a base of 100 and a
        /// rate of 18 stored, ImpostoIcmsValor still reads 0 until it is assigned.
        /// </summary>
        public decimal ImpostoBaseCalculoIcms { get; set; }
        public decimal ImpostoIcmsValor { get; set; }
        /// <summary>
        /// The credit base and credit value are kept apart from the debit pair, so the ICMS credit
        /// can be read separately from ImpostoIcmsValor.
        /// </summary>
        public decimal ImpostoBaseCalculoIcmsCredito { get; set; }
        public decimal ImpostoIcmsCreditoValor { get; set; }
        public decimal ImpostoIcmsPercentual { get; set; }
        //ICMS-ST
        public decimal ImpostoMvaStValor { get; set; }
        public decimal ImpostoReducaoIcmsStValor { get; set; }
        public decimal ImpostoBaseCalculoIcmsCreditoSt { get; set; }
        public decimal ImpostoBaseCalculoIcmsSt { get; set; }
        public decimal ImpostoCreditoIcmsStValor { get; set; }
        public decimal ImpostoIcmsStValor { get; set; }

        //IPI
        public decimal ImpostoBaseCalculoIpi { get; set; }
        public decimal ImpostoIpiValor { get; set; }
        public decimal ImpostoIpiPercentual { get; set; }

        //PIS
        public decimal ImpostoBaseCalculoPis { get; set; }
        public decimal ImpostoPisValor { get; set; }
        public decimal ImpostoPisPercentual { get; set; }
        /// <summary>
        /// The FCP values have no percentage partner in this class; their rates appear only on the
        /// argument side.
        /// </summary>
        public decimal ImpostoFcpValor { get; set; }
        public decimal ImpostoFcpStValor { get; set; }

        //COFINS
        public decimal ImpostoBaseCalculoCofins { get; set; }
        public decimal ImpostoCofinsValor { get; set; }
        public decimal ImpostoCofinsPercentual { get; set; }

        //ISSQN
        public decimal ImpostoBaseCalculoIssqn { get; set; }
        public decimal ImpostoIssqnValor { get; set; }
        public decimal ImpostoIssqnPercentual { get; set; }

        /// <summary>
        /// PrecoEfetivoDeCompra and PrecoCusto are plain stored values, not computed from the
        /// fields around them.
        /// </summary>
        public decimal PrecoEfetivoDeCompra { get; set; }
        public decimal PrecoCusto { get; set; }

        public decimal PrecoFretePercentual { get; set; }
        public decimal PrecoFreteValor { get; set; }

        public decimal PrecoOutrasDespesasPercentual { get; set; }
        public decimal PrecoOutrasDespesasValor { get; set; }

        public decimal PrecoSeguroPercentual { get; set; }
        public decimal PrecoSeguroValor { get; set; }

        public decimal PrecoDescontosPercentual { get; set; }
        public decimal PrecoDescontosValor { get; set; }

        //ICMS
        public decimal PrecoBaseCalculoIcms { get; set; }
        public decimal PrecoReducaoIcmsValor { get; set; }
        public decimal PrecoIcmsValor { get; set; }

        //ICMS Atacado
        public decimal PrecoBaseCalculoIcmsAtacado { get; set; }
        public decimal PrecoReducaoIcmsAtacadoValor { get; set; }
        public decimal PrecoIcmsAtacadoValor { get; set; }

        public decimal PrecoIcmsPercentual { get; set; }

        //ICMS-ST
        public decimal PrecoMvaStValor { get; set; }
        public decimal PrecoReducaoIcmsStValor { get; set; }
        public decimal PrecoBaseCalculoIcmsCreditoSt { get; set; }
        public decimal PrecoBaseCalculoIcmsSt { get; set; }
        public decimal PrecoCreditoIcmsStValor { get; set; }
        public decimal PrecoIcmsStValor { get; set; }


        //IPI
        public decimal PrecoBaseCalculoIpi { get; set; }
        public decimal PrecoIpiValor { get; set; }

        //PIS
        public decimal PrecoBaseCalculoPis { get; set; }
        public decimal PrecoPisValor { get; set; }

        //PIS Atacado
        public decimal PrecoBaseCalculoPisAtacado { get; set; }
        public decimal PrecoPisAtacadoValor { get; set; }

        //COFINS
        public decimal PrecoBaseCalculoCofins { get; set; }
        public decimal PrecoCofinsValor { get; set; }

        //COFINS Atacado
        public decimal PrecoBaseCalculoCofinsAtacado { get; set; }
        public decimal PrecoCofinsAtacadoValor { get; set; }


        //ISSQN
        public decimal PrecoBaseCalculoIssqn { get; set; }
        public decimal PrecoIssqnValor { get; set; }

        //Outros Impostos
        public decimal CustoFuncionalValor { get; set; }
        public decimal ImpostoRendaValor { get; set; }
        public decimal ComissaoValor { get; set; }
        public decimal CsllValor { get; set; }
        public decimal CppValor { get; set; }


        /// <summary>
        /// Two markup pairs are stored independently, one plain and one tied to the purchase price;
        /// neither is derived from the other.
        /// </summary>
        public decimal MarkUp { get; set; }
        public decimal MarkUpValor { get; set; }
        public decimal MarkUpPrecoCompra { get; set; }
        public decimal MarkUpPrecoCompraValor { get; set; }

        public decimal LucroValor { get; set; }
        public decimal LucroPercentual { get; set; }


        /// <summary>
        /// These wholesale charge values parallel the retail ones above, field for field.
        /// </summary>
        public decimal CustoFuncionalAtacadoValor { get; set; }
        public decimal ImpostoRendaAtacadoValor { get; set; }
        public decimal ComissaoAtacadoValor { get; set; }
        public decimal CsllAtacadoValor { get; set; }
        public decimal CppAtacadoValor { get; set; }

        public decimal LucroAtacadoValor { get; set; }
        public decimal LucroAtacadoPercentual { get; set; }
        

        /// <summary>
        /// The four prices are stored independently and nothing here orders them, so a PrecoVenda
        /// below PrecoEquilibrio can be represented.
        /// </summary>
        public decimal PrecoEquilibrioFiscal { get; set; }
        public decimal PrecoEquilibrio { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal PrecoAtacado { get; set; }

        /// <summary>
        /// The description strings start as null rather than empty, so a reader must handle null
        /// when no description was assigned.
        /// </summary>
        public string ImpostoDescricaoIcms { get; set; }
        public string ImpostoDescricaoIcmsSt { get; set; }
        public string PrecoDescricaoIcms { get; set; }
        public string PrecoDescricaoIcmsSt { get; set; }

        //Calculo SIMPLES
        public decimal PrecoSimplesValor { get; set; }
        public decimal PrecoBaseCalculoSimples { get; set; }

        //Calculo SIMPLES Atacado
        public decimal PrecoBaseCalculoSimplesAtacado { get; set; }
        public decimal PrecoSimplesAtacadoValor { get; set; }
    }
}
