/*
 * Declares the D001 record that opens block D, carrying a movement indicator plus lists of D100
 * and D500 child records.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Registro Abertura do Bloco D
    /// </summary>
    [Registro("Abertura do Bloco D")]
    public class RegistroD001 : Registro
    {
        public RegistroD001()
        {
            this.REG = "D001";

            // IND_MOV starts as SemDados and both lists start empty but non-null; nothing here
            // updates IND_MOV when children are added, so callers must change it themselves.
            this.IND_MOV = IndicadorMovimentoFiscal.SemDados;

            this.RegistroD100 = new RegistroList<RegistroD100>();
            this.RegistroD500 = new RegistroList<RegistroD500>();
        }

        #region Propriedades

        /// <summary>
        /// Campo 02: Indicador de movimento.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico,
                    PreencherQuantidadeExata = true, Obrigatorio = true,
                    Descricao = "Indicador de movimento")]
        public IndicadorMovimentoFiscal IND_MOV { get; set; }

        [CampoSped()]
        public RegistroList<RegistroD100> RegistroD100 { get; set; }
        [CampoSped()]
        public RegistroList<RegistroD500> RegistroD500 { get; set; }

        #endregion
    }
}
