using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// COMPLEMENTO DO DOCUMENTO DE TRANSPORTE (Códigos 07, 08, 8B, 09, 10, 11, 26, 27 e 57) – PIS/PASEP
    /// </summary>
    [Registro("COMPLEMENTO DO DOCUMENTO DE TRANSPORTE (Códigos 07, 08, 8B, 09, 10, 11, 26, 27 e 57) – PIS/PASEP")]
    public class RegistroD101 : Registro
    {
        /// <summary>
        /// Builds an empty D101 with only its tag set. A D101 has no children of its own, so there
        /// are no lists to create.
        /// </summary>
        public RegistroD101()
        {
            // This tag identifies the PIS/PASEP complement line. It is fixed for every instance of
            // the class.
            REG = "D101";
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
        /// Código da Situação Tributária referente ao PIS/PASEP
        /// </summary>
        [CampoSped(Tamanho=2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao PIS/PASEP")]
        public string CST_PIS { get; set; }
        /// <summary>
        /// Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7
        /// </summary>
        [CampoSped(Obrigatorio = false, Descricao = "Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7")]
        public string NAT_BC_CRED { get; set; }
        /// <summary>
        /// Valor da base de cálculo do PIS/PASEP
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do PIS/PASEP")]
        public decimal VL_BC_PIS { get; set; }
        /// <summary>
        /// Alíquota do PIS/PASEP (em percentual)
        /// </summary>
        [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Descricao = "Alíquota do PIS/PASEP (em percentual)")]
        public decimal ALIQ_PIS { get; set; }
        /// <summary>
        /// Valor do PIS/PASEP
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do PIS/PASEP")]
        public decimal VL_PIS { get; set; }
        /// <summary>
        /// Código da conta analítica contábil debitada/creditada
        /// </summary>
        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }
    }
}
