/*
 * Holds one C114 record as a plain data object with no child records. The constructor only sets
 * REG, and each property is an auto-property tagged with CampoSped metadata. The class does no
 * checking, so a NUM_DOC longer than its declared nine characters, or a missing ECF_FAB, is stored
 * exactly as given.
 */
using PelnoDex.Fiscal.Attributes;
using System;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Cupom Fiscal Referenciado
    /// </summary>
    [Registro("Cupom Fiscal Referenciado")]
    public class RegistroC114 : Registro
    {
        #region Construtor

        public RegistroC114()
            : base()
        {
            // COD_MOD, ECF_CX and NUM_DOC are declared Numerico but stored as strings, so a
            // leading zero such as the one in "02" is kept. DT_DOC is a non-nullable DateTime, so
            // if it is never set it holds DateTime.MinValue rather than null.
            REG = "C114";
        }

        #endregion

        /// <summary>
        /// Campo 02 - COD_MOD
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código do modelo do documento fiscal")]
        public string COD_MOD { get; set; }

        /// <summary>
        /// Campo 03 - ECF_FAB
        /// </summary>
        [CampoSped(Tamanho = 21, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número de série de fabricação do ECF")]
        public string ECF_FAB { get; set; }

        /// <summary>
        /// Campo 04 - ECF_CX
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número do caixa atribuído ao ECF")]
        public string ECF_CX { get; set; }

        /// <summary>
        /// Campo 05 - NUM_DOC
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número do documento fiscal")]
        public string NUM_DOC { get; set; }

        /// <summary>
        /// Campo 06 - DT_DOC
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data da emissão do documento fiscal")]
        public DateTime DT_DOC { get; set; }

    }
}
