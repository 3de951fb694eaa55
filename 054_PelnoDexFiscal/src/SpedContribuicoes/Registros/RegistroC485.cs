/*
 * Carries one COFINS summary line of a Z reduction as a RegistroC485, kept in RegistroC405's
 * RegistroC485 list. It matches RegistroC481 field for field, with COFINS in place of PIS. The
 * constructor's REG assignment is the only code; everything else is data described by attributes.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    using Fiscal.Enums;
    using Fiscal.Attributes;

    [Registro("RESUMO DIÁRIO DE DOCUMENTOS EMITIDOS POR ECF – COFINS (CÓDIGOS 02 e 2D)")]
    public class RegistroC485 : Registro
    {
        public RegistroC485()
        {
            REG = "C485";
        }

        /// <summary>
        /// CST_COFINS is required, with exact fill and size 2, and sets no Tipo.
        /// </summary>
        [CampoSped(Tamanho = 002, Descricao = "Código da Situação Tributária referente ao COFINS", PreencherQuantidadeExata = true)]
        public string CST_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
        public decimal VL_ITEM { get; set; }

        /// <summary>
        /// VL_BC_COFINS is optional but non-nullable, so an unset base holds 0. The same goes for
        /// ALIQ_COFINS and VL_COFINS.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do COFINS", Obrigatorio = false)]
        public decimal VL_BC_COFINS { get; set; }

        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 4, Obrigatorio = false, Descricao = "Alíquota do COFINS")]
        public decimal ALIQ_COFINS { get; set; }

        /// <summary>
        /// Only this quantity base, which declares three decimals, and the rate below it, which
        /// declares four, are nullable and can stay null.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 3, Descricao = "Quantidade – Base de cálculo COFINS", Obrigatorio = false)]
        public decimal? QUANT_BC_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 4, Descricao = "Alíquota do COFINS (em reais)", Obrigatorio = false)]
        public decimal? ALIQ_COFINS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do COFINS", Obrigatorio = false)]
        public decimal VL_COFINS { get; set; }

        [CampoSped(Tamanho = 060, Descricao = "Código do item (campo 02 do Registro 0200)", Obrigatorio = false)]
        public string COD_ITEM { get; set; }

        [CampoSped(Tamanho = 060, Descricao = "Código da conta analítica contábil debitada/creditada", Obrigatorio = false)]
        public string COD_CTA { get; set; }
    }
}
