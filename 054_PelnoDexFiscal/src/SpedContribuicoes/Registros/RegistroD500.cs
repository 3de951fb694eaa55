using System;
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// NOTA FISCAL DE SERVIÇO DE COMUNICAÇÃO (CÓDIGO 21) E NOTA FISCAL DE SERVIÇO DE TELECOMUNICAÇÃO (CÓDIGO 22) – DOCUMENTOS DE AQUISIÇÃO COM DIREITO A CRÉDITO
    /// </summary>
    [Registro("NOTA FISCAL DE SERVIÇO DE COMUNICAÇÃO (CÓDIGO 21) E NOTA FISCAL DE SERVIÇO DE TELECOMUNICAÇÃO (CÓDIGO 22) – DOCUMENTOS DE AQUISIÇÃO COM DIREITO A CRÉDITO")]
    public class RegistroD500 : Registro
    {
        /// <summary>
        /// Builds an empty D500 for a bought communication or telecommunication document, with its
        /// tag and both tax complement lists set up. Callers can add D501 and D505 entries without
        /// a null check.
        /// </summary>
        public RegistroD500():base()
        {
            // This tag identifies the communication-service document line. It is fixed for every
            // instance of the class.
            REG = "D500";
            // The D501 children hold the PIS/PASEP side of this document. The list is created once
            // here, and its private setter means callers cannot replace it.
            RegistroD501 = new RegistroList<RegistroD501>();
            // The D505 children hold the COFINS side, in parallel with the D501 entries. This list
            // is also created once and cannot be replaced.
            RegistroD505 = new RegistroList<RegistroD505>();
        }
        /// <summary>
        /// Indicador do tipo de operação
        /// </summary>
        [CampoSped(Tamanho = 1, PreencherQuantidadeExata = true, Descricao = "Indicador do tipo de operação")]
        public IndicadorOperacaoNotasEspeciais IND_OPER { get; set; }
        /// <summary>
        /// Indicador do emitente do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 1, PreencherQuantidadeExata = true, Descricao = "Indicador do emitente do documento fiscal")]
        public IndicadorEmissao IND_EMIT { get; set; }
        /// <summary>
        /// Código do participante
        /// </summary>
        [CampoSped(Tamanho = 60, Descricao = "Indicador do tipo de operação")]
        public string COD_PART { get; set; }
        /// <summary>
        /// Código do modelo do documento fiscal, conforme a Tabela 4.1.1
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código do modelo do documento fiscal, conforme a Tabela 4.1.1")]
        public string COD_MOD { get; set; }
        /// <summary>
        /// Código da situação do documento fiscal, conforme a Tabela 4.1.2
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código da situação do documento fiscal, conforme a Tabela 4.1.2")]
        public EnumsFiscal.SituacaoDoctoFiscal COD_SIT { get; set; }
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
        /// Número do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico, Descricao = "Número do documento fiscal")]
        public string NUM_DOC { get; set; }
        /// <summary>
        /// Data da emissão do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data da emissão do documento fiscal")]
        public DateTime DT_DOC { get; set; }
        /// <summary>
        /// Data da entrada ou da saída
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Data da entrada ou da saída")]
        public DateTime DT_A_P { get; set; }
        /// <summary>
        /// Valor total do documento fiscal
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Indicador do tipo de operação")]
        public decimal VL_DOC { get; set; }
        /// <summary>
        /// Valor total do desconto
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do desconto")]
        public decimal VL_DESC { get; set; }
        /// <summary>
        /// Valor da prestação de serviços
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor da prestação de serviços")]
        public decimal VL_SERV { get; set; }
        /// <summary>
        /// Valor total dos serviços não-tributados pelo ICMS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total dos serviços não-tributados pelo ICMS")]
        public decimal VL_SERV_NT { get; set; }
        /// <summary>
        /// Valores cobrados em nome de terceiros
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valores cobrados em nome de terceiros")]
        public decimal VL_TERC { get; set; }
        /// <summary>
        /// Valor de outras despesas
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor de outras despesas")]
        public decimal VL_DA { get; set; }
        /// <summary>
        /// Valor da base de cálculo do ICMS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do ICMS")]
        public decimal VL_BC_ICMS { get; set; }
        /// <summary>
        /// Valor do ICMS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor do ICMS")]
        public decimal VL_ICMS { get; set; }
        /// <summary>
        /// Código da informação complementar (campo 02 do Registro 0450)
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Caractere, Descricao = "Código da informação complementar (campo 02 do Registro 0450)")]
        public string COD_INF { get; set; }
        /// <summary>
        /// Valor total do PIS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do PIS")]
        public decimal VL_PIS { get; set; }
        /// <summary>
        /// Valor total da COFINS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total da COFINS")]
        public decimal VL_COFINS { get; set; }
        /// <summary>
        /// Chave do Documento Fiscal Eletrônico
        /// </summary>
        [CampoSped(Tamanho = 44, Obrigatorio = false, Tipo = TipoCampo.Caractere, Descricao = "Chave do Documento Fiscal Eletrônico")]
        public string CHV_DOC_E { get; set; }
        /// <summary>
        /// Marks the D501 list as the group of PIS/PASEP complement records under this D500.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroD501> RegistroD501 { get; private set; }
        /// <summary>
        /// Marks the D505 list as the group of COFINS complement records. It comes after the D501
        /// list, following the order of the child records.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroD505> RegistroD505 { get; private set; }

    }
}
