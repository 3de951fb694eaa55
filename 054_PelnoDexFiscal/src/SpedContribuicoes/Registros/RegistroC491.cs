/*
 * Holds one PIS detail line of an ECF consolidation as a RegistroC491, kept in RegistroC490's
 * RegistroC491 list. Beyond the constructor's REG assignment it is data described by attributes.
 * It holds the item code, CST, CFOP, item total, base, rate, a quantity-based pair, the PIS amount
 * and an account code.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    using Fiscal.Enums;
    using Fiscal.Attributes;

    [Registro("DETALHAMENTO DA CONSOLIDAÇÃO DE DOCUMENTOS EMITIDOS POR ECF (CÓDIGOS 02, 2D e 59) – PIS/PASEP")]
    public class RegistroC491 : Registro
    {
        public RegistroC491()
        {
            REG = "C491";
        }

        [CampoSped(Tamanho = 060, Descricao = "Código do item (campo 02 do Registro 0200)", Obrigatorio = false)]
        public string COD_ITEM { get; set; }

        /// <summary>
        /// CST_PIS is optional here yet still exact-fill with size 2, whereas RegistroC481 declares
        /// CST_PIS required.
        /// </summary>
        [CampoSped(Tamanho = 002, Descricao = "Código da Situação Tributária referente ao PIS", PreencherQuantidadeExata = true, Obrigatorio = false)]
        public string CST_PIS { get; set; }

        /// <summary>
        /// CFOP is required, size 4 with exact fill, and is held as a string so its digits stay as
        /// given.
        /// </summary>
        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Numerico, Descricao = "Código Fiscal de Operação e Prestação", PreencherQuantidadeExata = true)]
        public string CFOP { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
        public decimal VL_ITEM { get; set; }

        /// <summary>
        /// The base, rate and PIS amount are optional but non-nullable, so unset ones hold 0. Only
        /// the two quantity fields, with three and four decimals, can be null.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do PIS", Obrigatorio = false)]
        public decimal VL_BC_PIS { get; set; }

        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 4, Obrigatorio = false, Descricao = "Alíquota do PIS")]
        public decimal ALIQ_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 3, Descricao = "Quantidade – Base de cálculo PIS/PASEP", Obrigatorio = false)]
        public decimal? QUANT_BC_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 4, Descricao = "Alíquota do PIS (em reais)", Obrigatorio = false)]
        public decimal? ALIQ_PIS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do PIS", Obrigatorio = false)]
        public decimal VL_PIS { get; set; }

        [CampoSped(Tamanho = 060, Descricao = "Código da conta analítica contábil debitada/creditada", Obrigatorio = false)]
        public string COD_CTA { get; set; }
    }
}
