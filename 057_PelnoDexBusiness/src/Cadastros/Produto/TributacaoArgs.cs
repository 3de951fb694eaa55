/*
 * Holds the inputs for a product tax and price calculation as flat, mutable auto-properties with
 * no logic except one default: the constructor sets Quantidade to 1, and every other property
 * starts at its type's default. Most groups appear twice, once with an Imposto prefix and once
 * with a Preco prefix, covering freight, insurance, other expenses, discounts, ICMS, ICMS-ST, IPI,
 * PIS, COFINS and ISSQN, so a caller fills each side separately. Nothing here checks a percentage
 * against its matching value or bounds a number, so negative or over-100 percentages pass through
 * unchanged.
 */
using PelnoDex.Domain.Enums.EFD;

namespace PelnoDex.Business.Cadastros.Produto
{
    public class TributacaoArgs
    {
        /// <summary>
        /// RegimeFiscal and Cfop are nullable doubles, so null means "not given" and is distinct
        /// from zero; the decimal fields below can't tell an unset value from 0.
        /// </summary>
        public double? RegimeFiscal { get; set; }
        /// <summary>
        /// The model and CST codes are plain strings that start as null and are kept as given, with
        /// no format or length check here.
        /// </summary>
        public string NotaFiscalModelo { get; set; }
        public double? Cfop { get; set; }
        public string CstIcms { get; set; }
        public string CstIpi { get; set; }
        public string CstPis { get; set; }
        public string CstCofins { get; set; }

        /// <summary>
        /// Like every decimal here, these prices start at 0, so a caller that leaves one unset
        /// passes a zero price.
        /// </summary>
        public decimal PrecoInicial { get; set; }
        public decimal PrecoVendaSugerido { get; set; }
        public decimal PrecoAtacadoSugerido { get; set; }

        public decimal Quantidade { get; set; }

        /// <summary>
        /// Quantidade is the only property given a non-default start value. Object initializers run
        /// after this constructor, so new TributacaoArgs { Quantidade = 5 } ends with 5 while new
        /// TributacaoArgs() ends with 1.
        /// </summary>
        public TributacaoArgs()
        {
            Quantidade = 1;
        }

        /// <summary>
        /// Each percentage and value pair is two independent properties: setting
        /// ImpostoFretePercentual to 10 leaves ImpostoFreteValor at 0 unless the caller sets it
        /// too.
        /// </summary>
        public decimal ImpostoFretePercentual { get; set; }
        public decimal ImpostoFreteValor { get; set; }
        public decimal ImpostoSeguroPercentual { get; set; }
        public decimal ImpostoSeguroValor { get; set; }
        public decimal ImpostoOutrasDespesasPercentual { get; set; }
        public decimal ImpostoOutrasDespesasValor { get; set; }
        public decimal ImpostoDescontosPercentual { get; set; }
        public decimal ImpostoDescontosValor { get; set; }

        /// <summary>
        /// The Faturamento values exist only on the Imposto side; the Preco group declares no
        /// counterparts.
        /// </summary>
        public decimal ImpostoFreteFaturamentoValor { get; set; }
        public decimal ImpostoImpostosFaturamentoValor { get; set; }
        public decimal ImpostoOutrosFaturamentoValor { get; set; }

        public decimal TotalLiquido { get; set; }

        public decimal ImpostoIcmsPercentual { get; set; }
        public decimal ImpostoIcmsValor { get; set; }
        public decimal ImpostoIcmsDesoneradoPercentual { get; set; }
        public decimal ImpostoIcmsDesoneradoValor { get; set; }
        public decimal ImpostoIcmsCreditoPercentual { get; set; }
        public decimal ImpostoReducaoIcmsPercentual { get; set; }
        public decimal ImpostoReducaoIcmsStPercentual { get; set; }
        public decimal ImpostoIcmsCreditoStPercentual { get; set; }
        /// <summary>
        /// ModalidadeSt comes from the imported EFD enums namespace; when left unset it holds the
        /// enum's zero value, whichever member that is.
        /// </summary>
        public ModalidadeSt ImpostoModalidadeSt { get; set; }
        public decimal ImpostoIcmsStPercentual { get; set; }
        public decimal ImpostoMvaStPercentual { get; set; }
        public decimal ImpostoPautaValor { get; set; }

        public decimal ImpostoIpiPercentual { get; set; }

        public decimal ImpostoPisPercentual { get; set; }
        public decimal ImpostoCofinsPercentual { get; set; }

        public decimal ImpostoIssqnPercentual { get; set; }

        public decimal ImpostoBaseCalculoIcms { get; set; }
        public decimal ImpostoBaseCalculoIcmsCreditoSt { get; set; }
        public decimal ImpostoBaseCalculoIcmsSt { get; set; }

        public decimal ImpostoFcpPercentual { get; set; }
        public decimal ImpostoFcpStPercentual { get; set; }

