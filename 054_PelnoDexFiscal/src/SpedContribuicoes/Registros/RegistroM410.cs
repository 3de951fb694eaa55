/*
 * Holds one M410 record, which details a single revenue nature code (NAT_REC) and its gross
 * revenue under an M400. The constructor only sets REG to "M410", and every field is a plain
 * property that the caller fills.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("DETALHAMENTO DAS RECEITAS ISENTAS, NÃO ALCANÇADAS PELA INCIDÊNCIA DA CONTRIBUIÇÃO, SUJEITAS A ALÍQUOTA ZERO OU DE VENDAS COM SUSPENSÃO – PIS/PASEP")]
    public class RegistroM410 : Registro
    {
        public RegistroM410()
        {
            REG = "M410";
        }

        /// <summary>
        /// The code is kept as a string so that any leading zeros survive, and the attribute
        /// declares an exact width of three characters.
        /// </summary>
        [CampoSped(Tamanho = 3, PreencherQuantidadeExata = true, Descricao = @"Natureza da Receita, conforme relação constante nas Tabelas de Detalhamento da Natureza da Receita por Situação Tributária")]
        public string NAT_REC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor da receita bruta no período, relativo a natureza da receita (NAT_REC)")]
        public decimal VL_REC { get; set; }

        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = @"Descrição Complementar da Natureza da Receita")]
        public string DESC_COMPL { get; set; }
    }
}
