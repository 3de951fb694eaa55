/*
 * Holds one C110 record as a plain data object. The constructor writes its code into the inherited
 * REG and creates an empty list for C114 child records. The properties only carry CampoSped
 * metadata: size, type and whether the field is required.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Informação Complementar da Nota Fiscal (Código 01, 1B, 04 e 55)
    /// </summary>
    [Registro("Informação Complementar da Nota Fiscal (Código 01, 1B, 04 e 55)")]
    public class RegistroC110 : Registro
    {
        #region Construtor

        public RegistroC110()
            : base()
        {
            REG = "C110";
            // Because the list starts empty, callers can add C114 children without a null check,
            // though the public setter can still replace it.
            RegistroC114 = new RegistroList<RegistroC114>();
        }

        #endregion
        
        /// <summary>
        /// Campo 02 - COD_INF
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Código da informação complementar do documento fiscal (campo 02 do Registro 0450)")]
        public string COD_INF { get; set; }

        /// <summary>
        /// Campo 03 - TXT_COMPL
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Decimais = 0, Descricao = "Descrição complementar do código de referência")]
        public string TXT_COMPL { get; set; }

        [CampoSped]
        public RegistroList<RegistroC114> RegistroC114 { get; set; }
    }
}
