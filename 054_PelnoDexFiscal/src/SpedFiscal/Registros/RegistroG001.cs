using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO G001 : Abertura do Bloco G.
    /// </summary>
    [Registro("Abertura do Bloco G")]
    public class RegistroG001 : Registro
    {
        // Construtor
        public RegistroG001()
        {
            // Block G has no children here, so it is always opened as SemDados unless a caller
            // changes IND_MOV.
            REG = "G001";
            IND_MOV = IndicadorMovimentoFiscal.SemDados;
        }

        /// <summary>
        /// Indicador do movimento bloco G
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimento")]
        public IndicadorMovimentoFiscal IND_MOV { get; set; }
    }
}
