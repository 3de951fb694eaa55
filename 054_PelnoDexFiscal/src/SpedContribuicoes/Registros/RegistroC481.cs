/*
 * Carries one PIS summary line of a Z reduction as a RegistroC481, kept in RegistroC405's
 * RegistroC481 list. It holds a CST, the item total, base, rate, a quantity-based base and rate,
 * the PIS amount, an item code and an account code. The constructor's REG assignment is the only
 * code; everything else is data described by attributes.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    using Fiscal.Enums;
    using Fiscal.Attributes;

    [Registro("RESUMO DIÁRIO DE DOCUMENTOS EMITIDOS POR ECF – PIS/PASEP (CÓDIGOS 02 e 2D)")]
    public class RegistroC481 : Registro
    {
        public RegistroC481()
        {
            REG = "C481";
        }

        /// <summary>
        /// CST_PIS is required, with exact fill and size 2, and sets no Tipo, unlike the numeric
        /// fields below.
        /// </summary>
        [CampoSped(Tamanho = 002, Descricao = "Código da Situação Tributária referente ao PIS", PreencherQuantidadeExata = true)]
        public string CST_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
        public decimal VL_ITEM { get; set; }

        /// <summary>
        /// VL_BC_PIS is optional but non-nullable, so an unset base holds 0. The same goes for
        /// ALIQ_PIS and VL_PIS, while only QUANT_BC_PIS and ALIQ_PIS_QUANT can be null.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do PIS", Obrigatorio = false)]
        public decimal VL_BC_PIS { get; set; }

        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 4, Obrigatorio = false, Descricao = "Alíquota do PIS")]
        public decimal ALIQ_PIS { get; set; }

        /// <summary>
        /// The quantity base declares three decimals and its paired rate declares four.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 3, Descricao = "Quantidade – Base de cálculo PIS/PASEP", Obrigatorio = false)]
        public decimal? QUANT_BC_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 4, Descricao = "Alíquota do PIS (em reais)", Obrigatorio = false)]
        public decimal? ALIQ_PIS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do PIS", Obrigatorio = false)]
        public decimal VL_PIS { get; set; }

        [CampoSped(Tamanho = 060, Descricao = "Código do item (campo 02 do Registro 0200)", Obrigatorio = false)]
        public string COD_ITEM { get; set; }

        [CampoSped(Tamanho = 060, Descricao = "Código da conta analítica contábil debitada/creditada", Obrigatorio = false)]
        public string COD_CTA { get; set; }
    }
}
