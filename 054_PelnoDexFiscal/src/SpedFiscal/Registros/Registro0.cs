/*
 * Defines the opening records of blocks 0 and 1 and the closing record of block 0 for the SPED
 * Fiscal file, each setting its REG code in its constructor.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    #region REGISTRO_0001
    [Registro("ABERTURA DO BLOCO 0")]
    public class Registro0001 : Registro
    {
        public Registro0001()
        {
            this.REG = "0001";
            // Block 0 starts as ComDados while block 1 starts as SemDados; callers change IND_MOV
            // when the block's content differs from that default.
            this.IND_MOV = IndicadorMovimentoFiscal.ComDados;
        }

        /// <summary>
        /// IND_MOV is written as one required numeric digit, filled to its exact length.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimento")]
        public IndicadorMovimentoFiscal IND_MOV { get; set; }
    }
    #endregion

    #region REGISTRO_0990
    [Registro("ENCERRAMENTO DO BLOCO 0")]
    public class Registro0990 : BlockTotalRecord
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the closing
        /// record.
        /// </summary>
        internal Registro0990()
        {
            this.REG = "0990";
        }
    }
    #endregion

    #region REGISTRO_1001
    [Registro("ABERTURA DO BLOCO 1")]
    public class Registro1001 : Registro
    {
        public Registro1001()
        {
            this.REG = "1001";
            this.IND_MOV = IndicadorMovimentoFiscal.SemDados;
        }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimento")]
        public IndicadorMovimentoFiscal IND_MOV { get; set; }
    }
    #endregion
}
