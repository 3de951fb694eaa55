/*
 * Holds one C405 record and three child lists, C420, C460 and C490. The constructor sets REG and
 * creates all three lists empty, and the value fields are CampoSped-tagged auto-properties with no
 * logic. CRO, CRZ and NUM_COO_FIN are int rather than string, so unlike the string code fields
 * elsewhere they keep no leading zeros: 000123 is stored as 123.
 */
using System;
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Redução Z (Código 02, 2D e 60)
    /// </summary>
    [Registro("Redução Z (Código 02, 2D e 60)")]
    public class RegistroC405 : Registro
    {
        #region Construtor

        public RegistroC405()
            : base()
        {
            REG = "C405";
            RegistroC420 = new RegistroList<RegistroC420>();
            RegistroC460 = new RegistroList<RegistroC460>();
            // All three lists exist from construction and start empty, so a record with no C460
            // data simply has zero entries in that list.
            RegistroC490 = new RegistroList<RegistroC490>();
        }

        #endregion

        /// <summary>
        /// Campo 02 - DT_DOC
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data do movimento a que se refere a redução Z")]
        public DateTime DT_DOC { get; set; }

        /// <summary>
        /// Campo 03 - CRO
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Posição do Contador de Reinício de Operação")]
        public int CRO { get; set; }

        /// <summary>
        /// Campo 04 - CRZ
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Posição do Contador de Redução Z")]
        public int CRZ { get; set; }

        /// <summary>
        /// Campo 05 - NUM_COO_FIN
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número do Contador de Ordem de Operação do último documento emitido no dia (Número do COO na Redução Z)")]
        public int NUM_COO_FIN { get; set; }

        /// <summary>
        /// Campo 06 - GT_FIN
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor do Grante Total Final")]
        public decimal GT_FIN { get; set; }

        /// <summary>
        /// Campo 07 - VL_BRT
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor da venda bruta")]
        public decimal VL_BRT { get; set; }
        
        /// <summary>
        /// The three child lists carry CampoSped with no arguments, so their metadata comes from
        /// the attribute's defaults. GT_FIN and VL_BRT above are required decimals that read 0 when
        /// unset.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC420> RegistroC420 { get; set; }
        
        [CampoSped]
        public RegistroList<RegistroC460> RegistroC460 { get; set; }
        
        [CampoSped]
        public RegistroList<RegistroC490> RegistroC490 { get; set; }

    }
}
