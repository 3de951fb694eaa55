/*
 * Holds one C190 record, whose amounts are described per combination of CST_ICMS, CFOP and
 * ALIQ_ICMS, together with its C191 children. The constructor sets REG and creates an empty C191
 * list, and the value fields are CampoSped-tagged auto-properties. Unlike C170, every amount here
 * is a required non-nullable decimal, so an absent tax reads as 0 rather than null. The class
 * neither sums item values into these totals nor checks that its combination is unique among
 * sibling records.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Registro Analítico do Documento (Código 01, 1B, 04, 55 e 65)
    /// </summary>
    [Registro("Registro Analítico do Documento (Código 01, 1B, 04, 55 e 65)")]
    public class RegistroC190 : Registro
    {
        #region Construtor

        public RegistroC190()
            : base()
        {
            // Nothing is computed here. With VL_BC_ICMS 1000.00 and ALIQ_ICMS 18.00, VL_ICMS holds
            // only what the caller stored. ALIQ_ICMS is a required decimal here but optional
            // (decimal?) on C170, so a null item rate has to become a concrete value such as 0
            // before it can fill this record.
            REG = "C190";
            // Starting empty means a C190 without FCP data simply has zero C191 children; callers
            // add to this list, though the public setter allows replacing it.
            RegistroC191 = new RegistroList<RegistroC191>();
        }

        #endregion

        /// <summary>
        /// Campo 02 - CST_ICMS
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código da situação tributária do ICMS")]
        public string CST_ICMS { get; set; }

        /// <summary>
        /// Campo 03 - CFOP
        /// </summary>
        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código fiscal de operação e prestação do agrupamento de itens")]
        public string CFOP { get; set; }

        /// <summary>
        /// Campo 04 - ALIQ_ICMS
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 2, Descricao = "Alíquota do ICMS")]
        public decimal ALIQ_ICMS { get; set; }

        /// <summary>
        /// Campo 05 - VL_OPR
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor da operação na combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_OPR { get; set; }

        /// <summary>
        /// Campo 06 - VL_BC_ICMS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Parcela correspondente ao 'Valor da base de cálculo do ICMS' referente à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_BC_ICMS { get; set; }

        /// <summary>
        /// Campo 07 - VL_ICMS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Parcela correspondente ao 'Valor do ICMS' referente à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_ICMS { get; set; }

        /// <summary>
        /// Campo 08 - VL_BC_ICMS_ST
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Parcela correspondente ao 'Valor da base de cálculo do ICMS' da substituição tributária referente à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_BC_ICMS_ST { get; set; }

        /// <summary>
        /// Campo 09 - VL_ICMS_ST
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Parcela correspondente ao valor creditado/debitado do ICMS da substituição tributária, referente à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_ICMS_ST { get; set; }

        /// <summary>
        /// Campo 10 - VL_RED_BC
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor não tributado em função da redução da base de cálculo do ICMS, referente à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_RED_BC { get; set; }

        /// <summary>
        /// Campo 11 - VL_IPI
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Parcela correspondente ao 'Valor do IPI' referente à combinação CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_IPI { get; set; }

        /// <summary>
        /// Campo 12 - COD_OBS
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Código da observação do lançamento fiscal")]
        public string COD_OBS { get; set; }

        /// <summary>
        /// The list carries CampoSped with no arguments, so its metadata comes from the attribute's
        /// defaults rather than from explicit size, type or required settings like those on the
        /// scalar fields.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC191> RegistroC191 { get; set; }
    }
}
