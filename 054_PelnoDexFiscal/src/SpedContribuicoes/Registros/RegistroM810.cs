/*
 * Record M810 as a Registro subclass whose CampoSped-tagged properties
 * CampoSpedAttribute.GetValorFormatado turns into field text, with REG fixed to "M810" by the
 * constructor.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros {
    /// <summary>
    /// DETALHAMENTO DAS RECEITAS ISENTAS, NÃO ALCANÇADAS PELA INCIDÊNCIA DA CONTRIBUIÇÃO, SUJEITAS A ALÍQUOTA ZERO OU DE VENDAS COM SUSPENSÃO – COFINS
    /// </summary>
    [Registro("DETALHAMENTO DAS RECEITAS ISENTAS, NÃO ALCANÇADAS PELA INCIDÊNCIA DA CONTRIBUIÇÃO, SUJEITAS A ALÍQUOTA ZERO OU DE VENDAS COM SUSPENSÃO – COFINS")]
    public class RegistroM810 : Registro {
        public RegistroM810() {
            this.REG = "M810";
        }
        /// <summary>
        /// Required and exactly three characters: a shorter code is padded with spaces on the right
        /// up to 3 before the length limit applies.
        /// </summary>
        [CampoSped(Tamanho = 3, PreencherQuantidadeExata = true, Descricao = "Natureza da Receita, conforme relação constante nas Tabelas de Detalhamento da Natureza da Receita por Situação Tributária")]
        public string NAT_REC { get; set; }
        /// <summary>
        /// Required decimal with the default 2 places; since a decimal is never null, this field
        /// always formats, zero included.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da receita bruta no período, relativo a natureza da receita (NAT_REC)")]
        public System.Decimal VL_REC { get; set; }
        /// <summary>
        /// Optional, so a null value yields null. Numerico has no effect here because exact-width
        /// padding is off, leaving only the 60-character limit.
        /// </summary>
        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }
        [CampoSped(Obrigatorio = false, Descricao = "Descrição Complementar da Natureza da Receita")]
        public string DESC_COMPL { get; set; }
    }
}
