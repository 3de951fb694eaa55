using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO D590 - ANALÍTICO DO DOCUMENTO (CÓDIGOS 21 E 22)
    /// </summary>
    [Registro("Registro Analítico do Documento (Código 21 E 22)")]
    public class RegistroD590 : Registro
    {
        // Construtor: Já inicializa o REG
        public RegistroD590()
        {
            // D590 records aggregate document values per distinct combination of CST_ICMS, CFOP
            // and ALIQ_ICMS, so two rows with the same three values would duplicate a summary
            // line. CST_ICMS must be exactly 3 digits and CFOP exactly 4, because
            // PreencherQuantidadeExata is set. ALIQ_ICMS is nullable and optional, so a null rate
            // is written as an empty field rather than zero. The monetary fields are non-nullable
            // decimals with two decimals and are always emitted, so an unset value goes out as
            // 0,00. VL_RED_BC is the part left untaxed by a base reduction; for example, an
            // operation of 1000.00 with a base of 600.00 gives 400.00 here. COD_OBS should match
            // field 02 of a 0460 record in the same file.
            REG = "D590";
        }

        /// <summary>
        /// Código da Situação Tributária, conforme a Tabela indicada no item 4.3.1.
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código da Situação Tributária, conforme a tabela indicada no item 4.3.1.")]
        public string CST_ICMS { get; set; }

        /// <summary>
        /// Código Fiscal de Operação e Prestação, conforme a Tabela indicada no item 4.2.2.
        /// </summary>
        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código Fiscal de Operação e Prestação, conforme a tabela indicada no item 4.2.2.")]
        public string CFOP { get; set; }

        /// <summary>
        /// Alíquota do ICMS
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 2, Descricao = "Alíquota do ICMS")]
        public decimal? ALIQ_ICMS { get; set; }

        /// <summary>
        /// Valor da operação correspondente à combinação de CST_ICMS, CFOP, e alíquota do ICMS, incluídas as despesas acessórias e acrescímos
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor da operação correspondente à combinação de CST_ICMS, CFOP, e alíquota do ICMS, incluídas as despesas acessórias e acrescímos")]
        public decimal VL_OPR { get; set; }

        /// <summary>
        /// Parcela correspondente ao "Valor da base de cálculo do ICMS" referente à combinação CST_ICMS, CFOP, e alíquota do ICMS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Parcela correspondente ao 'Valor da base de cálculo do ICMS' referente à combinação CST_ICMS, CFOP, e alíquota do ICMS")]
        public decimal VL_BC_ICMS { get; set; }

        /// <summary>
        /// Parcela correspondente ao "Valor do ICMS" referente à combinação CST_ICMS, CFOP, e alíquota do ICMS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Parcela correspondente ao 'Valor do ICMS' referente à combinação CST_ICMS, CFOP, e alíquota do ICMS")]
        public decimal VL_ICMS { get; set; }

        /// <summary>
        /// Parcela correspondente ao valor da base de cálculo do ICMS de outras UFs, referente à combinação de CST_ICMS, CFOP, e alíquota do ICMS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Parcela correspondente ao valor da base de cálculo do ICMS de outras UFs, referente à combinação de CST_ICMS, CFOP, e alíquota do ICMS")]
        public decimal VL_BC_ICMS_UF { get; set; }

        /// <summary>
        /// Parcela correspondente ao valor do ICMS de outras UFs, referente à combinação de CST_ICMS, CFOP, e alíquota do ICMS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Parcela correspondente ao valor do ICMS de outras UFs, referente à combinação de CST_ICMS, CFOP, e alíquota do ICMS")]
        public decimal VL_ICMS_UF { get; set; }

        /// <summary>
        /// Valor não tributado em função da redução da base de cálculo do ICMS, referente à combinação de CST_ICMS, CFOP e alíquota do ICMS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor não tributado em função da redução da base de cálculo do ICMS, referente à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_RED_BC { get; set; }

        /// <summary>
        /// Código da observação (campo 02 do Registro 0460)
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Código da observação (campo 02 do Registro 0460)")]
        public string COD_OBS { get; set; }
    }
}
