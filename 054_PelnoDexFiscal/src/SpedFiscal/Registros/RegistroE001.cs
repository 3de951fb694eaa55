using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO E001 : Abertura do Bloco E.
    /// </summary>
    [Registro("Abertura do Bloco E")]
    public class RegistroE001 : Registro
    {
        // Construtor
        public RegistroE001()
        {
            // The block starts as SemDados, so a file with no E100 or E200 children still declares
            // an empty block; whoever adds records must switch IND_MOV.
            REG = "E001";
            IND_MOV = IndicadorMovimentoFiscal.SemDados;

            // Both lists are created up front so callers can Add without a null check. An empty
            // list simply writes no child lines.
            RegistroE100 = new RegistroList<RegistroE100>();
            RegistroE200 = new RegistroList<RegistroE200>();
        }

        /// <summary>
        /// Indicador do movimento bloco E
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimento")]
        public IndicadorMovimentoFiscal IND_MOV { get; set; }

        /// <summary>
        /// Lista de Períodos da Apuração do ICMS - Oerações Próprias
        /// 1 : Período de Apuração do ICMS
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroE100> RegistroE100 { get; set; }

        /// <summary>
        /// Lista de Períodos da Apuração do ICMS - Substituição Tributária
        /// 1 : Período de Apuração do ICMS - Substituição Tributária
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroE200> RegistroE200 { get; set; }
    }
}