        public decimal ImpostoNaoTributadoValor { get; set; }

        public decimal ImpostoDespachoValor { get; set; }
        public decimal ImpostoColetaValor { get; set; }
        public decimal ImpostoPedagioValor { get; set; }

        /// <summary>
        /// The bool switches default to false, so each option stays off unless a caller turns it
        /// on.
        /// </summary>
        public bool IsSomaOutrasDespesasBaseCalculoEntrada { get; set; }
        public bool IsExcluirIcmsDaBaseCalculoPisCofins { get; set; }

        /// <summary>
        /// The Preco fields have their own storage, separate from the Imposto group, so values set
        /// on one side are never copied to the other here.
        /// </summary>
        public decimal PrecoFretePercentual { get; set; }
        public decimal PrecoFreteValor { get; set; }
        public decimal PrecoOutrasDespesasPercentual { get; set; }
        public decimal PrecoOutrasDespesasValor { get; set; }
        public decimal PrecoSeguroPercentual { get; set; }
        public decimal PrecoSeguroValor { get; set; }
        public decimal PrecoDescontosPercentual { get; set; }
        public decimal PrecoDescontosValor { get; set; }

        public decimal PrecoIcmsValor { get; set; }
        public decimal PrecoImpostoRendaPercentual { get; set; }
        public decimal PrecoCsllPercentual { get; set; }
        public decimal PrecoCppPercentual { get; set; }
        public decimal PrecoIcmsPercentual { get; set; }
        public decimal PrecoIcmsCreditoPercentual { get; set; }
        public decimal PrecoReducaoIcmsPercentual { get; set; }
        public decimal PrecoReducaoIcmsStPercentual { get; set; }
        public decimal PrecoIcmsCreditoStPercentual { get; set; }
        public decimal PrecoIcmsStPercentual { get; set; }
        public decimal PrecoMvaStPercentual { get; set; }
        public decimal PrecoPautaValor { get; set; }
        public decimal PrecoIpiPercentual { get; set; }
        public decimal PrecoPisPercentual { get; set; }
        public decimal PrecoCofinsPercentual { get; set; }
        public decimal PrecoIssqnPercentual { get; set; }
        public decimal PrecoCustoFuncionalPercentual { get; set; }
        public decimal PrecoComissaoPercentual { get; set; }
        public decimal PrecoLucroPercentual { get; set; }
        public decimal PrecoLucroAtacadoPercentual { get; set; }
        /// <summary>
        /// The flag and the markup percentage are independent: setting PrecoMarkUpPercentual alone
        /// leaves IsCalcularPrecoPorMarkUp false.
        /// </summary>
        public bool IsCalcularPrecoPorMarkUp { get; set; }
        public decimal PrecoMarkUpPercentual { get; set; }

        /// <summary>
        /// This second run of Imposto values pairs with percentages declared earlier, such as
        /// ImpostoIpiPercentual with ImpostoIpiValor, so a rate and its value are set in two
        /// separate places.
        /// </summary>
        public decimal ImpostoReducaoIcmsStValor { get; set; }
        public decimal ImpostoCreditoIcmsStValor { get; set; }
        public decimal ImpostoMvaStValor { get; set; }
        public decimal ImpostoIcmsStValor { get; set; }

        public decimal ImpostoFcpStValor { get; set; }

        public decimal ImpostoIpiValor { get; set; }

        public decimal ImpostoPisValor { get; set; }
        public decimal ImpostoCofinsValor { get; set; }

        public decimal ImpostoIssqnValor { get; set; }

        public decimal ImpostoBaseCalculoIssqn { get; set; }

        public decimal PrecoBaseCalculoIcms { get; set; }
        public decimal PrecoBaseCalculoIcmsCreditoSt { get; set; }
        public decimal PrecoBaseCalculoIcmsSt { get; set; }

        public decimal PrecoReducaoIcmsStValor { get; set; }
        public decimal PrecoCreditoIcmsStValor { get; set; }
        public decimal PrecoMvaStValor { get; set; }
        public decimal PrecoIcmsStValor { get; set; }

        public decimal PrecoIpiValor { get; set; }

        public decimal PrecoPisValor { get; set; }
        public decimal PrecoCofinsValor { get; set; }

        public decimal PrecoIssqnValor { get; set; }

        public decimal PrecoBaseCalculoIssqn { get; set; }

        /// <summary>
        /// PrecoCstIcms is kept apart from CstIcms, so the two codes can differ.
        /// </summary>
        public string PrecoCstIcms { get; set; }

        public bool IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida { get; set; }

        public bool IsCalculaIcmsCredito { get; set; }

        /// <summary>
        /// The Simples rate and base both start at 0 and are not derived from any other field.
        /// </summary>
        public decimal PrecoAliquotaSimples { get; set; }
        public decimal PrecoBaseCalculoSimples { get; set; }
    }
}
