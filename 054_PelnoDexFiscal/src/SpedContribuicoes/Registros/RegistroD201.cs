using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// TOTALIZAÇÃO DO RESUMO DIÁRIO – PIS/PASEP
    /// </summary>
    [Registro("TOTALIZAÇÃO DO RESUMO DIÁRIO – PIS/PASEP")]
    public class RegistroD201 : Registro
    {
        /// <summary>
        /// Builds an empty D201 with its tag set. It has no child records of its own.
        /// </summary>
        public RegistroD201() : base()
        {
            // This tag identifies the daily PIS/PASEP totalisation line. It is fixed for every
            // instance of the class.
            REG = "D201";
        }
        /// <summary>
        /// Código da Situação Tributária referente ao PIS/PASEP
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao PIS/PASEP")]
        public string CST_PIS { get; set; }
        /// <summary>
        /// Valor total dos itens
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
        public decimal VL_ITEM { get; set; }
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
