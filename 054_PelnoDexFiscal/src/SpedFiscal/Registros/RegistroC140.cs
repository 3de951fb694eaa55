/*
 * Holds one C140 record and the C141 records beneath it. The constructor sets REG and creates an
 * empty C141 list, and the other properties are CampoSped-tagged auto-properties with no logic.
 * QTD_PARC and the number of C141 children are separate values, and nothing here keeps them equal.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Fatura (Código 01)
    /// </summary>
    [Registro("Fatura (Código 01)")]
    public class RegistroC140 : Registro
    {
        #region Construtor

        public RegistroC140()
            : base()
        {
            REG = "C140";
            // With an empty list at construction, a new record has zero C141 children until
            // callers add them.
            RegistroC141 = new RegistroList<RegistroC141>();
        }

        #endregion

        /// <summary>
        /// Campo 02 - IND_EMIT
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador do emitente do título")]
        public EmitenteFiscal IND_EMIT { get; set; }

        /// <summary>
        /// Campo 03 - IND_TIT
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "")]
        public TipoTituloFiscal IND_TIT { get; set; }

        /// <summary>
        /// Campo 04 - DESC_TIT
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Decimais = 0, Descricao = "Descrição complementar do título de crédito")]
        public string DESC_TIT { get; set; }

        /// <summary>
        /// Campo 05 - NUM_TIT
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = true, Decimais = 0, Descricao = "Número ou código identificador do título de crédito")]
        public string NUM_TIT { get; set; }

        /// <summary>
        /// Campo 06 - QTD_PARC
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Quantidade de parcelas a receber/pagar")]
        public int QTD_PARC { get; set; }

        /// <summary>
        /// Campo 07 - VL_TIT
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total dos títulos de créditos")]
        public decimal VL_TIT { get; set; }

        /// <summary>
        /// Unlike the value fields, this list carries CampoSped with no arguments, so its size,
        /// type and required flag are whatever the attribute's defaults are. The enum fields above
        /// are not nullable, so an unset IND_EMIT or IND_TIT holds the enum's zero value.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC141> RegistroC141 { get; set; }
    }
}
