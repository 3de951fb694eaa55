/*
 * Declares block B's opening and closing records: the opening defaults its movement indicator to
 * SemDados, and only code inside this assembly can build the closing, because its constructor is
 * internal.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    #region REGISTRO_B001
    [Registro("ABERTURA DO BLOCO B")]
    public class RegistroB001 : Registro
    {
        public RegistroB001()
        {
            this.REG = "B001";
            this.IND_MOV = IndicadorMovimentoFiscal.SemDados;
        }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimento")]
        public IndicadorMovimentoFiscal IND_MOV { get; set; }
    }
    #endregion

    #region REGISTRO_B990
    [Registro("ENCERRAMENTO DO BLOCO B")]
    public class RegistroB990 : BlockTotalRecord
    {
        internal RegistroB990()
        {
            this.REG = "B990";
        }
    }
    #endregion
}
