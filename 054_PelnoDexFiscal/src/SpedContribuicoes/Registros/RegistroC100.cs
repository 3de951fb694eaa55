using System;

using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// Registro C100 – Documento – Nota Fiscal (código 01), Nota Fiscal Avulsa (código 1B), Nota Fiscal de Produtor (código 04) e NF-e (código 55)
    /// </summary>
    [Registro("Documento - Nota Fiscal (código 01), Nota Fiscal Avulsa (código 1B), Nota Fiscal de Produtor (código 04) e NF-e (código 55)")]
    public class RegistroC100 : Registro
    {
        /// <summary>
        /// C100 owns its item (C170) and consolidation (C175) lists. Both are created empty here,
        /// and the private setters mean they are never swapped for null.
        /// </summary>
        public RegistroC100()
        {
            // This code marks the line as a goods invoice; unlike A100, most money and date fields
            // here are nullable, so a field left unset can stay empty in the output instead of
            // coming out as zero.
            this.REG = "C100";

            // Items go in this list; a document with no C170 entries still writes its C100 line.
            this.RegistroC170 = new RegistroList<RegistroC170>();
            // C175 sits alongside C170 under the same document, and both lists start empty.
            this.RegistroC175 = new RegistroList<RegistroC175>();
        }

        /// <summary>
        /// Campo 02 – IND_ESCRI - Indicador do tipo de operação:
        /// 0 - Entrada;
        /// 1 – Saída
        /// </summary> 		
        [CampoSped(Tamanho = 1, PreencherQuantidadeExata = true, Descricao = "Indicador do tipo de operação")]
        public IndicadorOperacao IND_ESCRI { get; set; }

        /// <summary>
        /// Campo 03 – IND_EMIT – Indicador do emitente do documento fiscal:
        /// 0 - Emissão própria
        /// 1 - Terceiros
        /// </summary>
        [CampoSped(Tamanho = 1, PreencherQuantidadeExata = true, Descricao = "Indicador do emitente do documento fiscal")]
        public IndicadorEmissao IND_EMIT { get; set; }
        
        /// <summary>
        ///  Campo 04 - COD_PART – Código do participante (campo 02 do Registro 0150):
        ///  Para o participante do documento, de acordo com o campo IND_EMIT;
        ///  Caso o participante seja pessoa física (cliente consumidor), deverá ser gerada uma ID para o cliente e o mesmo deve ser cadastrado no registro 0150.
        ///  Para operações de saídas de não participantes do arquivo, pode ser gerado o registro 0150 com CNPJ e CPF zerados e a Descrição da Razão Social com a descrição “Não Participante”;
        /// </summary>
        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Indicador do tipo de operação")]
        public String COD_PART { get; set; }

        /// <summary>
        /// Campo 05 – COD_MOD - Código do modelo do documento fiscal, conforme a Tabela 4.1.1
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código do modelo do documento fiscal, conforme a Tabela 4.1.1")]
        public String COD_MOD { get; set; }

        /// <summary>
        /// Campo 06 – COD_SIT – Código da situação do documento fiscal, conforme a tabela 4.1.2:
        /// 0 – Documento regular
        /// 
        /// 1 – Escrituração extemporânea de documento regular
        /// Observação: Documento que não foi apresentado no tempo devido, mas modificaram dados de escritas
        /// que influenciam nos cálculos de PIS e COFINS
        /// 
        /// 2 - Documento cancelado
        /// 
        /// 3 - Escrituração extemporânea de documento cancelado
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código da situação do documento fiscal, conforme a Tabela 4.1.2")]
        public EnumsFiscal.SituacaoDoctoFiscal COD_SIT { get; set; }

        /// <summary>
        /// Campo 07 – SER - Série do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 3, Descricao = "Série do documento fiscal")]
        public String SER { get; set; }

        /// <summary>
        /// Campo 08 – NUM_DOC - Número do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico, Descricao = "Número do documento fiscal")]
        public String NUM_DOC { get; set; }

        /// <summary>
        /// Campo 09 – CHV_NFE - Chave da Nota Fiscal Eletrônica (NF-e ou NFC-e):
        /// Caso o registro C100 refira-se a uma NF-e de terceiros é necessário que ela tenha sido validada pelo 
        /// SEFAZ. Caso o registro C100 refira-se a uma NFC-e, esta será obrigatória no caso de o participante 
        /// do documento ter se identificado.
        /// </summary>
        [CampoSped(Obrigatorio = false, Tamanho = 44, Tipo = TipoCampo.Numerico, Descricao = "Chave da Nota Fiscal Eletrônica ou da NFC-e")]
        public String CHV_NFE { get; set; }

        /// <summary>
        /// Campo 10 – DT_DOC - Data da emissão do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Data da emissão do documento fiscal")]
        public DateTime? DT_DOC { get; set; }

        /// <summary>
        /// Campo 11 – DT_E_S - Data da entrada ou da saída
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Data da entrada ou da saída")]
        public DateTime? DT_E_S { get; set; }

        /// <summary>
        /// Campo 12 – VL_DOC - Valor total do documento fiscal
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Indicador do tipo de operação")]
        public Decimal? VL_DOC { get; set; }

        /// <summary>
        /// Campo 13 – IND_PGTO - Indicador do tipo de pagamento:
        /// 0- à vista;
        /// 1- à prazo;
        /// 9- sem pagamento
        /// </summary> 
        [CampoSped(Tamanho = 1, Obrigatorio = false, Descricao = "Indicador do tipo de pagamento")]
        public IndicadorPagamento? IND_PGTO { get; set; } 
        
        /// <summary>
        /// Campo 14 – VL_DESC - Valor total do desconto
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do desconto")]
        public Decimal? VL_DESC { get; set; }

        /// <summary>
        /// Campo 15 – VL_ABAT_NT - Abatimento não tributado e não comercial Ex. desconto ICMS nas remessas para ZFM
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Abatimento não tributado e não comercial Ex. desconto ICMS nas remessas para ZFM")]
        public Decimal? VL_ABAT_NT { get; set; }

        /// <summary>
        /// Campo 16 – VL_MERC - Valor total das mercadorias e serviços
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total das mercadorias e serviços")]
        public Decimal? VL_MERC { get; set; }

        /// <summary>
        /// Campo 17 – IND_FRT - Indicador do tipo do frete:
        /// 0- por conta de terceiros;
        /// 1- por conta do emitente;
        /// 2- por conta do destinatário;
        /// 9- sem cobrança de frete.
        /// </summary> 
        [CampoSped(Tamanho = 1, Obrigatorio = false, Descricao = "Indicador do tipo de pagamento")]
        public IndicadorFrete? IND_FRT { get; set; }

        /// <summary>
        /// Campo 18 – VL_FRT - Valor do frete indicado no documento fiscal;
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor do frete indicado no documento fiscal")]
        public Decimal? VL_FRT { get; set; }

        /// <summary>
        /// Campo 19 – VL_SEG - Valor do seguro indicado no documento fiscal
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor do seguro indicado no documento fiscal")]
        public Decimal? VL_SEG { get; set; }

        /// <summary>
        /// Campo 20 – VL_OUT_DA - Valor de outras despesas acessórias
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor de outras despesas acessórias")]
        public Decimal? VL_OUT_DA { get; set; }

        /// <summary>
        /// Campo 21 – VL_BC_ICMS - Valor da base de cálculo do ICMS;
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do ICMS")]
        public Decimal? VL_BC_ICMS { get; set; }

        /// <summary>
        /// Campo 22 – VL_ICMS - Valor do ICMS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor do ICMS")]
        public Decimal? VL_ICMS { get; set; }

        /// <summary>
        /// Campo 23 – VL_BC_ICMS_ST - Valor da base de cálculo do ICMS substituição tributária
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do ICMS substituição tributária")]
        public Decimal? VL_BC_ICMS_ST { get; set; }

        /// <summary>
        /// Campo 24 – VL_ICMS_ST - Valor do ICMS retido por substituição tributária
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor do ICMS retido por substituição tributária")]
        public Decimal? VL_ICMS_ST { get; set; }

        /// <summary>
        /// Campo 25 – VL_IPI - Valor total do IPI
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do IPI")]
        public Decimal? VL_IPI { get; set; }

        /// <summary>
        /// Campo 26 – VL_PIS - Valor total do PIS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do PIS")]
        public Decimal? VL_PIS { get; set; }

        /// <summary>
        /// Campo 27 – VL_COFINS - Valor total da COFINS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total da COFINS")]
        public Decimal? VL_COFINS { get; set; }

        /// <summary>
        /// Campo 28 – VL_PIS_ST - Valor total do PIS retido por substituição tributária
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do PIS retido por substituição tributária")]
        public Decimal? VL_PIS_ST { get; set; }

        /// <summary>
        /// Campo 29 – VL_COFINS_ST - Valor total da COFINS retido por substituição tributária
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total da COFINS retido por substituição tributária")]
        public Decimal? VL_COFINS_ST { get; set; }

        #region { Filhos }

        /// <summary>
        /// Nível hierárquico - 3
        /// Ocorrência – 1:N
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC170> RegistroC170 { get; private set; }

        /// <summary>
        /// Nível hierárquico - 3
        /// Ocorrência – 1:N
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC175> RegistroC175 { get; private set; }

        #endregion
    }
}
