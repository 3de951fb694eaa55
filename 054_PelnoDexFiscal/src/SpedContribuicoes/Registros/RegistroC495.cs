/*
 * Models the SPED Contribuições block C lines C495, C500, C501, C505, C600, C601 and C605, plus
 * the C990 block closer, as property bags. Each constructor stamps its register code into REG. All
 * field metadata (size, numeric type, decimals, exact width, optional flag) sits in CampoSped
 * attributes, and properties are declared in the order of the fields of each line. C500 and C600
 * are parents: their constructors create the lists that hold their PIS and COFINS complement
 * lines, so anything walking a parent reaches those children through the lists. None of these
 * records computes a value, so totals, bases and taxes must be made consistent by whoever fills
 * them.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros;
using System;
using Attributes;

#region BLOCO C - DOCUMENTOS FISCAIS I

#region C495
/// <summary>
/// C495 line. Only CFOP and VL_ITEM leave Obrigatorio unset, and every other field is marked
/// optional.
/// </summary>
[Registro("DETALHAMENTO DA CONSOLIDAÇÃO DE DOCUMENTOS EMITIDOS POR ECF (CÓDIGOS 02, 2D e 59) – COFINS")]
public class EcfDocumentConsolidationCofinsRecord: Registro
{
    /// <summary>
    /// REG is assigned in the constructor, so a new instance already carries its register code
    /// without help from the caller. Every record below repeats this.
    /// </summary>
    public EcfDocumentConsolidationCofinsRecord()
    {
        REG = "C495";
    }

    /// <summary>
    /// Up to 60 characters. It points at an item code declared in a 0200 line, and nothing here
    /// checks that the item exists.
    /// </summary>
    [CampoSped(Tamanho = 60, Obrigatorio = false,
        Descricao = "Código do item (campo 02 do Registro 0200)")]
    public string? COD_ITEM { get; set; }
    /// <summary>
    /// Declared at exact width two, so a situation code such as 01 keeps both digits.
    /// </summary>
    [CampoSped(Tamanho = 2, Obrigatorio = false, PreencherQuantidadeExata = true,
        Descricao = "Código da Situação Tributária referente ao COFINS")]
    public string? CST_COFINS { get; set; }
    /// <summary>
    /// Four numeric characters at exact width, held as a string so the code is kept digit for
    /// digit.
    /// </summary>
    [CampoSped(Tamanho = 4, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true,
        Descricao = "Código Fiscal de Operação e Prestação")]
    public string? CFOP { get; set; }
    /// <summary>
    /// A plain decimal with no optional flag, so an unset item total stays 0 rather than being
    /// absent.
    /// </summary>
    [CampoSped(Tipo = TipoCampo.Numerico,
        Descricao = "Valor total dos itens")]
    public decimal VL_ITEM { get; set; }
     [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false,
        Descricao = "Valor da base de cálculo do COFINS")]
     public decimal VL_BC_COFINS { get; set; }
     /// <summary>
     /// A percentage rate with four decimals inside a size of eight, so 7.6 percent is held as
     /// 7.6000.
     /// </summary>
     [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 4, Obrigatorio = false,
        Descricao = "Alíquota do COFINS")]
     public decimal ALIQ_COFINS { get; set; }
     /// <summary>
     /// This field and ALIQ_COFINS_QUANT are decimal?, so null can separate a quantity-based row
     /// from a percentage-based one. The percentage pair uses plain decimals that default to 0. In
     /// a quantity row, 500.000 units at 0.1000 reais give 50.00 of COFINS.
     /// </summary>
     [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 3, Obrigatorio = false,
        Descricao = "Quantidade – Base de cálculo COFINS")]
     public decimal? QUANT_BC_COFINS { get; set; }
     [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 4, Obrigatorio = false,
        Descricao = "Alíquota do COFINS (em reais)")]
     public decimal? ALIQ_COFINS_QUANT { get; set; }
     /// <summary>
     /// Not derived here. For a percentage row with base 1000.00 and rate 7.6000, the caller sets
     /// 76.00 (1000.00 × 7.6000 / 100).
     /// </summary>
     [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false,
        Descricao = "Valor do COFINS")]
     public decimal VL_COFINS { get; set; }
     /// <summary>
     /// Optional account code of up to 60 characters, and the last field of the C495 line.
     /// </summary>
     [CampoSped(Tamanho = 60, Obrigatorio = false,
        Descricao = "Código da conta analítica contábil debitada/creditada")]
     public string EcfAccountCode { get; set; }
}
#endregion

#region C500
/// <summary>
/// C500 line: an entry document with credit for the listed utility and NF-e models. It parents the
/// C501 and C505 complements.
/// </summary>
[Registro("NOTA FISCAL/CONTA DE ENERGIA ELÉTRICA (CÓDIGO 06), NOTA FISCAL/CONTA DE FORNECIMENTO D'ÁGUA CANALIZADA (CÓDIGO 29) E NOTA FISCAL CONSUMO FORNECIMENTO DE GÁS (CÓDIGO 28) E NF-e (CÓDIGO 55)– DOCUMENTOS DE ENTRADA/AQUISIÇÃO COM CRÉDITO")]
public class PurchaseInvoiceRecord: Registro
{
    public PurchaseInvoiceRecord()
    {
        REG = "C500";
        // Both child lists are created here behind private setters, so they are never null and
        // callers fill the existing lists instead of replacing them.
        this.PisComplementRecords = new RegistroList<PurchasePisComplementRecord>();
        this.CofinsComplementRecords = new RegistroList<PurchaseCofinsComplementRecord>();
    }

    [CampoSped(Tamanho = 60, Descricao = "Código do participante do fornecedor (campo 02 do Registro 0150)")]
    public string COD_PART { get; set; }
    [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código do modelo do documento fiscal, conforme a Tabela 4.1.1")]
    public string COD_MOD { get; set; }
    /// <summary>
    /// Held as the EnumsFiscal.SituacaoDoctoFiscal enum, while the attribute declares the field
    /// numeric at exact width two.
    /// </summary>
    [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código da situação do documento fiscal, conforme a Tabela 4.1.2")]
    public EnumsFiscal.SituacaoDoctoFiscal DocumentSituation { get; set; }
    [CampoSped(Tamanho = 4, Descricao = "Série do documento fiscal")]
    public string? DocumentSeries { get; set; }
    [CampoSped(Tamanho = 3, Descricao = "Subsérie do documento fiscal")]
    public string? SUB { get; set; }
    [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico, Descricao = "Número do documento fiscal")]
    public string NUM_DOC { get; set; }
    /// <summary>
    /// Dates are declared as eight numeric characters at exact width, the layout's ddmmaaaa form.
    /// </summary>
    [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data da emissão do documento fiscal")]
    public DateTime DT_DOC { get; set; }
    /// <summary>
    /// Optional in the layout but typed as a non-nullable DateTime, so an unset entry date is
    /// default(DateTime), not absent.
    /// </summary>
    [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Data da entrada")]
    public DateTime EntryDate { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Indicador do tipo de operação")]
    public decimal VL_DOC { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor do ICMS")]
    public decimal VL_ICMS { get; set; }
    [CampoSped(Tamanho = 6, Obrigatorio = false, Descricao = "Código da informação complementar do documento fiscal (campo 02 do Registro 0450)")]
    public string ComplementaryInfoCode { get; set; }
    /// <summary>
    /// PisValue and VL_COFINS are document totals. The code does not sum them from
    /// PisComplementRecords or CofinsComplementRecords, so any agreement with those lines is up to
    /// the caller.
    /// </summary>
    [CampoSped( Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do PIS")]
    public decimal PisValue { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total da COFINS")]
    public decimal VL_COFINS { get; set; }
    /// <summary>
    /// A 44-digit key at exact width with zero decimals, held as a string so leading zeros survive.
    /// </summary>
    [CampoSped(Tamanho = 44, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "Chave da Nota Fiscal de Energia Elétrica Eletrônica")]
    public string CHV_DOCE { get; set; }

    /// <summary>
    /// CampoSped with no arguments marks the child list alongside the scalar fields. Each entry is
    /// a C501 line belonging to this C500.
    /// </summary>
    [CampoSped]
    public RegistroList<PurchasePisComplementRecord> PisComplementRecords { get; private set; }

    [CampoSped]
    public RegistroList<PurchaseCofinsComplementRecord> CofinsComplementRecords { get; private set; }
}
#endregion

#region C501
/// <summary>
/// C501 line: the PIS/PASEP complement of a C500 document. Instances live in
/// PurchaseInvoiceRecord.PisComplementRecords.
/// </summary>
[Registro("COMPLEMENTO DA OPERAÇÃO (CÓDIGOS 06, 28 e 29) – PIS/PASEP")]
public class PurchasePisComplementRecord: Registro
{
    public PurchasePisComplementRecord()
    {
        REG = "C501";
    }

    [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao PIS/PASEP")]
    public string? PurchasePisTaxSituationCode { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
    public decimal VL_ITEM { get; set; }
    /// <summary>
    /// Optional and two characters, but not exact width, unlike the situation codes.
    /// </summary>
    [CampoSped(Tamanho = 2, Obrigatorio = false, Descricao = "Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7")]
    public string NAT_BC_CRED { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do PIS/PASEP")]
    public decimal PurchasePisBaseValue { get; set; }
    /// <summary>
    /// Nothing here derives PurchasePisValue. A base of 2000.00 at rate 1.6500 gives 33.00 (2000.00
    /// × 1.6500 / 100), which the caller must set.
    /// </summary>
    [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Descricao = "Alíquota do PIS/PASEP (em percentual)")]
    public decimal ALIQ_PIS { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do PIS/PASEP")]
    public decimal PurchasePisValue { get; set; }
    [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
    public string PurchasePisAccountCode { get; set; }
}
#endregion

#region C505
/// <summary>
/// C505 line: the COFINS counterpart of C501, with the same field sequence. Instances live in
/// PurchaseInvoiceRecord.CofinsComplementRecords.
/// </summary>
[Registro("COMPLEMENTO DA OPERAÇÃO (CÓDIGOS 06, 28 e 29) – COFINS")]
public class PurchaseCofinsComplementRecord: Registro
{
    public PurchaseCofinsComplementRecord()
    {
        REG = "C505";
    }

    /// <summary>
    /// Declared as a non-nullable string, whereas the matching PIS code in C501 is string?.
    /// </summary>
    [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao COFINS")]
    public string CST_COFINS { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
    public decimal VL_ITEM { get; set; }
    [CampoSped(Tamanho = 2, Obrigatorio = false, Descricao = "Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7")]
    public string NAT_BC_CRED { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do COFINS")]
    public decimal VL_BC_COFINS { get; set; }
    [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Descricao = "Alíquota do COFINS(em percentual)")]
    public decimal ALIQ_COFINS { get; set; }
    /// <summary>
    /// As in C501, the caller supplies the value: 2000.00 at 7.6000 gives 152.00.
    /// </summary>
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do COFINS")]
    public decimal VL_COFINS { get; set; }
    [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
    public string PurchaseCofinsAccountCode { get; set; }
}
#endregion

#region C600
/// <summary>
/// C600 line: the daily consolidation of outbound utility documents. It parents the C601 and C605
/// complements.
/// </summary>
[Registro("CONSOLIDAÇÃO DIÁRIA DE NOTAS FISCAIS/CONTAS EMITIDAS DE ENERGIA ELÉTRICA (CÓDIGO 06), NOTA FISCAL/CONTA DE FORNECIMENTO D'ÁGUA CANALIZADA (CÓDIGO 29) E NOTA FISCAL/CONTA DE FORNECIMENTO DE GÁS (CÓDIGO 28) (EMPRESAS OBRIGADAS OU NÃO OBRIGADAS AO CONVENIO ICMS 115/03) – DOCUMENTOS DE SAÍDA")]
public class DailyOutboundConsolidationRecord: Registro
{
    public DailyOutboundConsolidationRecord()
    {
        REG = "C600";
        // Same pattern as C500: the lists exist from construction and cannot be replaced from
        // outside.
        this.DailyPisComplementRecords = new RegistroList<DailyOutboundPisComplementRecord>();
        this.DailyCofinsComplementRecords = new RegistroList<DailyOutboundCofinsComplementRecord>();
    }

    [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código do modelo do documento fiscal, conforme a Tabela 4.1.1")]
    public string COD_MOD { get; set; }
    [CampoSped(Tamanho = 7, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código do município dos pontos de consumo, conforme a tabela IBGE")]
    public string MunicipalityCode { get; set; }
    [CampoSped(Tamanho = 4, Descricao = "Série do documento fiscal")]
    public string? DailyDocumentSeries { get; set; }
    [CampoSped(Tamanho = 3, Descricao = "Subsérie do documento fiscal")]
    public string? SUB { get; set; }
    [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true,
        Descricao = "Código de classe de consumo de energia elétrica, conforme a Tabela 4.4.5, ou Código de Consumo de Fornecimento D´água – Tabela 4.4.2 ou Código da classe de consumo de gás canalizado conforme Tabela 4.4.3")]
    public string COD_CONS { get; set; }
    /// <summary>
    /// QTD_CONS and QTD_CANC are plain int counts. QTD_CANC is optional, so an unset count and zero
    /// cancellations look the same.
    /// </summary>
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Quantidade de documentos consolidados neste registro")]
    public int QTD_CONS { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Quantidade de documentos cancelados")]
    public int QTD_CANC { get; set; }
    [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data da emissão do documento fiscal")]
    public DateTime DT_DOC { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos documentos")]
    public decimal VL_DOC { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor acumulado dos descontos")]
    public decimal VL_DESC { get; set; }
    /// <summary>
    /// An int consumption in kWh. Unlike its numeric neighbours, it sets no Tipo, and it carries no
    /// decimals.
    /// </summary>
    [CampoSped(Obrigatorio = false, Descricao = "Consumo total acumulado, em kWh (Código 06)")]
    public int CONS { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor acumulado do fornecimento")]
    public decimal VL_FORN { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor acumulado dos serviços não-tributados pelo ICMS")]
    public decimal VL_SERV_NT { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valores cobrados em nome de terceiros")]
    public decimal VL_TERC { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor acumulado das despesas acessórias")]
    public decimal AccessoryExpensesValue { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor acumulado da base de cálculo do ICMS")]
    public decimal VL_BC_ICMS { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor acumulado do ICMS")]
    public decimal VL_ICMS { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor acumulado da base de cálculo do ICMS substituição tributária")]
    public decimal VL_BC_ICMS_ST { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor acumulado do ICMS retido por substituição tributária")]
    public decimal VL_ICMS_ST { get; set; }
    /// <summary>
    /// As in C500, these totals are not summed from the daily complement lists, so the caller must
    /// keep them consistent.
    /// </summary>
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do PIS")]
    public decimal DailyPisValue { get; set; }
    [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total da COFINS")]
    public decimal VL_COFINS { get; set; }

    [CampoSped]
    public RegistroList<DailyOutboundPisComplementRecord> DailyPisComplementRecords { get; private set; }

    [CampoSped]
    public RegistroList<DailyOutboundCofinsComplementRecord> DailyCofinsComplementRecords { get; private set; }
}
#endregion

#region C601
/// <summary>
/// C601 line: the PIS/PASEP complement of a C600 consolidation. Instances live in
/// DailyOutboundConsolidationRecord.DailyPisComplementRecords.
/// </summary>
[Registro("COMPLEMENTO DA CONSOLIDAÇÃO DIÁRIA (CÓDIGOS 06, 28 e 29) – DOCUMENTOS DE SAÍDAS - PIS/PASEP")]
public class DailyOutboundPisComplementRecord: Registro
{
    public DailyOutboundPisComplementRecord()
    {
        REG = "C601";
    }

    [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao PIS/PASEP")]
    public string? DailyPisTaxSituationCode { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
    public decimal VL_ITEM { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do PIS/PASEP")]
    public decimal DailyPisBaseValue { get; set; }
    /// <summary>
    /// The caller derives DailyPisValueAmount: a base of 10000.00 at 0.6500 gives 65.00.
    /// </summary>
    [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Descricao = "Alíquota do PIS/PASEP (em percentual)")]
    public decimal ALIQ_PIS { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do PIS/PASEP")]
    public decimal DailyPisValueAmount { get; set; }
    [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
    public string DailyPisAccountCode { get; set; }
}
#endregion

#region C605
/// <summary>
/// C605 line: the COFINS complement of a C600. Instances live in DailyCofinsComplementRecords, with
/// the same field order as C601.
/// </summary>
[Registro("COMPLEMENTO DA OPERAÇÃO (CÓDIGOS 06, 28 e 29) – COFINS")]
public class DailyOutboundCofinsComplementRecord: Registro
{
    public DailyOutboundCofinsComplementRecord()
    {
        REG = "C605";
    }

    [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao COFINS")]
    public string CST_COFINS { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
    public decimal VL_ITEM { get; set; }
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do COFINS")]
    public decimal VL_BC_COFINS { get; set; }
    [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Descricao = "Alíquota do COFINS(em percentual)")]
    public decimal ALIQ_COFINS { get; set; }
    /// <summary>
    /// Not computed here: a base of 10000.00 at 3.0000 gives 300.00.
    /// </summary>
    [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do COFINS")]
    public decimal VL_COFINS { get; set; }
    [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
    public string DailyCofinsAccountCode { get; set; }
}
#endregion

#region C990
/// <summary>
/// C990 line: closes block C. Its fields come from ClosingRecordBase, and only REG is set here.
/// </summary>
[Registro("ENCERRAMENTO DO BLOCO C")]
public class BlockCClosingRecord: ClosingRecordBase
{
    /// <summary>
    /// The constructor is internal, so only code inside this assembly can create the closer.
    /// </summary>
    internal BlockCClosingRecord()
    {
        REG = "C990";
    }
}
#endregion

#endregion
