using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO H001 : Abertura do Bloco H.
    /// </summary>
    [Registro("Abertura do Bloco H")]
    public class RegistroH001 : Registro
    {
        // Construtor
        public RegistroH001()
        {
            // The inventory block defaults to SemDados. A caller that adds H005 entries must also
            // set IND_MOV, or the block claims to have no data while it carries lines.
            REG = "H001";
            IND_MOV = IndicadorMovimentoFiscal.SemDados;

            // The list starts empty, so callers can Add without a null check.
            RegistroH005 = new RegistroList<RegistroH005>();
        }

        /// <summary>
        /// Indicador do movimento bloco H
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimento")]
        public IndicadorMovimentoFiscal IND_MOV { get; set; }

        /// <summary>
        /// Lista de Totais do Inventário
        /// 1 : Totais do Inventário
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroH005> RegistroH005 { get; set; }
    }
}
