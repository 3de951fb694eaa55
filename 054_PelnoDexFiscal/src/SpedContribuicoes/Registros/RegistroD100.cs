using System;
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// AQUISIÇÃO DE SERVIÇOS DE TRANSPORTE - NOTA FISCAL DE SERVIÇO DE TRANSPORTE (CÓDIGO 07) E CONHECIMENTOS DE TRANSPORTE RODOVIÁRIO DE CARGAS (CÓDIGO 08), CONHECIMENTO DE TRANSPORTE DE CARGAS AVULSO (CÓDIGO 8B), AQUAVIÁRIO DE CARGAS (CÓDIGO 09), AÉREO (CÓDIGO 10), FERROVIÁRIO DE CARGAS (CÓDIGO 11), MULTIMODAL DE CARGAS (CÓDIGO 26), NOTA FISCAL DE TRANSPORTE FERROVIÁRIO DE CARGA (CÓDIGO 27) E CONHECIMENTO DE TRANSPORTE ELETRÔNICO – CT-e (CÓDIGO 57)
    /// </summary>
    [Registro("AQUISIÇÃO DE SERVIÇOS DE TRANSPORTE - NOTA FISCAL DE SERVIÇO DE TRANSPORTE (CÓDIGO 07) E CONHECIMENTOS DE TRANSPORTE RODOVIÁRIO DE CARGAS (CÓDIGO 08), CONHECIMENTO DE TRANSPORTE DE CARGAS AVULSO (CÓDIGO 8B), AQUAVIÁRIO DE CARGAS (CÓDIGO 09), AÉREO (CÓDIGO 10), FERROVIÁRIO DE CARGAS (CÓDIGO 11), MULTIMODAL DE CARGAS (CÓDIGO 26), NOTA FISCAL DE TRANSPORTE FERROVIÁRIO DE CARGA (CÓDIGO 27) E CONHECIMENTO DE TRANSPORTE ELETRÔNICO – CT-e (CÓDIGO 57)")]
    public class RegistroD100 : Registro
    {
        /// <summary>
        /// Builds an empty D100 with its tag and both child lists set up, so a caller can add D101
        /// and D105 entries straight away without a null check.
        /// </summary>
        public RegistroD100() : base()
        {
            // REG holds the record tag that identifies this line in the file. It is fixed here in
            // the constructor, so every D100 carries the same tag whatever other fields are set.
            REG = "D100";
            // The D101 children hold the PIS/PASEP side of this transport document. The property
            // has a private setter, so this list is the only instance; callers add to it but
            // cannot replace it.
            RegistroD101 = new RegistroList<RegistroD101>();
            // The D105 children hold the COFINS side, in parallel with the D101 entries. Like the
            // D101 list, it is created once here and cannot be replaced from outside.
            RegistroD105 = new RegistroList<RegistroD105>();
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
        /// Código do participante (campo 02 do Registro 0150)
        /// </summary>
        [CampoSped(Tamanho = 60, Descricao = "Código do participante (campo 02 do Registro 0150)")]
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
        [CampoSped(Tamanho = 3, Obrigatorio = false, Descricao = "Série do documento fiscal")]
        public string SER { get; set; }
        /// <summary>
        /// Subsérie do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 3, Obrigatorio = false, Descricao = "Subsérie do documento fiscal")]
        public string SUB { get; set; }
        /// <summary>
        /// Número do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo= TipoCampo.Numerico, Descricao = "Número do documento fiscal")]
        public string NUM_DOC { get; set; }
        /// <summary>
        /// Chave da Nota Fiscal Eletrônica ou da NFC-e
        /// </summary>
        [CampoSped(Tamanho = 44, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Chave da Nota Fiscal Eletrônica ou da NFC-e")]
        public string CHV_CTE { get; set; }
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
        /// Campo 16 (TP_CT-e)
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Tipo de Conhecimento de Transporte Eletrônico conforme definido no Manual de Integração do CT-e")]
        public string TP_CTE { get; set; }
        /// <summary>
        /// Chave do CT-e (Campo 17 - TP_CTE)
        /// </summary>
        [CampoSped(Tamanho=44, Tipo = TipoCampo.Numerico, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Chave do CT-e de referência cujos valores foram complementados (opção “1” do campo anterior) ou cujo débito foi anulado (opção “2” do campo anterior)")]
        public string CHV_CTE_REF { get; set; }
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
        /// Indicador do tipo de pagamento
        /// </summary>
        [CampoSped(Tamanho=1, Descricao = "Indicador do tipo de pagamento")]
        public string IND_FRT { get; set; }
        /// <summary>
        /// Valor total da prestação de serviço
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total da prestação de serviço")]
        public decimal VL_SERV { get; set; }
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
        /// Valor não-tributado do ICMS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor não-tributado do ICMS")]
        public decimal VL_NT { get; set; }
        /// <summary>
        /// Código da informação complementar do documento fiscal (campo 02 do Registro 0450)
        /// </summary>
        [CampoSped(Tamanho = 6, Obrigatorio = false, Descricao = "Código da informação complementar do documento fiscal (campo 02 do Registro 0450)")]
        public string COD_INF { get; set; }
        /// <summary>
        /// Código da conta analítica contábil debitada/creditada
        /// </summary>
        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }
        /// <summary>
        /// This bare CampoSped marks the child list as part of the record without giving a length
        /// or type, unlike the scalar fields above. The list therefore holds a group of D101
        /// records under this D100.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroD101> RegistroD101 { get; private set; }
        /// <summary>
        /// The D105 list is marked in the same way as the D101 list. It is declared after the D101
        /// list, and that order follows the D101-before-D105 numbering of the child records.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroD105> RegistroD105 { get; private set; }
    }
}
