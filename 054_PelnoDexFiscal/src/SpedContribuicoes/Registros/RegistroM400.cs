/*
 * Holds one M400 record for PIS/PASEP. It carries a CST, the period's total gross revenue, an
 * optional account and description, and the M410 detail records under it. The constructor sets REG
 * to "M400" and creates an empty M410 list and an empty string-keyed dictionary of M410 records,
 * so neither is null on a new instance.
 */
using System.Collections.Generic;
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("CONSOLIDAÇÃO DA CONTRIBUIÇÃO PARA O PIS/PASEP DO PERÍODO")]
    public class RegistroM400 : Registro
    {
        public RegistroM400()
        {
            REG = "M400";
            RegistroM410 = new RegistroList<RegistroM410>();
            DictionaryRegistroM410 = new Dictionary<string, RegistroM410>();
        }

        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = @"Código de Situação Tributária – CST das demais receitas auferidas no período, sem incidência da contribuição, ou sem contribuição apurada a pagar, conforme a Tabela 4.3.3")]
        public string CST_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor total da receita bruta no período")]
        public decimal VL_TOT_REC { get; set; }

        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = @"Descrição Complementar da Natureza da Receita")]
        public string DESC_COMPL { get; set; }

        [CampoSped]
        public RegistroList<RegistroM410> RegistroM410 { get; private set; }
        /// <summary>
        /// This dictionary carries no CampoSped attribute, unlike the list. The class does not link
        /// the two, so a record added to one is not added to the other. Its public setter also lets
        /// a caller replace the dictionary outright.
        /// </summary>
        public Dictionary<string, RegistroM410> DictionaryRegistroM410 { get; set; }
    }
}
