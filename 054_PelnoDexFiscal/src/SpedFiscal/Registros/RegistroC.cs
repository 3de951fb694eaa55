/*
 * Declares the block C opening record and the fiscal document header that nests below it. The
 * opening creates empty lists for C100, C400 and C500 children. Each C100 in turn creates five
 * empty lists for its own child records, so a document's details form an object tree rather than a
 * flat sequence. Most header amounts are nullable and optional, which lets an unreported value
 * stay null instead of collapsing to zero. The classes only hold data; nothing derives one amount
 * from another or checks any declared length.
 */
using System;
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    #region REGISTRO_C001
    /// <summary>
    /// Opens block C with code C001 and owns the lists for C100, C400 and C500 records.
    /// </summary>
    [Registro("Abertura Do Bloco C")]
    public class InvoiceOpeningRecord : Registro
    {
        public InvoiceOpeningRecord()
        {
            this.REG = "C001";
            this.IND_MOV = IndicadorMovimentoFiscal.SemDados;
            this.RegistroC100 = new RegistroList<RegistroC100>();
            this.RegistroC400 = new RegistroList<RegistroC400>();
            this.RegistroC500 = new RegistroList<RegistroC500>();
        }

        /// <summary>
        /// Nullable with Obrigatorio false, yet the constructor sets SemDados, so it is null only
        /// if a caller clears it.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Indicador de movimento")]
        public IndicadorMovimentoFiscal? IND_MOV { get; set; }

        [CampoSped()]
        public RegistroList<RegistroC100> RegistroC100 { get; set; }
        [CampoSped()]
        public RegistroList<RegistroC400> RegistroC400 { get; set; }
        [CampoSped()]
        public RegistroList<RegistroC500> RegistroC500 { get; set; }
    }
    #endregion

    #region REGISTRO_C100
    /// <summary>
    /// One fiscal document header; its detail records hang off it in five child lists, all empty at
    /// construction.
    /// </summary>
    [Registro("Nota fiscal, Nota fiscal avulsa, Nota fiscal de produtor, NF-e e NFC-e")]
    public class RegistroC100 : Registro
    {
        public RegistroC100()
        {
            this.REG = "C100";
            this.RegistroC110 = new RegistroList<RegistroC110>();
            this.RegistroC140 = new RegistroList<RegistroC140>();
            this.RegistroC170 = new RegistroList<RegistroC170>();
            this.RegistroC171 = new RegistroList<RegistroC171>();
            this.RegistroC190 = new RegistroList<RegistroC190>();
        }

        /// <summary>
        /// IND_OPER and COD_SIT are required non-nullable enums, so an unassigned one takes the
        /// enum's zero value instead of being absent.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador do tipo de operação")]
        public TipoOperacaoFiscal IND_OPER { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Indicador do emitente do documento fiscal")]
        public EmitenteFiscal? IND_EMIT { get; set; }

        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Código do participante")]
        public String COD_PART { get; set; }

        /// <summary>
        /// Held as a string declared as exactly two digits, so a model code with a leading zero has
        /// to be passed with that zero.
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código do modelo do documento fiscal, conforme a Tabela 4.1.1")]
        public String COD_MOD { get; set; }

        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código da situação do documento fiscal, conforme a Tabela 4.1.2")]
        public SituacaoDoctoFiscal COD_SIT { get; set; }

        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Série do documento fiscal")]
        public String SER { get; set; }

        /// <summary>
        /// Up to nine digits without exact fill, while CHV_NFE below is declared as exactly 44
        /// digits.
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número do documento fiscal")]
        public String NUM_DOC { get; set; }

        [CampoSped(Tamanho = 44, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "Chave da nota fiscal eletrônica")]
        public String CHV_NFE { get; set; }

        /// <summary>
        /// Both dates are nullable and optional, so a document can be recorded without them; when
        /// set, each is declared as an eight-digit field.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "Data da emissão do documento fiscal")]
        public DateTime? DT_DOC { get; set; }

        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "Data da entrada ou da saída")]
        public DateTime? DT_E_S { get; set; }

        /// <summary>
        /// From here on, the amounts are optional Decimal? with two decimals, so null stays
        /// distinct from 0.00 for each of them.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor total do documento fiscal")]
        public Decimal? VL_DOC { get; set; }

        /// <summary>
        /// IND_PGTO, VL_DESC, VL_ABAT_NT and IND_FRT carry an empty Descricao, unlike their
        /// neighbours.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "")]
        public TipoPagamentoFiscal? IND_PGTO { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "")]
        public Decimal? VL_DESC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "")]
        public Decimal? VL_ABAT_NT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor total das mercadorias e serviços")]
        public Decimal? VL_MERC { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "")]
        public TipoFreteFiscal? IND_FRT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do frete indicado no documento fiscal")]
        public Decimal? VL_FRT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do seguro indicado no documento fiscal")]
        public Decimal? VL_SEG { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor de outras despesas acessórias")]
        public Decimal? VL_OUT_DA { get; set; }

        /// <summary>
        /// The tax totals are independent values; nothing sums them from the child lists, so they
        /// agree with the detail records only if the caller keeps them in step.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor da base de cálculo do ICMS")]
        public Decimal? VL_BC_ICMS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do ICMS")]
        public Decimal? VL_ICMS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor da base de cálculo do ICMS substituição tributária")]
        public Decimal? VL_BC_ICMS_ST { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do ICMS retido por substituição tributária")]
        public Decimal? VL_ICMS_ST { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor total do IPI")]
        public Decimal? VL_IPI { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor total do PIS")]
        public Decimal? VL_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor total da COFINS")]
        public Decimal? VL_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor total do PIS retido por substituição tributária")]
        public Decimal? VL_PIS_ST { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor total da COFINS retido por substituição tributária")]
        public Decimal? VL_COFINS_ST { get; set; }

        /// <summary>
        /// Each child list has a public setter, so a caller can replace the empty default made in
        /// the constructor, including with null.
        /// </summary>
        [CampoSped()]
        public RegistroList<RegistroC110> RegistroC110 { get; set; }
        [CampoSped()]
        public RegistroList<RegistroC140> RegistroC140 { get; set; }
        [CampoSped()]
        public RegistroList<RegistroC170> RegistroC170 { get; set; }
        [CampoSped()]
        public RegistroList<RegistroC171> RegistroC171 { get; set; }
        [CampoSped()]
        public RegistroList<RegistroC190> RegistroC190 { get; set; }
    }
    #endregion
}
