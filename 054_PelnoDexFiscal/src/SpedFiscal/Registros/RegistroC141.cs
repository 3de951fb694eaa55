/*
 * Holds one C141 record as a plain data object: the constructor only sets REG, and NUM_PARC,
 * DT_VCTO and VL_PARC are CampoSped-tagged auto-properties.
 */
using PelnoDex.Fiscal.Attributes;
using System;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// VENCIMENTO DA FATURA (CÓDIGO 01)
    /// </summary>
    [Registro("VENCIMENTO DA FATURA (CÓDIGO 01)")]
    public class RegistroC141 : Registro
    {
        #region Construtor

        public RegistroC141()
            : base()
        {
            // All three fields are declared required, yet none can signal "missing". If never set,
            // VL_PARC reads 0 and DT_VCTO reads DateTime.MinValue. NUM_PARC stays a string, so
            // "01" keeps its leading zero.
            REG = "C141";
        }

        #endregion

        /// <summary>
        /// Campo 02 - NUM_PARC
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número da parcela a receber/pagar")]
        public string NUM_PARC { get; set; }

        /// <summary>
        /// Campo 03 - DT_VCTO
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data de vencimento da parcela")]
        public DateTime DT_VCTO { get; set; }

        /// <summary>
        /// Campo 04 - VL_PARC
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor da parcela a receber/pagar")]
        public decimal VL_PARC { get; set; }

    }
}
