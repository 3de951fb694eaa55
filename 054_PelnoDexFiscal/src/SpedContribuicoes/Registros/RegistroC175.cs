/*
 * Holds one analytic line of a fiscal document as a RegistroC175. Its amounts are labelled as
 * totals for a combination of CFOP, CST and rates, with separate PIS and COFINS blocks followed by
 * an account code and free complementary text. The constructor only sets REG. Unlike RegistroC170,
 * the base, rate and tax amounts here are plain decimals, and only the quantity-based base and
 * rate fields are nullable.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    using Fiscal.Enums;
    using Fiscal.Attributes;

    [Registro("REGISTRO ANALÍTICO DO DOCUMENTO (CÓDIGO 65)")]
    public class RegistroC175 : Registro
    {
        public RegistroC175()
        {
            REG = "C175";
        }

        [CampoSped(Tamanho = 004, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código Fiscal de Operação e Prestação")]
        public string CFOP { get; set; }

        /// <summary>
        /// VL_OPR is required. Its attribute text describes it as the sum of the goods values for
        /// the combination, but nothing here computes it, so the caller must supply the total.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da operação na combinação de CFOP, CST e alíquotas, correspondente ao somatório do valor das mercadorias e produtos constantes no documento.")]
        public decimal VL_OPR { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do desconto comercial")]
        public decimal VL_DESC { get; set; }

        [CampoSped(Tamanho = 002, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao PIS")]
        public string CST_PIS { get; set; }

        /// <summary>
        /// VL_BC_PIS is marked optional yet is non-nullable, so an unset base holds 0 and cannot be
        /// told apart from an explicit zero. The same holds for ALIQ_PIS, VL_PIS and their COFINS
        /// counterparts.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da base de cálculo do PIS")]
        public decimal VL_BC_PIS { get; set; }

        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 4, Obrigatorio = false, Descricao = "Alíquota do PIS")]
        public decimal ALIQ_PIS { get; set; }

        /// <summary>
        /// Only the quantity pair in each tax block is decimal?, so it alone can stay null.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 3, Descricao = "Quantidade – Base de cálculo PIS/PASEP")]
        public decimal? QUANT_BC_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 4, Descricao = "Alíquota do PIS (em reais)")]
        public decimal? ALIQ_PIS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do PIS")]
        public decimal VL_PIS { get; set; }

        [CampoSped(Tamanho = 002, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao COFINS")]
        public string CST_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da base de cálculo do COFINS")]
        public decimal VL_BC_COFINS { get; set; }

        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 4, Obrigatorio = false, Descricao = "Alíquota do COFINS")]
        public decimal ALIQ_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 3, Descricao = "Quantidade – Base de cálculo COFINS")]
        public decimal? QUANT_BC_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 4, Descricao = "Alíquota do COFINS (em reais)")]
        public decimal? ALIQ_COFINS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do COFINS")]
        public decimal VL_COFINS { get; set; }

        [CampoSped(Tamanho = 060, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        /// <summary>
        /// INFO_COMPL has no Tamanho, so unlike COD_CTA's 60 this free text carries no declared
        /// size.
        /// </summary>
        [CampoSped(Obrigatorio = false, Descricao = "Informação complementar")]
        public string INFO_COMPL { get; set; }
    }
}
