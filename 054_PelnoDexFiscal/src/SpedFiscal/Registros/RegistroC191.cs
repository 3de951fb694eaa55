/*
 * Holds one C191 record of three FCP amounts, placed under a C190 parent. The constructor sets
 * REG, there are no children, and VL_FCP_OP, VL_FCP_ST and VL_FCP_RET are required non-nullable
 * decimals declared with two decimals.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// INFORMAÇÕES DO FUNDO DE COMBATE À POBREZA – FCP – NA NFe (CÓDIGO 55) E NA NFC-E (CÓDIGO 65)
    /// </summary>
    [Registro("INFORMAÇÕES DO FUNDO DE COMBATE À POBREZA – FCP – NA NFe (CÓDIGO 55) E NA NFC-E (CÓDIGO 65)")]
    public class RegistroC191 : Registro
    {
        #region Construtor

        public RegistroC191()
            : base()
        {
            // Because none of the amounts is nullable, a record filled with only one FCP amount
            // still holds 0 in the other two. Nothing in the class ties these values to the parent
            // C190's totals.
            REG = "C191";
        }

        #endregion

        /// <summary>
        /// Campo 02 - VL_FCP_OP
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor do Fundo de Combate à Pobreza (FCP) vinculado à operação de substituição tributária, na combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_FCP_OP { get; set; }
        
        /// <summary>
        /// Campo 03 - VL_FCP_ST
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor do Fundo de Combate à Pobreza ST (FCPST) vinculado à operação de substituição tributária, na combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_FCP_ST { get; set; }
        
        /// <summary>
        /// Campo 04 - VL_FCP_RET
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor relativo ao Fundo de Combate à Pobreza (FCP) retido anteriormente nas operações com Substituição Tributárias, na combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_FCP_RET { get; set; }
    }
}
