/*
 * Declares three block D records: D100 for transport documents with its D190 analytic children,
 * D190 itself, and D500 for communication and telecommunication documents with D590 children.
 * Constructors fix REG and create each child list empty. Fields are plain properties whose
 * CampoSped attributes give type, size, exact-size flag, required flag and decimals. D100 and D500
 * share a header shape, but D500 makes more fields required and non-nullable. Some D100 fields are
 * marked optional in the attribute while their trailing comments require them for certain document
 * models, so that rule rests with the caller.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;
using System;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Registro NOTA FISCAL DE SERVIÇO DE TRANSPORTE (CÓDIGO 07) E CONHECIMENTOS DE TRANSPORTE 
    /// RODOVIÁRIO DE CARGAS (CÓDIGO 08), CONHECIMENTOS DE TRANSPORTE DE CARGAS AVULSO (CÓDIGO 8B),
    /// AQUAVIÁRIO DE CARGAS (CÓDIGO 09), AÉREO (CÓDIGO 10), FERROVIÁRIO DE CARGAS (CÓDIGO 11) E 
    /// MULTIMODAL DE CARGAS (CÓDIGO 26), NOTA FISCAL DE TRANSPORTE FERROVIÁRIO DE CARGA 
    /// ( CÓDIGO 27) E CONHECIMENTO DE TRANSPORTE ELETRÔNICO – CT-e (CÓDIGO 57).
    /// </summary>
    [Registro("NOTA FISCAL DE SERVIÇO DE TRANSPORTE (CÓDIGO 07) E CONHECIMENTOS DE TRANSPORTE " +
        "RODOVIÁRIO DE CARGAS (CÓDIGO 08), CONHECIMENTOS DE TRANSPORTE DE CARGAS AVULSO " +
        "(CÓDIGO 8B), AQUAVIÁRIO DE CARGAS (CÓDIGO 09), AÉREO (CÓDIGO 10), " +
        "FERROVIÁRIO DE CARGAS (CÓDIGO 11) E MULTIMODAL DE CARGAS (CÓDIGO 26), " +
        "NOTA FISCAL DE TRANSPORTE FERROVIÁRIO DE CARGA ( CÓDIGO 27) E CONHECIMENTO " +
        "DE TRANSPORTE ELETRÔNICO – CT-e (CÓDIGO 57).")]
    public class RegistroD100 : Registro
    {
        /// <summary>
        /// Besides REG, only the D190 list is set up; every scalar field keeps its language default
        /// until assigned.
        /// </summary>
        public RegistroD100()
        {
            this.REG = "D100";

            RegistroD190 = new RegistroList<RegistroD190>();
        }

        #region propriedades

        /// <summary>
        /// IND_OPER and IND_EMIT are non-nullable enums marked Obrigatorio, so an unset one holds
        /// the enum's zero value and cannot be told apart from a deliberate choice.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = true,
            Descricao = "Indicador do tipo de operação")]
        public TipoOperacaoFiscal IND_OPER { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = true,
            Descricao = "Indicador do emitente do documento fiscal")]
        public EmitenteFiscal IND_EMIT { get; set; }

        /// <summary>
        /// COD_PART is optional here but required in D500; its description ties the value to field
        /// 02 of Registro 0150, so it should match a participant code declared there.
        /// </summary>
        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere,
            PreencherQuantidadeExata = false, Obrigatorio = false,
            Descricao = "Código do participante (campo 02 do Registro 0150)")]
        public string COD_PART { get; set; }

        /// <summary>
        /// COD_MOD is a plain string rather than an enum, and its value decides which of the
        /// per-model notes on later fields (8, 8B, 26, 27, 57) apply.
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = true,
            Descricao = "Código do modelo do documento fiscal, conforme a Tabela 4.1.1")]
        public string COD_MOD { get; set; }

        /// <summary>
        /// COD_SIT is a required non-nullable enum, so like IND_OPER it defaults to the enum's zero
        /// value when left unset.
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = true,
            Descricao = "Código da situação do documento fiscal, conforme a Tabela 4.1.2")]
        public SituacaoDoctoFiscal COD_SIT { get; set; }

        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Caractere,
            PreencherQuantidadeExata = false, Obrigatorio = false,
            Descricao = "Série do documento fiscal")]
        public string SER { get; set; }

        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Caractere,
            PreencherQuantidadeExata = false, Obrigatorio = false,
            Descricao = "Subsérie do documento fiscal")]
        public string SUB { get; set; }

        /// <summary>
        /// NUM_DOC is kept as a string although declared Numerico, with Tamanho 9 and
        /// PreencherQuantidadeExata false, unlike the exact-size flags on COD_MOD and COD_SIT.
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = false, Obrigatorio = true,
            Descricao = "Número do documento fiscal")]
        public string NUM_DOC { get; set; }

        /// <summary>
        /// CHV_CTE is optional but declared with an exact size of 44; CHV_CTE_REF below has the
        /// same shape and no Descricao.
        /// </summary>
        [CampoSped(Tamanho = 44, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = false,
            Descricao = "Chave do Conhecimento de Transporte Eletrônico")]
        public string CHV_CTE { get; set; }

        /// <summary>
        /// DT_DOC is a nullable DateTime so it can be omitted, yet the trailing note requires it
        /// for models 8, 8B and 57; the attribute does not enforce that.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = false,
            Descricao = "Data da emissão do documento fiscal")]
        public DateTime? DT_DOC { get; set; }//PREENCHIMENTO OBRIGATORIO PARA MODELO 8, 8B E 57

        /// <summary>
        /// DT_A_P is also nullable and optional, with the same exact size of 8 as DT_DOC.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = false,
            Descricao = "Data da aquisição ou da prestação do serviço")]
        public DateTime? DT_A_P { get; set; }

        /// <summary>
        /// TP_CT_e is a nullable int with one exact digit; the trailing note makes it required for
        /// models 8, 8B and 57, even though the attribute says optional.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico,
           PreencherQuantidadeExata = true, Obrigatorio = false,
           Descricao = "Tipo de Conhecimento de Transporte Eletrônico conforme definido no Manual de Integração do CT-e")]//PREENCHIMENTO OBRIGATORIO PARA MODELO 8, 8B E 57
        public int? TP_CT_e { get; set; }

        [CampoSped(Tamanho = 44, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = false)]
        public string CHV_CTE_REF { get; set; }

        /// <summary>
        /// VL_DOC and every other money field on D100 is decimal? and optional with two decimals,
        /// so null means "not informed" while 0 is an explicit zero.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor total do documento fisca")]
        public decimal? VL_DOC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor total do desconto")]
        public decimal? VL_DESC { get; set; }

        /// <summary>
        /// IND_FRT is a nullable enum, so unlike IND_OPER it can be left out entirely instead of
        /// falling back to the enum's zero value.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = false)]
        public TipoFreteFiscal? IND_FRT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor total do serviço")]
        public decimal? VL_SERV { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor da base de cálculo do ICMS")]
        public decimal? VL_BC_ICMS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor do ICMS")]
        public decimal? VL_ICMS { get; set; }

        /// <summary>
        /// The trailing note makes VL_NT required only for model 8B; for every other model it may
        /// stay null.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor do ICMS")]
        public decimal? VL_NT { get; set; }//PREENCHIMENTO OBRIGATÓRIO APENAS PARA O MODELO 8B

        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere,
            PreencherQuantidadeExata = false, Obrigatorio = false,
            Descricao = "Código da informação complementar do documento fiscal " +
                        "(campo 02 do Registro 0450)")]
        public string COD_INF { get; set; }

        /// <summary>
        /// COD_CTA declares no Tamanho, unlike COD_INF above it, which is limited to 6.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere,
            Obrigatorio = false,
            Descricao = "Código da informação complementar do documento fiscal " +
                        "(campo 02 do Registro 0450)")]
        public string COD_CTA { get; set; }

        /// <summary>
        /// COD_MUN_ORIG and COD_MUN_DEST are optional strings with an exact size of 7; the trailing
        /// notes require both for models 26, 27 and 57.
        /// </summary>
        [CampoSped(Tamanho = 7, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = false)]
        public string COD_MUN_ORIG { get; set; }//PREENCHIMENTO OBRIGATÓRIO PARA OS MODELOS 26, 27 E 57

        [CampoSped(Tamanho = 7, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = false)]
        public string COD_MUN_DEST { get; set; }//PREENCHIMENTO OBRIGATÓRIO PARA OS MODELOS 26, 27 E 57

        /// <summary>
        /// This list starts empty from the constructor; because the setter is public, a caller can
        /// replace it, including with null.
        /// </summary>
        [CampoSped()]
        public RegistroList<RegistroD190> RegistroD190 { get; set; }

        #endregion
    }

    /// <summary>
    /// Registro Analítico dos documentos (Código 07, 08, 8B, 09, 10, 11, 26, 27, 57)
    /// </summary>
    [Registro("Registro Analítico dos Documentos (Código 07, 08, 8B, 09, 10, 11, 26, 27 e 57)")]
    public class RegistroD190 : Registro
    {
        /// <summary>
        /// D190 has no child list, so the constructor only sets REG.
        /// </summary>
        public RegistroD190()
        {
            this.REG = "D190";
        }

        #region propriedades

        /// <summary>
        /// CST_ICMS, CFOP and ALIQ_ICMS together form the combination that every value field below
        /// refers to, so a D100 whose items fall under two different CFOPs needs two D190 entries.
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico,
                PreencherQuantidadeExata = true, Obrigatorio = true,
                Descricao = "Código da Situação Tributária referente ao ICMS, " +
                            "conforme a Tabela indicada no item 4.3.1")]
        public string CST_ICMS { get; set; }

        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Numerico,
                PreencherQuantidadeExata = true, Obrigatorio = true,
                Descricao = "Código Fiscal de Operação e Prestação, conforme a tabela " +
                            "indicada no item 4.2.2")]
        public string CFOP { get; set; }

        /// <summary>
        /// Here ALIQ_ICMS is a required non-nullable decimal, so a zero rate must be written as 0
        /// and cannot be omitted as it can in C590.
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Numerico,
                PreencherQuantidadeExata = false, Obrigatorio = true,
                Decimais = 2, Descricao = "Alíquota do ICMS")]
        public decimal ALIQ_ICMS { get; set; }

        /// <summary>
        /// Nothing in this class copies VL_SERV from D100, so for model 07 the caller must set
        /// VL_OPR itself. For example, a D100 with VL_SERV 1500.00 and a single D190 gives VL_OPR
        /// 1500.00.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico,
                Obrigatorio = true, Decimais = 2,
                Descricao = "Valor da operação correspondente à combinação de CST_ICMS, CFOP, e alíquota" +
                " do ICMS")]
        public decimal VL_OPR { get; set; }
        //Essa informação deve ser devidamente expressa no Bloco H para todos os produtos no 
        //documento fiscal. A obrigatoriedade não se estende às prestações de serviço(Códigos 07, 8B, 08, 09, 10, 11 
        //e  57), em que o preenchimento é obrigatório. No caso da Nota fiscal de Serviço de Transporte(Código 07), 
        //o valor deste campo será igual ao preenchido no campo 12(VL_SERV) do Registro D100
        //(Vl_opr = VL_SERV)

        [CampoSped(Tipo = TipoCampo.Numerico,
                Obrigatorio = true, Decimais = 2,
                Descricao = "Parcela correspondente ao 'Valor da base de cálculo do ICMS' " +
                "referente à combinação CST_ICMS, CFOP, e alíquota do ICMS")]
        public decimal VL_BC_ICMS { get; set; }//TEM QUE SER MAIOR OU IGUQL A ZERO (0)

        /// <summary>
        /// The trailing note asks for a value of zero or more, but the property accepts negative
        /// decimals and this class performs no check.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico,
                Obrigatorio = true, Decimais = 2,
                Descricao = "Parcela correspondente ao 'Valor do ICMS' " +
                "referente à combinação CST_ICMS,  CFOP e alíquota do ICMS")]
        public decimal VL_ICMS { get; set; }//TEM QUE SER MAIOR OU IGUQL A ZERO (0)

        /// <summary>
        /// VL_RED_BC is required and non-nullable like the other value fields, so a document with
        /// no base reduction carries 0.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico,
                Obrigatorio = true, Decimais = 2,
                Descricao = "Valor não tributado em função da redução da base de cálculo do ICMS, " +
                        "referente à combinação de CST_ICMS, CFOP e alíquota do ICMS")]
        public decimal VL_RED_BC { get; set; }

        /// <summary>
        /// COD_OBS is optional and points to field 02 of Registro 0460, so a filled value should
        /// match an observation code declared there.
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere,
                PreencherQuantidadeExata = false, Obrigatorio = false,
                Descricao = "Código da observação do lançamento fiscal (campo 02 do Registro 0460)")]
        public string COD_OBS { get; set; }

        #endregion
    }

    /// <summary>
    /// Registro NOTA FISCAL DE SERVIÇO DE COMUNICAÇÃO (CÓDIGO 21) E NOTA FISCAL DE 
    /// SERVIÇO DE TELECOMUNICAÇÃO (CÓDIGO 22).
    /// </summary>
    [Registro("Nota Fiscal de Serviço de Comunicação (Código 21) e Nota Fiscal de " +
        "Serviço de Telecomunicação (Código 22)")]
    public class RegistroD500 : Registro
    {
        /// <summary>
        /// Sets REG to D500 and creates the D590 list empty; the scalar fields keep their language
        /// defaults.
        /// </summary>
        public RegistroD500()
        {
            this.REG = "D500";

            this.RegistroD590 = new RegistroList<RegistroD590>();
        }

        #region propriedades

        /// <summary>
        /// These two indicators repeat D100's header fields with the same required non-nullable
        /// enum types.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = true,
            Descricao = "Indicador do tipo de operação")]
        public TipoOperacaoFiscal IND_OPER { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = true,
            Descricao = "Indicador do emitente do documento fiscal")]
        public EmitenteFiscal IND_EMIT { get; set; }

        /// <summary>
        /// Unlike D100, COD_PART is Obrigatorio here, so every D500 is expected to name a
        /// participant from Registro 0150.
        /// </summary>
        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere,
            PreencherQuantidadeExata = false, Obrigatorio = true,
            Descricao = "Código do participante (campo 02 do Registro 0150)")]
        public string COD_PART { get; set; }

        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = true,
            Descricao = "Código do modelo do documento fiscal, conforme a Tabela 4.1.1"
            )]
        public string COD_MOD { get; set; }

        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = true,
            Descricao = "Código da situação do documento fiscal, conforme a Tabela 4.1.2")]
        public SituacaoDoctoFiscal COD_SIT { get; set; }

        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Caractere,
            PreencherQuantidadeExata = false, Obrigatorio = false,
            Descricao = "Série do documento fiscal")]
        public string SER { get; set; }

        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Caractere,
            PreencherQuantidadeExata = false, Obrigatorio = false,
            Descricao = "Subsérie do documento fiscal")]
        public string SUB { get; set; }

        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = false, Obrigatorio = true,
            Descricao = "Número do documento fiscal")]
        public string NUM_DOC { get; set; }

        /// <summary>
        /// DT_DOC is a required non-nullable DateTime here, so if it is never set it holds
        /// DateTime.MinValue rather than null as in D100.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = true,
            Descricao = "Data da emissão do documento fiscal")]
        public DateTime DT_DOC { get; set; }

        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = false,
            Descricao = "Data da entrada(aquisição) ou da saida(prestação do serviço)")]
        public DateTime? DT_A_P { get; set; }

        /// <summary>
        /// VL_DOC and VL_SERV are required non-nullable decimals, so they default to 0, while the
        /// other D500 money fields are nullable and may be omitted.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = true, Decimais = 2,
            Descricao = "Valor total do documento fiscal")]
        public decimal VL_DOC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor total do desconto")]
        public decimal? VL_DESC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = true, Decimais = 2,
            Descricao = "Valor da prestação de serviços")]
        public decimal VL_SERV { get; set; }

        /// <summary>
        /// VL_SERV_NT, VL_TERC and VL_DA are optional nullable amounts with two decimals; D100 has
        /// no counterparts.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor total dos serviços não-tributados pelo ICMS")]
        public decimal? VL_SERV_NT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valores cobrados em nome de terceiros")]
        public decimal? VL_TERC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor de outras despesas indicadas no documento fiscal")]
        public decimal? VL_DA { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor da base de cálculo do ICMS")]
        public decimal? VL_BC_ICMS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor do ICMS")]
        public decimal? VL_ICMS { get; set; }

        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere,
            PreencherQuantidadeExata = false, Obrigatorio = false,
            Descricao = "Código da informação complementar (campo 02 do Registro 0450)")]
        public string COD_INF { get; set; }

        /// <summary>
        /// VL_PIS and VL_COFINS are optional nullable amounts that D100 lacks.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor do PIS")]
        public decimal? VL_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico,
            Obrigatorio = false, Decimais = 2,
            Descricao = "Valor da COFINS")]
        public decimal? VL_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Caractere,
            Obrigatorio = false,
            Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        /// <summary>
        /// TP_ASSINANTE is a nullable enum with one exact digit, so it can be omitted and does not
        /// fall back to the enum's zero value.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico,
            PreencherQuantidadeExata = true, Obrigatorio = false,
            Descricao = "Código do Tipo de Assinante")]
        public TipoAssinanteFiscal? TP_ASSINANTE { get; set; }

        /// <summary>
        /// This list holds the D590 entries of the document and starts empty, not null; its public
        /// setter lets a caller swap in another list.
        /// </summary>
        [CampoSped()]
        public RegistroList<RegistroD590> RegistroD590 { get; set; }
        #endregion
    }
}
