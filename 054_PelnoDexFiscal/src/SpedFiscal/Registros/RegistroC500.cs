using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;
using System;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
	/// <summary>
	/// Nota Fiscal/Conta de Energia Elétrica (Código 06),
	/// Nota Fiscal/Conta de Fornecimento D'Água Canalizada (Código 29) e
	/// Nota Fiscal Consumo Fornecimento de Gás (Código 28) 
	/// Registro que identifica as notas fiscais relativas ao fornecimento de energia elétrica (mod. 06), 
	/// de água canalizada (mod. 29) e fornecimento de gás (mod. 28)
	/// </summary>
	[Registro("Nota Fiscal/Conta de Energia Elétrica (Código 06), Nota Fiscal/Conta de Fornecimento D'Água Canalizada (Código 29) e Nota Fiscal Consumo Fornecimento de Gás (Código 28)")]
    public class RegistroC500 : Registro
    {
        /// <summary>
        /// Each C500 starts with an empty C590 list so that per-tax breakdowns can be added without
        /// a null check.
        /// </summary>
        public RegistroC500()
        {
            // REG must stay "C500", the code that identifies this utility bill line in the file.
            REG = "C500";
            // The list is created here because the bare CampoSped member below is read as a child
            // collection when the record is written.
            RegistroC590 = new RegistroList<RegistroC590>();
        }

        /// <summary>
        /// Indicador do tipo de operação: 0- Entrada 1- Saída
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Indicador do tipo de operação", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 1, Tipo = TipoCampo.Numerico)]
        public TipoOperacaoFiscal IND_OPER { get; set; }

        /// <summary>
        /// Indicador do emitente do documento fiscal: 0- emissão própria 1- emissão de terceiro
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Indicador do emitente do documento fiscal", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 1, Tipo = TipoCampo.Numerico)]
        public EmitenteFiscal IND_EMIT { get; set; }

        /// <summary>
        /// Código do participante (campo 02 do Registro 0150)
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código do participante", Obrigatorio = true, PreencherQuantidadeExata = false, Tamanho = 60, Tipo = TipoCampo.Caractere)]
        public string COD_PART { get; set; }

        /// <summary>
        /// Código do modelo do documento fiscal, conforme a Tabela 4.1.1
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código do modelo do documento fiscal", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 2, Tipo = TipoCampo.Numerico)]
        public string COD_MOD { get; set; }

        /// <summary>
        /// Código da situação do documento fiscal, conforme a Tabela indicada no item 4.1.2
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código da situação do documento fiscal", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 2, Tipo = TipoCampo.Numerico)]
        public SituacaoDoctoFiscal COD_SIT { get; set; }

        /// <summary>
        /// Série do documento fiscal
        /// Campo 3, 4 ou 11 do Registro C010 ou “CONJUGADO”
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Série do documento fiscal", Obrigatorio = false, PreencherQuantidadeExata = false, Tamanho = 4, Tipo = TipoCampo.Caractere)]
        public string SER { get; set; }

        /// <summary>
        /// Subsérie do documento fiscal. Se o documento fiscal for emitido anteriormente à vigência do Ajuste SINIEF 02/09,
        /// utilizar 4 e 11 - Subsérie da NF Modelo 3, se houver.Ajuste SINIEF 07/05
		/// </summary>
		[CampoSped(Decimais = 0, Descricao = "Subsérie do documento fiscal", Obrigatorio = false, PreencherQuantidadeExata = false, Tamanho = 3, Tipo = TipoCampo.Numerico)]
        public string SUB { get; set; }

        /// <summary>
        /// Código de classe de consumo de energia elétrica ou gás, conforme Tabela 4.3.7
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código de classe de consumo de energia elétrica ou gás", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 2, Tipo = TipoCampo.Caractere)]
        public string COD_CONS { get; set; }

        /// <summary>
        /// Número do documento fiscal
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Número do documento fiscal", Obrigatorio = true, PreencherQuantidadeExata = false, Tamanho = 9, Tipo = TipoCampo.Numerico)]
        public string NUM_DOC { get; set; }

        /// <summary>
        /// Data da emissão do documento fiscal
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Data da emissão do documento fiscal", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 8, Tipo = TipoCampo.Numerico)]
        public DateTime DT_DOC { get; set; }

        /// <summary>
        /// Data da entrada ou da saída
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Data da entrada ou da saída", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 8, Tipo = TipoCampo.Numerico)]
        public DateTime DT_E_S { get; set; }

        /// <summary>
        /// Valor total do documento fiscal
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor total do documento fiscal", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
        public decimal VL_DOC { get; set; }

        /// <summary>
        /// Valor total do desconto
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor total do desconto", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_DESC { get; set; }

        /// <summary>
        /// Valor total fornecido/consumido
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor total fornecido/consumido", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
        public decimal VL_FORN { get; set; }

        /// <summary>
        /// Valor total dos serviços não-tributados pelo ICMS (Art. 155, § 2º, inciso XI, da CF)
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor total dos serviços não-tributados pelo ICMS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_SERV_NT { get; set; }

        /// <summary>
        /// Valor total cobrado em nome de terceiros
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor total cobrado em nome de terceiros", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_TERC { get; set; }

        /// <summary>
        /// Valor total das despesas acessórias indicadas no documento fiscal
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor total das despesas acessórias indicadas no documento fiscal", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_DA { get; set; }

        /// <summary>
        /// Valor acumulado da base de cálculo do ICMS
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor acumulado da base de cálculo do ICMS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_BC_ICMS { get; set; }

        /// <summary>
        /// Valor acumulado do ICMS
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor acumulado do ICMS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_ICMS { get; set; }

        /// <summary>
        /// Valor acumulado da base de cálculo do ICMS substituição tributária
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor acumulado da base de cálculo do ICMS substituição tributária", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_BC_ICMS_ST { get; set; }

        /// <summary>
        /// Valor acumulado do ICMS retido por substituição tributária
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor acumulado do ICMS retido por substituição tributária", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_ICMS_ST { get; set; }

        /// <summary>
        /// Código da informação complementar do documento fiscal (campo 02 do Registro 0450)
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código da informação complementar do documento fiscal", Obrigatorio = false, PreencherQuantidadeExata = false, Tamanho = 6, Tipo = TipoCampo.Caractere)]
        public string COD_INF { get; set; }

        /// <summary>
        /// Valor do PIS
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor do PIS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_PIS { get; set; }

        /// <summary>
        /// Valor da COFINS
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor da COFINS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_COFINS { get; set; }

        /// <summary>
        /// Código do tipo de ligação:
        /// 1- Monofásico;
        /// 2- Bifásico;
        /// 3- Trifásico.
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código do tipo de ligação", Obrigatorio = false, PreencherQuantidadeExata = true, Tamanho = 1, Tipo = TipoCampo.Numerico)]
        public int? TP_LIGACAO { get; set; }

        /// <summary>
        /// Código do grupo de tensão, conforme Tabela 4.3.8
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código do grupo de tensão", Obrigatorio = false, PreencherQuantidadeExata = true, Tamanho = 2, Tipo = TipoCampo.Caractere)]
        public int? COD_GRUPO_TENSAO { get; set; }

        /// <summary>
        /// Chave da Nota Fiscal de Energia Elétrica Eletrônica (NF3e), conforme o leiaute da NF3e.
        /// Se a NF3e org inexistente este campo deve ficar em branco
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Chave da Nota Fiscal de Energia Elétrica Eletrônica", Obrigatorio = false, PreencherQuantidadeExata = true, Tamanho = 44, Tipo = TipoCampo.Numerico)]
        public string CHV_DOCe { get; set; }

        /// <summary>
        /// Finalidade da emissão do documento eletrônico:
        /// 1- NF3e normal;
        /// 2- NF3e complementar;
        /// 3- NF3e de ajuste;
        /// 4- Devolução.
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Finalidade da emissão do documento eletrônico", Obrigatorio = false, PreencherQuantidadeExata = true, Tamanho = 1, Tipo = TipoCampo.Numerico)]
        public FinalidadeEmissaoDocumentoEletronico? FIN_DOCe { get; set; }

        /// <summary>
        /// Chave da nota referenciada, substituída. (Se o campo 05/FIN_DOCe=1 este campo não existe)
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Chave da nota referenciada, substituída", Obrigatorio = false, PreencherQuantidadeExata = true, Tamanho = 44, Tipo = TipoCampo.Numerico)]
        public string CHV_DOCe_REF { get; set; }

        /// <summary>
        /// Indicador do Destinatário/Acessante
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Indicador do Destinatário/Acessante", Obrigatorio = false, PreencherQuantidadeExata = true, Tamanho = 1, Tipo = TipoCampo.Numerico)]
        public IndicadorDestinatario? IND_DEST { get; set; }

        /// <summary>
        /// Código do município do destinatário conforme a tabela do IBGE
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código do município do destinatário conforme a tabela do IBGE", Obrigatorio = false, PreencherQuantidadeExata = true, Tamanho = 7, Tipo = TipoCampo.Numerico)]
        public string COD_MUN_DEST { get; set; }

        /// <summary>
        /// Código da conta analítica contábil debitada/creditada
        /// </summary>
        [CampoSped(Descricao = "Código da conta analítica contábil debitada/creditada", Obrigatorio = false, Tamanho = 60)]
        public string COD_CTA { get; set; }

        /// <summary>
        /// Código do modelo do documento fiscal referenciado, conforme a Tabela 4.1.1
        /// </summary>
        [CampoSped(Descricao = "Código do modelo do documento fiscal referenciado, conforme a Tabela 4.1.1", Obrigatorio = false, Tamanho = 2)]
        public string COD_MOD_DOC_REF { get; set; }

        /// <summary>
        /// Código de autenticação digital do registro (Convênio 115 / 2003)
        /// </summary>
        [CampoSped(Descricao = "Código de autenticação digital do registro (Convênio 115 / 2003)", Obrigatorio = false, Tamanho = 32)]
        public string HASH_DOC_REF { get; set; }

        /// <summary>
        /// Série do documento fiscal referenciado
        /// </summary>
        [CampoSped(Descricao = "Série do documento fiscal referenciado", Obrigatorio = false, Tamanho = 4)]
        public string SER_DOC_REF { get; set; }

        /// <summary>
        /// Número do documento fiscal referenciado
        /// </summary>
        [CampoSped(Descricao = "Número do documento fiscal referenciado", Obrigatorio = false, Tamanho = 9)]
        public string NUM_DOC_REF { get; set; }

        /// <summary>
        /// Mês e ano da emissão do documento fiscal referenciado
        /// </summary>
        [CampoSped(Descricao = "Mês e ano da emissão do documento fiscal referenciado", Obrigatorio = false, Tamanho = 6)]
        public string MES_DOC_REF { get; set; }

        /// <summary>
        /// Energia injetada
        /// Campo 4 (ENER_INJET) campo não existe nos período até dez/ 2012.
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Energia injetada", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? ENER_INJET { get; set; }

        /// <summary>
        /// Outras deduções
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Outras deduções", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? OUTRAS_DED { get; set; }

		/// <summary>
		/// This CampoSped member has no size or type because it holds nested C590 records, not a
		/// field of the C500 line.
		/// </summary>
		[CampoSped]
		public RegistroList<RegistroC590> RegistroC590 { get; set; }

	}


}
