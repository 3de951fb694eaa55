using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;


namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// TOTALIZAÇÃO DO RESUMO DIÁRIO – COFINS
    /// </summary>
    [Registro("TOTALIZAÇÃO DO RESUMO DIÁRIO – COFINS")]
    public class RegistroD205 : Registro
    {
        /// <summary>
        /// Builds an empty D205 with its tag set. Its property names use the PIS suffix (CST_PIS,
        /// VL_BC_PIS, ALIQ_PIS, VL_PIS), but their descriptions refer to COFINS values.
        /// </summary>
        public RegistroD205() : base()
        {
            // This tag identifies the daily COFINS totalisation line. It is fixed for every
            // instance of the class.
            REG = "D205";
        }
        /// <summary>
        /// Código da Situação Tributária referente ao COFINS
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao COFINS")]
        public string CST_PIS { get; set; }
        /// <summary>
        /// Valor total dos itens
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
        public decimal VL_ITEM { get; set; }
        /// <summary>
        /// Valor da base de cálculo do COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do COFINS")]
        public decimal VL_BC_PIS { get; set; }
        /// <summary>
        /// Alíquota do COFINS (em percentual)
        /// </summary>
        [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Descricao = "Alíquota do COFINS (em percentual)")]
        public decimal ALIQ_PIS { get; set; }
        /// <summary>
        /// Valor do COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do COFINS")]
        public decimal VL_PIS { get; set; }
        /// <summary>
        /// Código da conta analítica contábil debitada/creditada
        /// </summary>
        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }
    }
}
