/*
 * Models one item line of a fiscal document as a RegistroC170. The constructor stamps the register
 * code into REG. Every public property carries a CampoSped attribute that declares its size, type,
 * decimal places, required flag and description text. The fields run in groups: the item fields
 * come first, then ICMS, IPI, PIS and COFINS, and the account code comes last. The class only
 * holds values and metadata and does no validation or formatting of its own.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    using Fiscal.Enums;
    using Fiscal.Attributes;

    /// <summary>
    /// The Registro attribute attaches the register's title text to the class. That text is
    /// separate from the REG code assigned in the constructor.
    /// </summary>
    [Registro("COMPLEMENTO DO DOCUMENTO - ITENS DO DOCUMENTO (CÓDIGOS 01, 1B, 04 e 55)")]
    public class RegistroC170 : Registro
    {
        public RegistroC170()
        {
            // REG is the only state the constructor sets. Every other property keeps its type's
            // default until assigned: ints, decimals and enums start at zero, while strings and
            // nullable decimals start at null.
            REG = "C170";
        }

        /// <summary>
        /// NUM_ITEM is an int, so an item number left unset reads as 0 rather than being absent.
        /// Tamanho 3 declares a size of three, e.g. up to 999.
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, Descricao = "Número seqüencial do item no documento fiscal")]
        public int NUM_ITEM { get; set; }

        /// <summary>
        /// Tamanho 060 is plain decimal 60, because C# has no octal literals and the leading zero
        /// changes nothing. The field is required because Obrigatorio is not set to false.
        /// </summary>
        [CampoSped(Tamanho = 060, Descricao = "Código do item (campo 02 do Registro 0200)")]
        public string COD_ITEM { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = "Descrição complementar do item como adotado no documento fiscal")]
        public string DESCR_COMPL { get; set; }

        /// <summary>
        /// QTD declares five decimal places, the most of any field here. It is a non-nullable
        /// decimal, so an unset quantity is 0 and cannot be told apart from a real zero.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 5, Descricao = "Quantidade do item")]
        public decimal QTD { get; set; }

        [CampoSped(Tamanho = 006, Obrigatorio = false, Descricao = "Unidade do item (Campo 02 do registro 0190)")]
        public string UNID { get; set; }

        /// <summary>
        /// VL_ITEM is required and non-nullable. No Decimais is set here, unlike on QTD.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Quantidade do item")]
        public decimal VL_ITEM { get; set; }

        /// <summary>
        /// VL_DESC is optional in its attribute but is a plain decimal, so a missing discount is
        /// held as 0.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do desconto comercial")]
        public decimal VL_DESC { get; set; }

        /// <summary>
        /// IND_MOV is a non-nullable enum, so leaving it unset gives the enum's zero value even
        /// though the attribute marks the field optional.
        /// </summary>
        [CampoSped(Tamanho = 001, Obrigatorio = false, Descricao = "Movimentação física do ITEM/PRODUTO")]
        public IndicadorMovimentacaoFisica IND_MOV { get; set; }

        /// <summary>
        /// CST_ICMS is a string even though Tipo is Numerico, so leading zeros in a code like "060"
        /// survive exactly as assigned.
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao ICMS, conforme a Tabela indicada no item 4.3.1")]
        public string CST_ICMS { get; set; }

        /// <summary>
        /// CFOP is required, declared with size 4 and exact fill, and is kept as a string so its
        /// digits stay as given.
        /// </summary>
        [CampoSped(Tamanho = 004, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código Fiscal de Operação e Prestação")]
        public string CFOP { get; set; }

        [CampoSped(Tamanho = 010, Obrigatorio = false, Descricao = "Código da natureza da operação (campo 02 do Registro 0400)")]
        public string COD_NAT { get; set; }

        /// <summary>
        /// From here the ICMS amounts are decimal?, so null marks a value that was never given,
        /// distinct from 0.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da base de cálculo do ICMS")]
        public decimal? VL_BC_ICMS { get; set; }

        /// <summary>
        /// ICMS and IPI rates declare Tamanho 6 and no Decimais, whereas the PIS and COFINS rates
        /// further down declare Tamanho 8 with Decimais 4.
        /// </summary>
        [CampoSped(Tamanho = 006, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Alíquota do ICMS")]
        public decimal? ALIQ_ICMS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do ICMS creditado/debitado")]
        public decimal? VL_ICMS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da base de cálculo referente à substituição tributária")]
        public decimal? VL_BC_ICMS_ST { get; set; }

        [CampoSped(Tamanho = 006, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Alíquota do ICMS da substituição tributária na unidade da federação de destino")]
        public decimal? ALIQ_ST { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do ICMS referente à substituição tributária")]
        public decimal? VL_ICMS_ST { get; set; }

        /// <summary>
        /// IND_APUR differs from IND_MOV in being a nullable enum, so it can stay null when not
        /// set.
        /// </summary>
        [CampoSped(Tamanho = 1, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Indicador de período de apuração do IPI")]
        public IndicadorApuracaoIpi? IND_APUR { get; set; }

        [CampoSped(Tamanho = 002, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao IPI, conforme a Tabela indicada no item 4.3.2.")]
        public string CST_IPI { get; set; }

        /// <summary>
        /// COD_ENQ is another numeric-typed code kept as a string with exact fill, here of size 3.
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Código de enquadramento legal do IPI, conforme tabela indicada no item 4.5.3.")]
        public string COD_ENQ { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da base de cálculo do IPI")]
        public decimal? VL_BC_IPI { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Tamanho = 006, Descricao = "Alíquota do IPI")]
        public decimal? ALIQ_IPI { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do IPI creditado/debitado")]
        public decimal? VL_IPI { get; set; }

        [CampoSped(Tamanho = 002, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao PIS")]
        public string CST_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da base de cálculo do PIS")]
        public decimal? VL_BC_PIS { get; set; }

        /// <summary>
        /// The PIS group has two rate shapes. ALIQ_PIS has four decimals, and below it QUANT_BC_PIS
        /// with three decimals pairs with ALIQ_PIS_QUANT with four. All of them are nullable, so
        /// either pair can be left null.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 4, Obrigatorio = false, Descricao = "Alíquota do PIS")]
        public decimal? ALIQ_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 3, Descricao = "Quantidade – Base de cálculo PIS/PASEP")]
        public decimal? QUANT_BC_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 4, Descricao = "Alíquota do PIS (em reais)")]
        public decimal? ALIQ_PIS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do PIS")]
        public decimal? VL_PIS { get; set; }

        /// <summary>
        /// The COFINS group mirrors the PIS group field for field, with the same sizes, decimals,
        /// exact fill on the CST and nullability.
        /// </summary>
        [CampoSped(Tamanho = 002, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao COFINS")]
        public string CST_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da base de cálculo do COFINS")]
        public decimal? VL_BC_COFINS { get; set; }

        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 4, Obrigatorio = false, Descricao = "Alíquota do COFINS")]
        public decimal? ALIQ_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 3, Descricao = "Quantidade – Base de cálculo COFINS")]
        public decimal? QUANT_BC_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 4, Descricao = "Alíquota do COFINS (em reais)")]
        public decimal? ALIQ_COFINS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do COFINS")]
        public decimal? VL_COFINS { get; set; }

        /// <summary>
        /// COD_CTA is the last field of the register. It is an optional string of declared size 60
        /// that stays null when unset.
        /// </summary>
        [CampoSped(Tamanho = 060, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }
    }
}
