using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// COMPLEMENTO DO DOCUMENTO DE TRANSPORTE (Códigos 07, 08, 8B, 09, 10, 11, 26, 27 e 57) – COFINS
    /// </summary>
    [Registro("COMPLEMENTO DO DOCUMENTO DE TRANSPORTE (Códigos 07, 08, 8B, 09, 10, 11, 26, 27 e 57) – COFINS")]
    public class RegistroD105 : Registro
    {
        /// <summary>
        /// Builds an empty D105 with its tag set. It calls base() explicitly, and that has the same
        /// effect as the implicit call made in the D101 constructor.
        /// </summary>
        public RegistroD105():base()
        {
            // This tag identifies the COFINS complement line. It is fixed for every instance of
            // the class.
            REG = "D105";
        }
        /// <summary>
        /// Indicador da Natureza do Frete Contratado
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Indicador da Natureza do Frete Contratado")]
        public NaturezaFreteContribuicoes? IND_NAT_FRT { get; set; }
        /// <summary>
        /// Valor total dos itens
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
        public decimal VL_ITEM { get; set; }
        /// <summary>
        /// Código da Situação Tributária referente ao COFINS
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao COFINS")]
        public string CST_COFINS { get; set; }
        /// <summary>
        /// Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7
        /// </summary>
        [CampoSped(Obrigatorio = false, Descricao = "Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7")]
        public string NAT_BC_CRED { get; set; }
        /// <summary>
        /// Valor da base de cálculo do COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do COFINS")]
        public decimal VL_BC_COFINS { get; set; }
        /// <summary>
        /// Alíquota do COFINS (em percentual)
        /// </summary>
        [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Descricao = "Alíquota do COFINS (em percentual)")]
        public decimal ALIQ_COFINS { get; set; }
        /// <summary>
        /// Valor do COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do COFINS")]
        public decimal VL_COFINS { get; set; }
        /// <summary>
        /// Código da conta analítica contábil debitada/creditada
        /// </summary>
        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }
    }
}
