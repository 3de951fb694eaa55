/*
 * Holds one C170 record as a flat set of 37 field properties, with no child records and no logic.
 * The constructor only sets REG, and every property is an auto-property carrying CampoSped
 * metadata. Required amounts such as QTD and VL_ITEM are plain decimals, so they read 0 when
 * unset. Optional amounts and rates are decimal?, so null can be told apart from an explicit zero.
 * Codes such as CST_ICMS, CFOP, CST_PIS and CST_COFINS are strings even where typed Numerico, so
 * the zero in "060" survives.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Itens do Documento (Código 01, 1b, 04 e 55)
    /// </summary>
    [Registro("Itens do Documento (Código 01, 1b, 04 e 55)")]
    public class RegistroC170 : Registro
    {
        #region Construtor

        /// <summary>
        /// Unlike the constructors of C110, C140 and C190, this one creates no child list, because
        /// the class declares no RegistroList property.
        /// </summary>
        public RegistroC170()
            : base()
        {
            // No value is derived from another: with VL_BC_ICMS 1000.00 and ALIQ_ICMS 18.00,
            // VL_ICMS stays null until the caller sets 180.00 itself. The same holds for the IPI,
            // PIS and COFINS groups. Declared decimals vary by field (QTD 5; QUANT_BC_PIS and
            // QUANT_BC_COFINS 3; the PIS and COFINS rates 4; money fields 2), but the properties
            // never round, so a stored 1.234567 stays unchanged. IND_MOV is a non-nullable enum
            // that defaults to its zero value, while IND_APUR is nullable and may be left empty.
            REG = "C170";
        }

        #endregion
        /// <summary>
        /// Campo 02 - NUM_ITEM
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número sequencial do item no documento fiscal")]
        public string NUM_ITEM { get; set; }

        /// <summary>
        /// Campo 03 - COD_ITEM
        /// </summary>
        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Código do item")]
        public string COD_ITEM { get; set; }

        /// <summary>
        /// Campo 04 - DESCR_COMPL
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Decimais = 0, Descricao = "Descrição complementar do item como adotado no documento fiscal")]
        public string DESCR_COMPL { get; set; }

        /// <summary>
        /// Campo 05 - QTD
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 5, Descricao = "Quantidade do item")]
        public decimal QTD { get; set; }

        /// <summary>
        /// Campo 06 - UNID
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Unidade do item")]
        public string UNID { get; set; }

        /// <summary>
        /// Campo 07 - VL_ITEM
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total do item (mercadorias ou serviços)")]
        public decimal VL_ITEM { get; set; }

        /// <summary>
        /// Campo 08 - VL_DESC
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do desconto comercial")]
        public decimal? VL_DESC { get; set; }

        /// <summary>
        /// Campo 09 - IND_MOV
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimentação física do item/produto")]
        public MovimentacaoFisicaFiscal IND_MOV { get; set; }

        /// <summary>
        /// Campo 10 - CST_ICMS
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código da situação tributária referente ao ICMS")]
        public string CST_ICMS { get; set; }

        /// <summary>
        /// Campo 11 - CFOP
        /// </summary>
        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código fiscal de operação e prestação")]
        public string CFOP { get; set; }

        /// <summary>
        /// Campo 12 - COD_NAT
        /// </summary>
        [CampoSped(Tamanho = 10, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Código da natureza da operação")]
        public string COD_NAT { get; set; }

        /// <summary>
        /// Campo 13 - VL_BC_ICMS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor da base de cálculo do ICMS")]
        public decimal? VL_BC_ICMS { get; set; }

        /// <summary>
        /// Campo 14 - ALIQ_ICMS
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 2, Descricao = "Alíquota do ICMS")]
        public decimal? ALIQ_ICMS { get; set; }

        /// <summary>
        /// Campo 15 - VL_ICMS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do ICMS creditado/debitado")]
        public decimal? VL_ICMS { get; set; }

        /// <summary>
        /// Campo 16 - VL_BC_ICMS_ST
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor da base de cálculo referente à substituição tributária")]
        public decimal? VL_BC_ICMS_ST { get; set; }

        /// <summary>
        /// Campo 17 - ALIQ_ST
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Alíquota do ICMS da substituição tributária na unidade da federação de destino")]
        public decimal? ALIQ_ST { get; set; }

        /// <summary>
        /// Campo 18 - VL_ICMS_ST
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do ICMS referente à substituição tributária")]
        public decimal? VL_ICMS_ST { get; set; }

        /// <summary>
        /// Campo 19 - IND_APUR
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "")]
        public ApuracaoIPIFiscal? IND_APUR { get; set; }

        /// <summary>
        /// Campo 20 - CST_IPI
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "Código da situação tributária referente ao IPI")]
        public string CST_IPI { get; set; }

        /// <summary>
        /// Campo 21 - COD_ENQ
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Código de enquadramento legal do IPI")]
        public string COD_ENQ { get; set; }

        /// <summary>
        /// Campo 22 - VL_BC_IPI
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor da base de cálculo do IPI")]
        public decimal? VL_BC_IPI { get; set; }

        /// <summary>
        /// Campo 23 - ALIQ_IPI
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 2, Descricao = "Alíquota do IPI")]
        public decimal? ALIQ_IPI { get; set; }

        /// <summary>
        /// Campo 24 - VL_IPI
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do IPI creditado/debitado")]
        public decimal? VL_IPI { get; set; }

        /// <summary>
        /// Campo 25 - CST_PIS
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "Código da situação tributária referente ao PIS")]
        public string CST_PIS { get; set; }

        /// <summary>
        /// Campo 26 - VL_BC_PIS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor da base de cálculo do PIS")]
        public decimal? VL_BC_PIS { get; set; }

        /// <summary>
        /// Campo 27 - ALIQ_PIS
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 4, Descricao = "Alíquota do PIS (em percentual)")]
        public decimal? ALIQ_PIS { get; set; }

        /// <summary>
        /// Campo 28 - QUANT_BC_PIS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 3, Descricao = "Quantidade - Base de cálculo PIS")]
        public decimal? QUANT_BC_PIS { get; set; }

        /// <summary>
        /// Campo 29 - ALIQ_PIS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 4, Descricao = "Alíquota do PIS (em reais)")]
        public decimal? ALIQ_PIS_PERC { get; set; }

        /// <summary>
        /// Campo 30 - VL_PIS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do PIS")]
        public decimal? VL_PIS { get; set; }

        /// <summary>
        /// Campo 31 - CST_COFINS
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "Código da situação tributária referente ao COFINS")]
        public string CST_COFINS { get; set; }

        /// <summary>
        /// Campo 32 - VL_BC_COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor da base de cálculo da COFINS")]
        public decimal? VL_BC_COFINS { get; set; }

        /// <summary>
        /// Campo 33 - ALIQ_COFINS
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 4, Descricao = "Alíquota do COFINS (em percentual)")]
        public decimal? ALIQ_COFINS { get; set; }

        /// <summary>
        /// Campo 34 - QUANT_BC_COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 3, Descricao = "")]
        public decimal? QUANT_BC_COFINS { get; set; }

        /// <summary>
        /// Campo 35 - ALIQ_COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 4, Descricao = "Alíquota da COFINS (em reais)")]
        public decimal? ALIQ_COFINS_PERC { get; set; }

        /// <summary>
        /// Campo 36 - VL_COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor da COFINS")]
        public decimal? VL_COFINS { get; set; }

        /// <summary>
        /// Campo 37 - COD_CTA
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Decimais = 0, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        /// <summary>
        /// Campo 38 - VL_ABAT_NT
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do abatimento não tributado e não comercial")]
        public decimal? VL_ABAT_NT { get; set; }
    }
}
