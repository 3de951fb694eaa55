/*
 * Defines the value sets and three party types of the NF-e layout so that XmlSerializer can write
 * and read them as XML elements. Each enum member carries XmlEnum text, and the serializer uses
 * that text as the element text, so the XML holds codes such as "55" or "01" and never the member
 * names. Some members also carry a Description text meant for display. The emit, dest and
 * transporta classes hold plain string properties. Each class also has a constructor that stores a
 * document number in CPF or CNPJ according to its digit count. No state is shared between the
 * types.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Veltatec.Base.Utils;

namespace Veltatec.NFe.Model.InfNFe.Identificacao
{
    /// <summary>
    /// Modelo do documento fiscal (mod).
    /// </summary>
    public enum ModeloDocumento
    {
        /// <summary>
        /// Member values equal the numbers in their XmlEnum text, so (ModeloDocumento)65 and the
        /// XML text "65" name the same member. The serializer ignores the Description text; it is
        /// reachable only through reflection, for example TypeDescriptor or GetCustomAttribute.
        /// </summary>
        [Description("NF-e")] [XmlEnum("55")] NFe = 55,
        [Description("NFC-e")] [XmlEnum("65")] NFCe = 65
    }

    /// <summary>
    /// Tipo de emissão (tpEmis).
    /// </summary>
    public enum TipoEmissao
    {
        /// <summary>
        /// Values 2, 3 and 8 have no member. C# still lets a cast such as (TipoEmissao)2 compile
        /// and run, but XmlSerializer throws InvalidOperationException when it meets a value with
        /// no XmlEnum mapping, so only the listed numbers can reach the XML.
        /// </summary>
        [Description("Normal")] [XmlEnum("1")] Normal = 1,
        [Description("Contingência EPEC")] [XmlEnum("4")] EPEC = 4,
        [Description("Contingência FS-DA")] [XmlEnum("5")] FSDA = 5,
        [Description("Contingência SVC-AN")] [XmlEnum("6")] SVCAN = 6,
        [Description("Contingência SVC-RS")] [XmlEnum("7")] SVCRS = 7,
        [Description("Contingência off-line da NFC-e")] [XmlEnum("9")] ContingenciaOffLine = 9
    }

    /// <summary>
    /// Formato de impressão do DANFE (tpImp).
    /// </summary>
    public enum TipoImpressao
    {
        /// <summary>
        /// Zero is a named member here, so a TipoImpressao left at its default serializes as "0"
        /// (Sem_DANFE) instead of failing.
        /// </summary>
        [XmlEnum("0")] Sem_DANFE = 0,
        [XmlEnum("1")] DANFE_Retrato = 1,
        [XmlEnum("2")] DANFE_Paisagem = 2,
        [XmlEnum("3")] DANFE_Simplificado = 3,
        [XmlEnum("4")] DANFE_NFCe = 4,
        [XmlEnum("5")] DANFE_NFCe_Mensagem_Eletronica = 5
    }

    /// <summary>
    /// Identificador de local de destino da operação (idDest).
    /// </summary>
    public enum IdentificadorDestinoOperacao
    {
        /// <summary>
        /// No member has the value 0, so a property of this type left at its default holds an
        /// undefined value that XmlSerializer refuses to write. It must be assigned 1, 2 or 3
        /// first.
        /// </summary>
        [XmlEnum("1")] OperacaoInterna = 1,
        [XmlEnum("2")] OperacaoInterestadual = 2,
        [XmlEnum("3")] OperacaoComExterior = 3
    }

    /// <summary>
    /// Indica operação com consumidor final (indFinal).
    /// </summary>
    public enum IndicaConsumidorFinal
    {
        /// <summary>
        /// Zero is defined, so an unset indicator serializes as "0" (Normal).
        /// </summary>
        [XmlEnum("0")] Normal = 0,
        [XmlEnum("1")] SimConsumidorFinal = 1
    }

    /// <summary>
    /// Indicador de presença do comprador (indPres).
    /// </summary>
    public enum IndicadorPresencaComprador
    {
        /// <summary>
        /// The codes jump from 5 to 9, so 6 to 8 are not members and cannot be serialized. Zero is
        /// defined, so an unset value writes "0".
        /// </summary>
        [XmlEnum("0")] NaoSeAplica = 0,
        [XmlEnum("1")] OperacaoPresencial = 1,
        [XmlEnum("2")] NaoPresencialInternet = 2,
        [XmlEnum("3")] NaoPresencialTeleatendimento = 3,
        [XmlEnum("4")] EntregaDomicilio = 4,
        [XmlEnum("5")] PresencialForaEstabelecimento = 5,
        [XmlEnum("9")] NaoPresencialOutros = 9
    }
}

namespace Veltatec.NFe.Model.InfNFe.Emitente
{
    /// <summary>
    /// Código de regime tributário (CRT).
    /// </summary>
    public enum CRT
    {
        /// <summary>
        /// As with the destination identifier, no member is 0, so a CRT value must be set before
        /// the object containing it is serialized.
        /// </summary>
        [XmlEnum("1")] SimplesNacional = 1,
        [XmlEnum("2")] SimplesNacionalExcessoSublimite = 2,
        [XmlEnum("3")] RegimeTributarioNormal = 3,
        [XmlEnum("4")] MicroempreendedorIndividual = 4
    }

    /// <summary>
    /// Identificação do emitente.
    /// </summary>
    public class emit
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object when reading
        /// XML. Both document properties stay null until their elements are read.
        /// </summary>
        public emit() { }

        /// <summary>
        /// Eleven digits make a CPF, any other length a CNPJ.
        /// </summary>
        public emit(string cnpjCpf)
        {
            // The returned text is used as-is: eleven characters fill CPF, and anything else fills
            // CNPJ, including a null result. A null result makes the comparison false, so CNPJ
            // receives null. Example: an eleven-digit number with dots and a dash yields eleven
            // characters and lands in CPF; a fourteen-digit number lands in CNPJ, and so would a
            // nine-digit one.
            var doc = StringUtils.OnlyNumericChars(cnpjCpf);
            if (doc?.Length == 11) CPF = doc; else CNPJ = doc;
        }

        /// <summary>
        /// XmlSerializer writes an element for every non-null string and skips null ones. After the
        /// constructor runs, only one of CNPJ or CPF appears in the XML, unless a caller later sets
        /// both.
        /// </summary>
        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("CPF")] public string CPF { get; set; }
        [XmlElement("xNome")] public string xNome { get; set; }
        [XmlElement("xFant")] public string xFant { get; set; }
        [XmlElement("enderEmit")] public enderEmit enderEmit { get; set; }
        [XmlElement("IE")] public string IE { get; set; }
        [XmlElement("IEST")] public string IEST { get; set; }
        [XmlElement("IM")] public string IM { get; set; }
        [XmlElement("CNAE")] public string CNAE { get; set; }
        /// <summary>
        /// CRT is a value type with no member 0. Either constructor leaves it at the default 0
        /// until it is set, and XmlSerializer rejects that value.
        /// </summary>
        [XmlElement("CRT")] public CRT CRT { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Destinatario
{
    /// <summary>
    /// Indicador da IE do destinatário (indIEDest).
    /// </summary>
    public enum IndicadorIeDestinatario
    {
        /// <summary>
        /// Only 1, 2 and 9 are members, and there is no 0, so indIEDest must be assigned before
        /// serializing.
        /// </summary>
        [XmlEnum("1")] Contribuinte = 1,
        [XmlEnum("2")] ContribuinteIsento = 2,
        [XmlEnum("9")] NaoContribuinte = 9
    }

    /// <summary>
    /// Identificação do destinatário.
    /// </summary>
    public class dest
    {
        /// <summary>
        /// Parameterless constructor for XmlSerializer, which fills the properties from the XML
        /// elements.
        /// </summary>
        public dest() { }

        /// <summary>
        /// Eleven digits make a CPF, any other length a CNPJ.
        /// </summary>
        public dest(string cpfCnpj)
        {
            // Same rule as in emit: a null result or one that is not eleven characters long is
            // stored in CNPJ, and CPF stays null. The constructor never sets idEstrangeiro, so the
            // caller must fill it.
            var doc = StringUtils.OnlyNumericChars(cpfCnpj);
            if (doc?.Length == 11) CPF = doc; else CNPJ = doc;
        }

        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("CPF")] public string CPF { get; set; }
        [XmlElement("idEstrangeiro")] public string idEstrangeiro { get; set; }
        [XmlElement("xNome")] public string xNome { get; set; }
        [XmlElement("enderDest")] public enderDest enderDest { get; set; }
        /// <summary>
        /// Neither constructor sets indIEDest, and its default 0 has no member, so it must be
        /// assigned before the object is serialized.
        /// </summary>
        [XmlElement("indIEDest")] public IndicadorIeDestinatario indIEDest { get; set; }
        [XmlElement("IE")] public string IE { get; set; }
        [XmlElement("ISUF")] public string ISUF { get; set; }
        [XmlElement("IM")] public string IM { get; set; }
        [XmlElement("email")] public string email { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe
{
    /// <summary>
    /// Indica se o valor do item compõe o total da NF-e (indTot).
    /// </summary>
    public enum IndicadorTotal
    {
        /// <summary>
        /// Zero is a member here, so an unset indicator serializes as "0".
        /// </summary>
        [XmlEnum("0")] ValorNaoCompoeTotal = 0,
        [XmlEnum("1")] ValorCompoeTotal = 1
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual
{
    /// <summary>
    /// Origem da mercadoria (orig).
    /// </summary>
    public enum OrigemMercadoria
    {
        /// <summary>
        /// Member value and XML text are the same single digit, from 0 to 8. Because 0 is defined,
        /// an unset origin serializes as "0".
        /// </summary>
        [XmlEnum("0")] Nacional = 0,
        [XmlEnum("1")] EstrangeiraImportacaoDireta = 1,
        [XmlEnum("2")] EstrangeiraAdquiridaMercadoInterno = 2,
        [XmlEnum("3")] NacionalConteudoImportacaoSuperior40 = 3,
        [XmlEnum("4")] NacionalProcessosProdutivosBasicos = 4,
        [XmlEnum("5")] NacionalConteudoImportacaoAte40 = 5,
        [XmlEnum("6")] EstrangeiraImportacaoDiretaSemSimilar = 6,
        [XmlEnum("7")] EstrangeiraMercadoInternoSemSimilar = 7,
        [XmlEnum("8")] NacionalConteudoImportacaoSuperior70 = 8
    }

    /// <summary>
    /// CST do ICMS.
    /// </summary>
    public enum CstIcms
    {
        /// <summary>
        /// The XML text always has two digits while the numbers do not: CST00 has value 0 but text
        /// "00". Code that builds the text from the number must pad it, as CstIcmsFormat.Get does.
        /// </summary>
        [XmlEnum("00")] CST00 = 0,
        [XmlEnum("10")] CST10 = 10,
        [XmlEnum("20")] CST20 = 20,
        [XmlEnum("30")] CST30 = 30,
        [XmlEnum("40")] CST40 = 40,
        [XmlEnum("41")] CST41 = 41,
        [XmlEnum("50")] CST50 = 50,
        [XmlEnum("51")] CST51 = 51,
        [XmlEnum("60")] CST60 = 60,
        [XmlEnum("61")] CST61 = 61,
        [XmlEnum("70")] CST70 = 70,
        [XmlEnum("90")] CST90 = 90
    }

    /// <summary>
    /// CSOSN do Simples Nacional.
    /// </summary>
    public enum CsosnIcms
    {
        /// <summary>
        /// The codes are three digits and match the numeric values one for one, so (CsosnIcms)102
        /// is CSOSN102 and serializes as "102". There is no member 0.
        /// </summary>
        [XmlEnum("101")] CSOSN101 = 101,
        [XmlEnum("102")] CSOSN102 = 102,
        [XmlEnum("103")] CSOSN103 = 103,
        [XmlEnum("201")] CSOSN201 = 201,
        [XmlEnum("202")] CSOSN202 = 202,
        [XmlEnum("203")] CSOSN203 = 203,
        [XmlEnum("300")] CSOSN300 = 300,
        [XmlEnum("400")] CSOSN400 = 400,
        [XmlEnum("500")] CSOSN500 = 500,
        [XmlEnum("900")] CSOSN900 = 900
    }

    /// <summary>
    /// Modalidade de determinação da BC do ICMS (modBC).
    /// </summary>
    public enum DeterminacaoBaseIcms
    {
        [XmlEnum("0")] MargemValorAgregado = 0,
        [XmlEnum("1")] Pauta = 1,
        [XmlEnum("2")] PrecoTabeladoMaximo = 2,
        [XmlEnum("3")] ValorDaOperacao = 3
    }

    /// <summary>
    /// Modalidade de determinação da BC do ICMS ST (modBCST).
    /// </summary>
    public enum DeterminacaoBaseIcmsSt
    {
        /// <summary>
        /// The two base-mode enums share some names but not numbers. ValorDaOperacao is 3 in
        /// DeterminacaoBaseIcms and 6 here, and Pauta is 1 there and 5 here, so a value cannot be
        /// carried across by casting its int.
        /// </summary>
        [XmlEnum("0")] PrecoTabelado = 0,
        [XmlEnum("1")] ListaNegativa = 1,
        [XmlEnum("2")] ListaPositiva = 2,
        [XmlEnum("3")] ListaNeutra = 3,
        [XmlEnum("4")] Percentualdamargemdevaloradicionado = 4,
        [XmlEnum("5")] Pauta = 5,
        [XmlEnum("6")] ValorDaOperacao = 6
    }

    /// <summary>
    /// The CST as its two-digit layout text, "00" or "60".
    /// </summary>
    internal static class CstIcmsFormat
    {
        /// <summary>
        /// ToString("00") pads to at least two digits: 0 becomes "00", 10 stays "10", and a number
        /// above 99 cast into the enum would come out with three digits. For every defined member
        /// the result equals its XmlEnum text.
        /// </summary>
        public static string Get(CstIcms cst) => ((int)cst).ToString("00");
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Federal
{
    /// <summary>
    /// CST do IPI.
    /// </summary>
    public enum CSTIPI
    {
        /// <summary>
        /// The codes run from 00 to 05, 49 to 55, and 99. Because 00 is defined, an unset CSTIPI
        /// serializes as "00".
        /// </summary>
        [XmlEnum("00")] CST00 = 0, [XmlEnum("01")] CST01 = 1, [XmlEnum("02")] CST02 = 2, [XmlEnum("03")] CST03 = 3,
        [XmlEnum("04")] CST04 = 4, [XmlEnum("05")] CST05 = 5, [XmlEnum("49")] CST49 = 49, [XmlEnum("50")] CST50 = 50,
        [XmlEnum("51")] CST51 = 51, [XmlEnum("52")] CST52 = 52, [XmlEnum("53")] CST53 = 53, [XmlEnum("54")] CST54 = 54,
        [XmlEnum("55")] CST55 = 55, [XmlEnum("99")] CST99 = 99
    }

    /// <summary>
    /// CST do PIS.
    /// </summary>
    public enum CSTPIS
    {
        /// <summary>
        /// PIS codes start at 01, so the default value 0 has no member and a CSTPIS field must be
        /// set before serializing. The XML text is the value padded to two digits.
        /// </summary>
        [XmlEnum("01")] CST01 = 1, [XmlEnum("02")] CST02 = 2, [XmlEnum("03")] CST03 = 3, [XmlEnum("04")] CST04 = 4,
        [XmlEnum("05")] CST05 = 5, [XmlEnum("06")] CST06 = 6, [XmlEnum("07")] CST07 = 7, [XmlEnum("08")] CST08 = 8,
        [XmlEnum("09")] CST09 = 9, [XmlEnum("49")] CST49 = 49, [XmlEnum("50")] CST50 = 50, [XmlEnum("51")] CST51 = 51,
        [XmlEnum("52")] CST52 = 52, [XmlEnum("53")] CST53 = 53, [XmlEnum("54")] CST54 = 54, [XmlEnum("55")] CST55 = 55,
        [XmlEnum("56")] CST56 = 56, [XmlEnum("60")] CST60 = 60, [XmlEnum("61")] CST61 = 61, [XmlEnum("62")] CST62 = 62,
        [XmlEnum("63")] CST63 = 63, [XmlEnum("64")] CST64 = 64, [XmlEnum("65")] CST65 = 65, [XmlEnum("66")] CST66 = 66,
        [XmlEnum("67")] CST67 = 67, [XmlEnum("70")] CST70 = 70, [XmlEnum("71")] CST71 = 71, [XmlEnum("72")] CST72 = 72,
        [XmlEnum("73")] CST73 = 73, [XmlEnum("74")] CST74 = 74, [XmlEnum("75")] CST75 = 75, [XmlEnum("98")] CST98 = 98,
        [XmlEnum("99")] CST99 = 99
    }

    /// <summary>
    /// CST da COFINS.
    /// </summary>
    public enum CSTCOFINS
    {
        /// <summary>
        /// The codes and texts match CSTPIS, but this is a separate type, so a value moves between
        /// the two only by an explicit cast of its number.
        /// </summary>
        [XmlEnum("01")] CST01 = 1, [XmlEnum("02")] CST02 = 2, [XmlEnum("03")] CST03 = 3, [XmlEnum("04")] CST04 = 4,
        [XmlEnum("05")] CST05 = 5, [XmlEnum("06")] CST06 = 6, [XmlEnum("07")] CST07 = 7, [XmlEnum("08")] CST08 = 8,
        [XmlEnum("09")] CST09 = 9, [XmlEnum("49")] CST49 = 49, [XmlEnum("50")] CST50 = 50, [XmlEnum("51")] CST51 = 51,
        [XmlEnum("52")] CST52 = 52, [XmlEnum("53")] CST53 = 53, [XmlEnum("54")] CST54 = 54, [XmlEnum("55")] CST55 = 55,
        [XmlEnum("56")] CST56 = 56, [XmlEnum("60")] CST60 = 60, [XmlEnum("61")] CST61 = 61, [XmlEnum("62")] CST62 = 62,
        [XmlEnum("63")] CST63 = 63, [XmlEnum("64")] CST64 = 64, [XmlEnum("65")] CST65 = 65, [XmlEnum("66")] CST66 = 66,
        [XmlEnum("67")] CST67 = 67, [XmlEnum("70")] CST70 = 70, [XmlEnum("71")] CST71 = 71, [XmlEnum("72")] CST72 = 72,
        [XmlEnum("73")] CST73 = 73, [XmlEnum("74")] CST74 = 74, [XmlEnum("75")] CST75 = 75, [XmlEnum("98")] CST98 = 98,
        [XmlEnum("99")] CST99 = 99
    }
}

namespace Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado
{
    /// <summary>
    /// CST do IBS e da CBS.
    /// </summary>
    public enum CST
    {
        /// <summary>
        /// The texts are padded to three digits while the values are not: IBS_CBS_CST_010 has value
        /// 10 and text "010". ((int)cst).ToString() would therefore give "10", while formatting
        /// with "000" or serializing the enum gives the layout text.
        /// </summary>
        [XmlEnum("000")] IBS_CBS_CST_000 = 0,
        [XmlEnum("010")] IBS_CBS_CST_010 = 10,
        [XmlEnum("011")] IBS_CBS_CST_011 = 11,
        [XmlEnum("200")] IBS_CBS_CST_200 = 200,
        [XmlEnum("210")] IBS_CBS_CST_210 = 210,
        [XmlEnum("220")] IBS_CBS_CST_220 = 220,
        [XmlEnum("221")] IBS_CBS_CST_221 = 221,
        [XmlEnum("400")] IBS_CBS_CST_400 = 400,
        [XmlEnum("410")] IBS_CBS_CST_410 = 410,
        [XmlEnum("510")] IBS_CBS_CST_510 = 510,
        [XmlEnum("550")] IBS_CBS_CST_550 = 550,
        [XmlEnum("620")] IBS_CBS_CST_620 = 620,
        [XmlEnum("800")] IBS_CBS_CST_800 = 800,
        [XmlEnum("810")] IBS_CBS_CST_810 = 810,
        [XmlEnum("820")] IBS_CBS_CST_820 = 820
    }
}

namespace Veltatec.NFe.Model.InfNFe.Transporte
{
    /// <summary>
    /// Modalidade do frete (modFrete).
    /// </summary>
    public enum ModalidadeFrete
    {
        /// <summary>
        /// Codes 5 to 8 are not members. Zero is, so an unset value serializes as "0"
        /// (ContratacaoPorContaRemetente).
        /// </summary>
        [XmlEnum("0")] ContratacaoPorContaRemetente = 0,
        [XmlEnum("1")] ContratacaoPorContaDestinatario = 1,
        [XmlEnum("2")] ContratacaoPorContaTerceiros = 2,
        [XmlEnum("3")] TransporteProprioRemetente = 3,
        [XmlEnum("4")] TransporteProprioDestinatario = 4,
        [XmlEnum("9")] Isento = 9
    }

    /// <summary>
    /// Transportador.
    /// </summary>
    public class transporta
    {
        /// <summary>
        /// Parameterless constructor for XmlSerializer. It leaves every property null.
        /// </summary>
        public transporta() { }

        /// <summary>
        /// Eleven digits make a CPF, fourteen a CNPJ; anything else is left out.
        /// </summary>
        public transporta(string cnpjCpf)
        {
            // Unlike emit and dest, this constructor accepts only lengths 11 and 14. Any other
            // length, or a null result, leaves both CNPJ and CPF null, and the XML carries neither
            // element. Example: eleven digits give CPF, fourteen give CNPJ, and twelve give
            // neither.
            var doc = StringUtils.OnlyNumericChars(cnpjCpf);
            if (doc?.Length == 11) CPF = doc; else if (doc?.Length == 14) CNPJ = doc;
        }

        [XmlElement("CNPJ")] public string CNPJ { get; set; }
        [XmlElement("CPF")] public string CPF { get; set; }
        [XmlElement("xNome")] public string xNome { get; set; }
        [XmlElement("IE")] public string IE { get; set; }
        [XmlElement("xEnder")] public string xEnder { get; set; }
        [XmlElement("xMun")] public string xMun { get; set; }
        [XmlElement("UF")] public string UF { get; set; }
    }
}

namespace Veltatec.NFe.Model.InfNFe.Pagamento
{
    /// <summary>
    /// Meio de pagamento (tPag).
    /// </summary>
    public enum FormaPagamento
    {
        /// <summary>
        /// The XML text is the value padded to two digits (Dinheiro is 1 and "01"), and the
        /// Description holds a display name. Values 6 to 9, 14, and 21 to 89 are not members, and
        /// there is no member 0, so an unset FormaPagamento cannot be serialized.
        /// </summary>
        [Description("Dinheiro")] [XmlEnum("01")] Dinheiro = 1,
        [Description("Cheque")] [XmlEnum("02")] Cheque = 2,
        [Description("Cartão de Crédito")] [XmlEnum("03")] CartaoCredito = 3,
        [Description("Cartão de Débito")] [XmlEnum("04")] CartaoDebito = 4,
        [Description("Crédito Loja")] [XmlEnum("05")] CreditoLoja = 5,
        [Description("Vale Alimentação")] [XmlEnum("10")] ValeAlimentacao = 10,
        [Description("Vale Refeição")] [XmlEnum("11")] ValeRefeicao = 11,
        [Description("Vale Presente")] [XmlEnum("12")] ValePresente = 12,
        [Description("Vale Combustível")] [XmlEnum("13")] ValeCombustivel = 13,
        [Description("Boleto Bancário")] [XmlEnum("15")] BoletoBancario = 15,
        [Description("Depósito Bancário")] [XmlEnum("16")] DepositoBancario = 16,
        [Description("Pagamento Instantâneo (PIX)")] [XmlEnum("17")] PagamentoInstantaneoPix = 17,
        [Description("Transferência bancária, Carteira Digital")] [XmlEnum("18")] TransferenciaBancaria = 18,
        [Description("Programa de fidelidade, Cashback, Crédito Virtual")] [XmlEnum("19")] ProgramaFidelidade = 19,
        [Description("Pagamento Instantâneo (PIX) - Estático")] [XmlEnum("20")] PixEstatico = 20,
        [Description("Sem pagamento")] [XmlEnum("90")] SemPagamento = 90,
        [Description("Outros")] [XmlEnum("99")] Outro = 99
    }

    /// <summary>
    /// Tipo de integração do pagamento com o sistema de automação (tpIntegra).
    /// </summary>
    public enum TipoIntegracaoPagamento
    {
        /// <summary>
        /// There is no member 0, so an unset value has no XML text and must be set to 1 or 2 before
        /// serializing.
        /// </summary>
        [XmlEnum("1")] Integrado = 1,
        [XmlEnum("2")] NaoIntegrado = 2
    }
}
