using System;
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// RESUMO DA ESCRITURAÇÃO DIÁRIA – PRESTAÇÃO DE SERVIÇOS DE TRANSPORTE - NOTA FISCAL DE SERVIÇO DE TRANSPORTE (CÓDIGO 07) E CONHECIMENTOS DE TRANSPORTE RODOVIÁRIO DE CARGAS (CÓDIGO 08), CONHECIMENTO DE TRANSPORTE DE CARGAS AVULSO (CÓDIGO 8B), AQUAVIÁRIO DE CARGAS (CÓDIGO 09), AÉREO (CÓDIGO 10), FERROVIÁRIO DE CARGAS (CÓDIGO 11), MULTIMODAL DE CARGAS (CÓDIGO 26), NOTA FISCAL DE TRANSPORTE FERROVIÁRIO DE CARGA (CÓDIGO 27) E CONHECIMENTO DE TRANSPORTE ELETRÔNICO – CT-e (CÓDIGO 57)
    /// </summary>
    [Registro("RESUMO DA ESCRITURAÇÃO DIÁRIA – PRESTAÇÃO DE SERVIÇOS DE TRANSPORTE - NOTA FISCAL DE SERVIÇO DE TRANSPORTE (CÓDIGO 07) E CONHECIMENTOS DE TRANSPORTE RODOVIÁRIO DE CARGAS (CÓDIGO 08), CONHECIMENTO DE TRANSPORTE DE CARGAS AVULSO (CÓDIGO 8B), AQUAVIÁRIO DE CARGAS (CÓDIGO 09), AÉREO (CÓDIGO 10), FERROVIÁRIO DE CARGAS (CÓDIGO 11), MULTIMODAL DE CARGAS (CÓDIGO 26), NOTA FISCAL DE TRANSPORTE FERROVIÁRIO DE CARGA (CÓDIGO 27) E CONHECIMENTO DE TRANSPORTE ELETRÔNICO – CT-e (CÓDIGO 57)")]
    public class RegistroD200 : Registro
    {
        /// <summary>
        /// Builds an empty D200 daily summary with its tag and both totalisation lists set up.
        /// Unlike D100, this record holds a range of documents, from NUM_DOC_INI to NUM_DOC_FIN,
        /// for one model, series and subseries on one day.
        /// </summary>
        public RegistroD200()
        {
            // This tag identifies the daily transport summary line. It is fixed for every instance
            // of the class.
            REG = "D200";
            // The D201 children hold the PIS/PASEP totals for this summary. The list is created
            // once here, and its private setter means callers cannot replace it.
            RegistroD201 = new RegistroList<RegistroD201>();
            // The D205 children hold the COFINS totals, in parallel with the D201 entries. This
            // list is also created once and cannot be replaced.
            RegistroD205 = new RegistroList<RegistroD205>();
        }
        /// <summary>
        /// Código do modelo do documento fiscal, conforme a Tabela 4.1.1
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código do modelo do documento fiscal, conforme a Tabela 4.1.1")]
        public string COD_MOD { get; set; }
        /// <summary>
        /// Código da situação do documento fiscal, conforme a Tabela 4.1.2
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código da situação do documento fiscal, conforme a Tabela 4.1.2")]
        public string COD_SIT { get; set; }
        /// <summary>
        /// Série do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 4, Obrigatorio = false, Descricao = "Série do documento fiscal")]
        public string SER { get; set; }
        /// <summary>
        /// Subsérie do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 3, Obrigatorio = false, Descricao = "Subsérie do documento fiscal")]
        public string SUB { get; set; }
        /// <summary>
        /// Número do documento fiscal inicial emitido no período (mesmo modelo, série e subsérie)
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico, Descricao = "Número do documento fiscal inicial emitido no período (mesmo modelo, série e subsérie)")]
        public string NUM_DOC_INI { get; set; }
        /// <summary>
        /// Número do documento fiscal final emitido no período (mesmo modelo, série e subsérie)
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico, Descricao = "Número do documento fiscal final emitido no período (mesmo modelo, série e subsérie)")]
        public string NUM_DOC_FIN { get; set; }
        /// <summary>
        /// Código Fiscal de Operação e Prestação conforme tabela indicada no item 4.2.2
        /// </summary>
        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código Fiscal de Operação e Prestação conforme tabela indicada no item 4.2.2")]
        public string CFOP { get; set; }
        /// <summary>
        /// Data da emissão do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data da emissão do documento fiscal")]
        public DateTime DT_REF { get; set; }
        /// <summary>
        /// Valor total do documento fiscal
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total do documento fiscal")]
        public decimal VL_DOC { get; set; }
        /// <summary>
        /// Valor total do desconto
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do desconto")]
        public decimal VL_DESC { get; set; }
        /// <summary>
        /// Marks the D201 list as the group of PIS/PASEP totalisation records under this D200.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroD201> RegistroD201 { get; private set; }
        /// <summary>
        /// Marks the D205 list as the group of COFINS totalisation records. It comes after the D201
        /// list, following the order of the child records.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroD205> RegistroD205 { get; private set; }

    }
}
