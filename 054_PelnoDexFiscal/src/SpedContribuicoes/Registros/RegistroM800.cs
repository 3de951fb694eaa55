/*
 * Holds one M800 record for COFINS, built the same way as M400: a CST, total gross revenue, an
 * optional account and description, and its M810 details. The constructor sets REG to "M800" and
 * creates an empty M810 list and an empty string-keyed dictionary of M810 records.
 */
using PelnoDex.Fiscal.Attributes;
using System.Collections.Generic;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("CONSOLIDAÇÃO DA CONTRIBUIÇÃO PARA O COFINS DO PERÍODO")]
    public class RegistroM800 : Registro
    {
        public RegistroM800()
        {
            REG = "M800";
            RegistroM810 = new RegistroList<RegistroM810>();
            DictionaryRegistroM810 = new Dictionary<string, RegistroM810>();
        }

        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = @"Código de Situação Tributária – CST das demais receitas auferidas no período, sem incidência da contribuição, ou sem contribuição apurada a pagar, conforme a Tabela 4.3.3")]
        public string CST_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor total da receita bruta no período")]
        public decimal VL_TOT_REC { get; set; }

        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = @"Descrição Complementar da Natureza da Receita")]
        public string DESC_COMPL { get; set; }

        [CampoSped]
        public RegistroList<RegistroM810> RegistroM810 { get; private set; }
        /// <summary>
        /// Unlike M400's dictionary, this one has a private setter, so the instance made in the
        /// constructor stays in place. The class still does not keep it in step with the list.
        /// </summary>
        public Dictionary<string, RegistroM810> DictionaryRegistroM810 { get; private set; }
    }
}
