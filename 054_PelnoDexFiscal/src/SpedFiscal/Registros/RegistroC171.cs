/*
 * Holds one C171 record with no children: the constructor sets REG, and NUM_TANQUE stays a string
 * so a value like "007" keeps its zeros. QTD is a required decimal declared with three decimals;
 * it reads 0 when unset and is not rounded by the class.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Armazenamento de Combustíveis (código 01,55)
    /// </summary>
    [Registro("Armazenamento de Combustíveis (código 01,55)")]
    public class RegistroC171 : Registro
    {
        #region Construtor

        public RegistroC171()
            : base()
        {
            REG = "C171";
        }

        #endregion

        /// <summary>
        /// Campo 02 - NUM_TANQUE
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Tanque onde foi armazenado o combustível")]
        public string NUM_TANQUE { get; set; }

        /// <summary>
        /// Campo 03 - QTD
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Quantidade ou volume armazenado")]
        public decimal QTD { get; set; }
    }
}
