/*
 * Maps one row of the Empresa table to an object whose properties are bound to columns by
 * attributes, so the column a value lives in is the attribute's Name, not the property name: Cnpj
 * is stored in CGC, Municipio in Cidade and ClienteConsumidor in ClienteaVista. The class only
 * carries data: identity and address, sale defaults such as cost centres, discount and interest
 * rates, scale barcode layout, fiscal document settings, e-mail sending settings, and codes for
 * outside integrations grouped at the end. The Length and IsNullable values on each attribute are
 * the limits a stored value has to respect.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.IntegradorSiscobra.Tabela
{
    /// <summary>
    /// The Table attribute, not the class name, decides which table is mapped, so renaming the
    /// class keeps the mapping while changing Name points it at another table.
    /// </summary>
    [Table(Name = "Empresa", Description = "Tabela de Cadastro de Empresas")]
    public class EmpresaSiscobraSafeVO : SafeEntity
	{
        /// <summary>
        /// Id is nullable and marked IncrementalKey, so an instance that has not been stored yet
        /// can carry no code. It is a double, so codes taken from other entities must be compared
        /// as doubles.
        /// </summary>
        [Column(Name = "Codigo", Header = "Código"), IncrementalKey]
        public double? Id { get; set; }

        /// <summary>
        /// Razao, Cnpj, Ie and InscricaoMunicipal are the required text columns (IsNullable false),
        /// so they need values before a row is saved.
        /// </summary>
        [Column(Name = "Razao", Header = "Razão", IsNullable = false, Length = 50)]
        public string Razao { get; set; }

        [Column(Name = "Fantasia", Header = "Fantasia", Length = 50)]
        public string Fantasia { get; set; }

        /// <summary>
        /// CNPJ goes in the CGC column with Length 14, so the fourteen digits fit only without
        /// punctuation: the formatted form 00.000.000/0000-00 takes 18 characters.
        /// </summary>
        [Column(Name = "CGC", Header = "CNPJ", IsNullable = false, Length = 14)]
        public string Cnpj { get; set; }

        [Column(Name = "InscricaoEstadual", Header = "IE", IsNullable = false, Length = 14)]
        public string Ie { get; set; }

        [Column(Name = "InscricaoMunicipal", Header = "InscricaoMunicipal", IsNullable = false, Length = 14)]
        public string InscricaoMunicipal { get; set; }

        /// <summary>
        /// CEP allows 8 characters, which holds the eight digits of a postal code with the hyphen
        /// removed; 12345-678 is 9 characters and would not fit.
        /// </summary>
        [Column(Name = "CEP", Header = "CEP do Endereço", IsNullable = true, Length = 8)]
        public string CEP { get; set; }

        [Column(Name = "Endereco", Header = "Endereço", IsNullable = true, Length = 60)]
        public string Endereco { get; set; }

        [Column(Name = "Numero", Header = "Número do Endereço", IsNullable = true, Length = 10)]
        public string Numero { get; set; }

        [Column(Name = "Complemento", Header = "Complemento do Endereço", IsNullable = true, Length = 60)]
        public string Complemento { get; set; }

        [Column(Name = "Bairro", Header = "Bairro do Endereço", IsNullable = true, Length = 60)]
        public string Bairro { get; set; }

        [Column(Name = "Cidade", Header = "Município do Endereço", IsNullable = true, Length = 60)]
        public string Municipio { get; set; }

        /// <summary>
        /// UF takes the two-letter state code.
        /// </summary>
        [Column(Name = "UF", Header = "UF do Município", IsNullable = true, Length = 2)]
        public string UF { get; set; }

        /// <summary>
        /// Fone allows 11 characters: two area-code digits plus a nine-digit number, with no
        /// parentheses, spaces or hyphen.
        /// </summary>
        [Column(Name = "Fone", Header = "Fone", IsNullable = true, Length = 11)]
        public string Fone { get; set; }

        /// <summary>
        /// The next five values are numeric codes of other records: a consumer client, and one cost
        /// centre for each way of paying (cash, card, term and cheque). They are non-nullable
        /// doubles, so a new instance holds 0 in each until set.
        /// </summary>
        [Column(Name = "ClienteaVista", Header = "Cliente Consumidor")]
        public double ClienteConsumidor { get; set; }

        [Column(Name = "cCustoVendaVista", Header = "Centro de Custo Venda Dinheiro")]
        public double CentroCustoVendaDinheiro { get; set; }

        [Column(Name = "cCustoCartao", Header = "Centro de Custo Venda Cartão")]
        public double CentroCustoVendaCartao { get; set; }

        [Column(Name = "cCustoVendaPrazo", Header = "Centro de Custo Venda Prazo")]
        public double CentroCustoVendaPrazo { get; set; }

        [Column(Name = "cCustoCHVendaPrazo", Header = "Centro de Custo Venda Cheque")]
        public double CentroCustoVendaCheque { get; set; }

        /// <summary>
        /// The discount limit, automatic credit limit and interest and fine rates are decimal, so
        /// amounts and percentages keep exact decimal digits instead of the binary rounding a
        /// double would add.
        /// </summary>
        [Column(Name = "DescontoMaximo", Header = "Desconto Máximo Venda")]
        public decimal DescontoMaximo { get; set; }

        [Column(Name = "LimiteCredAuto", Header = "Limite Crédito Automático")]
        public decimal LimiteCreditoAutomatico { get; set; }

        [Column(Name = "TxJuros", Header = "Taxa Juros")]
        public decimal TaxaJuros { get; set; }

        [Column(Name = "TxMulta", Header = "Taxa Multa")]
        public decimal TaxaMulta { get; set; }

        /// <summary>
        /// The four scale fields describe how a weighed item's EAN barcode is laid out: the prefix
        /// that marks it, how many characters carry the product code, where the weight starts and
        /// how many characters it takes. They are doubles even though they hold whole positions and
        /// lengths.
        /// </summary>
        [Column(Name = "Balanca_PI_Codigo", Header = "Balança - Prefixo do EAN")]
        public double BalancaPrefixoEan { get; set; }

        [Column(Name = "Balanca_TAM_Codigo", Header = "Balança - Tamanho do Código do Produto")]
        public double BalancaTamanhoCodigo { get; set; }

        [Column(Name = "Balanca_PI_Peso", Header = "Balança - Posição Inicial do Peso")]
        public double BalancaPosicaoInicialPeso { get; set; }

        [Column(Name = "Balanca_TAM_Peso", Header = "Balança - Tamnho do Peso")]
        public double BalancaTamanhoPeso { get; set; }

        [Column(Name = "Balanca_Peso", Header = "Balança - Impressão Etiqueta por Peso?")]
        public bool BalancaImpressaoPorPeso { get; set; }

        /// <summary>
        /// The promotional message is capped at 60 characters and each of the two notice lines at
        /// 48, so longer text has to be cut before saving.
        /// </summary>
        [Column(Name = "Mensagem", Header = "Msg Promocional", Length = 60)]
        public string MensagemPromocional { get; set; }

        [Column(Name = "Procon1", Header = "Msg Procon2", Length = 48)]
        public string Procon1 { get; set; }

        [Column(Name = "Procon2", Header = "Msg Procon2", Length = 48)]
        public string Procon2 { get; set; }

        /// <summary>
        /// RegimeTributario declares no Length, so no size limit is set for it here.
        /// </summary>
        [Column(Name = "RegimeTributario", Header = "Regime Tributario")]
        public string RegimeTributario { get; set; }

        /// <summary>
        /// One combined rate covers federal, state and municipal taxes, as its header states.
        /// </summary>
        [Column(Name = "PercImpostosAprox", Header = "Alíquota dos de tributos federais, estaduais e municipais", IsNullable = true)]
        public decimal ImpostoAproximadoAliquota { get; set; }

        /// <summary>
        /// The NF-e certificate is referenced by its serial number together with the PIN stored
        /// below. NF-e and NFC-e each keep their own environment value as an int.
        /// </summary>
        [Column(Name = "CertificadoNFeNumeroSerial", Header = "Certificado NFe", IsNullable = true)]
        public string NfeCertificado { get; set; }

        [Column(Name = "AmbienteNFE", Header = "Ambiente NFe", IsNullable = true)]
        public int AmbienteNFE { get; set; }

        [Column(Name = "NFCeAmbiente", Header = "Ambiente NFCe", IsNullable = true)]
        public int NFCeAmbiente { get; set; }

        [Column(Name = "NFCeVersaoPL", Header = "Versao PL NFCe", IsNullable = true)]
        public string NFCeVersaoPL { get; set; }

        [Column(Name = "CertificadoNFePin", Header = "Pin Certificado NFe", IsNullable = true, Length = 10)]
        public string NfeCertificadoPin { get; set; }

        /// <summary>
        /// The NFC-e token and CSC are capped at 6 and 36 characters.
        /// </summary>
        [Column(Name = "NFCeToken", Header = "Token NFCe", Length = 6)]
        public string NfceToken { get; set; }

        [Column(Name = "NFCeCSC", Header = "CSC NFCe", Length = 36)]
        public string NfceCsc { get; set; }

        /// <summary>
        /// Host, port, user, password and the SSL flag together describe one SMTP server for
        /// sending e-mail. SmtpPort is an int, so a new instance holds 0 until it is set.
        /// </summary>
        [Column(Name = "Email", Header = "E-mail", IsNullable = true, Length = 50)]
        public string Email { get; set; }

        [Column(Name = "SMTP", Header = "Servidor SMTP", IsNullable = true, Length = 50)]
        public string SmtpHost { get; set; }

        [Column(Name = "PortaSMTP", Header = "Porta Servidor SMTP", IsNullable = true)]
        public int SmtpPort { get; set; }

        [Column(Name = "UsuarioSMTP", Header = "Usuário Servidor SMTP", IsNullable = true, Length = 50)]
        public string SmtpUserName { get; set; }

        [Column(Name = "SenhaSMTP", Header = "Senha Servidor SMTP", IsNullable = true, Length = 30)]
        public string SmtpPassword { get; set; }

        [Column(Name = "ConexaoSSL", Header = "Servidor SMTP Rerquer SSL?")]
        public bool SmtpEnableSsl { get; set; }

        [Column(Name = "MultPrecVenda", Header = "MultiPreco Venda")]
        public bool MultPrecVenda { get; set; }

        /// <summary>
        /// The Ixtaren codes are kept as strings of up to 20 or 30 characters.
        /// </summary>
        [Column(Name = "IxtarenCodTabela", Header = "Codigo Para Tabela do Banco Topasio", IsNullable = true, Length = 20)]
        public string IxtarenCodigoTabela { get; set; }

        [Column(Name = "IxtarenCodProduto", Header = "Codigo Para protudo do Banco Topasio", IsNullable = true, Length = 20)]
        public string IxtarenCodigoProduto { get; set; }

        [Column(Name = "IxtarenCodContraParte", Header = "Codigo Para Contra Parte do Banco Topasio", IsNullable = true, Length = 30)]
        public string IxtarenCodigoContraParte { get; set; }

        [Column(Name = "IxtarenCodFilial", Header = "Codigo Para Filial do Banco Topasio", IsNullable = true, Length = 30)]
        public string IxtarenCodigoFilial { get; set; }

        #region Sisobra
        /// <summary>
        /// This group holds an associate code and password, a URL, and three query codes for
        /// individuals, companies and cheques. Each allows 30 characters, the URL included.
        /// </summary>
        [Column(Name = "SOPHUS_CodigoAssociado", Header = "Codigo do Associado SPC", IsNullable = true, Length = 30)]
        public string SOPHUS_CodigoAssociado { get; set; }

        [Column(Name = "SOPHUS_SenhaAssociado", Header = "Senha do Associado SPC", IsNullable = true, Length = 30)]
        public string SOPHUS_SenhaAssociado { get; set; }

        [Column(Name = "SOPHUS_URL", Header = "Url SPC", IsNullable = true, Length = 30)]
        public string SOPHUS_URL { get; set; }

        [Column(Name = "SOPHUS_CodConsultaSPC_PF", Header = "Codigo consulta SPC Pessoa Física", IsNullable = true, Length = 30)]
        public string SOPHUS_CodConsultaSPC_PF { get; set; }

        [Column(Name = "SOPHUS_CodConsultaSPC_PJ", Header = "Codigo consulta SPC Pessoa Júridica", IsNullable = true, Length = 30)]
        public string SOPHUS_CodConsultaSPC_PJ { get; set; }

        [Column(Name = "SOPHUS_CodConsultaCheque", Header = "Codigo consulta SPC Cheque", IsNullable = true, Length = 30)]
        public string SOPHUS_CodConsultaCheque { get; set; }
        #endregion

        #region Siscobra
        /// <summary>
        /// The last two columns give the branch code (up to 30 characters) and its URL (up to 60)
        /// for the integration in this namespace.
        /// </summary>
        [Column(Name = "SISCOBRA_CodigoFilial", Header = "Codigo da filial do siscobra", IsNullable = true, Length = 30)]
        public string SiscobraCodigoFilial { get; set; }

        [Column(Name = "SISCOBRA_Url", Header = "url da filial do siscobra", IsNullable = true, Length = 60)]
        public string SiscobraUrl { get; set; }
        #endregion
	}
}
