/*
 * Holds one C400 record and the C405 records beneath it. The constructor sets REG and creates an
 * empty C405 list. COD_MOD, ECF_MOD, ECF_FAB and ECF_CX are string auto-properties with CampoSped
 * size and type metadata, and none of them is validated.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Equipamento ECF (Código 02, 2D e 60)
    /// </summary>
    [Registro("Equipamento ECF (Código 02, 2D e 60)")]
    public class RegistroC400 : Registro
    {
        #region Construtor

        public RegistroC400()
            : base()
        {
            REG = "C400";
            // An empty list at construction lets C405 children be added right away without a null
            // check.
            RegistroC405 = new RegistroList<RegistroC405>();
        }

        #endregion

        /// <summary>
        /// Campo 02 - COD_MOD
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código do modelo do documento fiscal")]
        public string COD_MOD { get; set; }

        /// <summary>
        /// Campo 03 - ECF_MOD
        /// </summary>
        [CampoSped(Tamanho = 20, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Modelo do equipamento")]
        public string ECF_MOD { get; set; }

        /// <summary>
        /// Campo 04 - ECF_FAB
        /// </summary>
        [CampoSped(Tamanho = 21, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número de série de fabricação do ECF")]
        public string ECF_FAB { get; set; }

        /// <summary>
        /// Campo 05 - ECF_CX
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número de caixa atribuído ao ECF")]
        public string ECF_CX { get; set; }

        /// <summary>
        /// ECF_FAB is declared with size 21 here, as in C114, but no code links a C114 coupon to
        /// the C400 with the same serial number.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC405> RegistroC405 { get; set; }

    }
}
