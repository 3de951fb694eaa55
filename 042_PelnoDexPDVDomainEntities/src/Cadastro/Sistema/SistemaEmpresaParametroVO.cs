/*
 * Maps one row of the company-parameters table to a plain object whose properties are read and
 * written by a data framework through attributes. Each property carries a column attribute giving
 * the stored column name, a display header, and where set, nullability and maximum length. The row
 * groups identity and address data with sales, invoice, table-service, scale, pharmacy-plan and
 * price-table settings. The only behaviour is the text override at the end, which shows the
 * company's legal name for this row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Sistema
{
    /// <summary>
    /// The table attribute binds the class to TbSys_EmpresaParametro; the base entity type supplies
    /// shared members such as the fallback DefaultText.
    /// </summary>
    [Table(
        Name = "TbSys_EmpresaParametro",
        Description = "Parâmetros de Empresa"
        )]
    public class SistemaEmpresaParametroVO : PdvEntity
    {
        /// <summary>
        /// Reads the company code from column cEmpresa and marks it as one part of a composite key,
        /// so the remaining key columns come from the base type or the framework. It is a nullable
        /// double, so an unsaved row can have no code.
        /// </summary>
        [ColumnAttribute(
            Name = "cEmpresa",
            Header = "Código"
            )]
        [CompositeKeyPart]
        public double? Id { get; set; }

        [ColumnAttribute(
            Name = nameof(Razao),
            Header = "Razão",
            IsNullable = false,
            Length = 60)]
        public string Razao { get; set; }

        [ColumnAttribute(
            Name = nameof(Fantasia),
            Header = "Fantasia",
            IsNullable = false,
            Length = 60)]
        public string Fantasia { get; set; }

        /// <summary>
        /// A length of 14 fits a CNPJ as bare digits only; the 18-character masked form with dots,
        /// slash and dash would exceed it.
        /// </summary>
        [ColumnAttribute(
            Name = nameof(Cnpj),
            Header = "CNPJ",
            IsNullable = false,
            Length = 14)]
        public string Cnpj { get; set; }

        /// <summary>
        /// Name overrides the column to "IE" while the property is Ie, so the framework maps by the
        /// attribute's Name and not by the property name; the same holds for IM, UF, CRT and the
        /// "c"-prefixed key columns.
        /// </summary>
        [ColumnAttribute(
            Name = "IE",
            Header = "Inscrição Estadual",
            IsNullable = false,
            Length = 20)]
        public string Ie { get; set; }


        [ColumnAttribute(
            Name = "IM",
            Header = "Inscrição Municipal",
            IsNullable = true,
            Length = 20)]
        public string Im { get; set; }


        [ColumnAttribute(
            Name = nameof(Endereco),
            Header = "Endereço",
            IsNullable = false,
            Length = 60)]
        public string Endereco { get; set; }

        [ColumnAttribute(
            Name = nameof(Numero),
            Header = "Número do Endereço",
            IsNullable = true,
            Length = 10)]
        public string Numero { get; set; }

        [ColumnAttribute(
            Name = nameof(Complemento),
            Header = "Complemento do Endereço",
            IsNullable = true,
            Length = 60)]
        public string Complemento { get; set; }

        [ColumnAttribute(
            Name = nameof(Bairro),
            Header = "Bairro do Endereço",
            IsNullable = false,
            Length = 60)]
        public string Bairro { get; set; }


        /// <summary>
        /// Nullable int holding the municipality code (IBGE codes are seven digits), while the name
        /// and UF beside it are required text.
        /// </summary>
        [ColumnAttribute(
            Name = "cMunicipio",
            Header = "Código do Município - IBGE",
            IsNullable = true)]
        public int? MunicipioId { get; set; }


        [ColumnAttribute(
            Name = nameof(MunicipioNome),
            Header = "Nome do Município",
            IsNullable = false,
            Length = 60)]
        public string MunicipioNome { get; set; }


        /// <summary>
        /// Two characters fit a state abbreviation such as SP.
        /// </summary>
        [ColumnAttribute(
            Name = "UF",
            Header = "UF do Município",
            IsNullable = false,
            Length = 2)]
        public string Uf { get; set; }


        /// <summary>
        /// Eight characters fit a CEP without its hyphen, for example 01310100 rather than
        /// 01310-100.
        /// </summary>
        [ColumnAttribute(
            Name = nameof(Cep),
            Header = "CEP do Endereço",
            IsNullable = false,
            Length = 8)]
        public string Cep { get; set; }


        [ColumnAttribute(
            Name = nameof(Fone),
            Header = "Fone",
            IsNullable = false,
            Length = 11)]
        public string Fone { get; set; }


        /// <summary>
        /// Declared as a one-character column although the property is an int, so the regime code
        /// is a single digit.
        /// </summary>
        [ColumnAttribute(
            Name = "CRT",
            Header = "Código de Regime Tributário",
            IsNullable = false,
            Length = 1)]
        public int Crt { get; set; }


        /// <summary>
        /// TaxaJuros and TaxaMulta are required decimals; the attribute does not say whether they
        /// hold percentages or fractions.
        /// </summary>
        [ColumnAttribute(
            Name = nameof(TaxaJuros),
            Header = "Taxa de Juros Venda a Prazo",
            IsNullable = false)]
        public decimal TaxaJuros { get; set; }


        [ColumnAttribute(
            Name = nameof(TaxaMulta),
            Header = "Taxa de Multa Venda a Prazo",
            IsNullable=false)]
        public decimal TaxaMulta { get; set; }


        /// <summary>
        /// Boolean columns like this one set no IsNullable, so their nullability is whatever the
        /// attribute defaults to.
        /// </summary>
        [ColumnAttribute(
            Name = nameof(FinanceiroNaoEstornarPix),
            Header = "Não Estornar Pix Online?")]
        public bool FinanceiroNaoEstornarPix { get; set; }


        [ColumnAttribute(
            Name = nameof(DescontoMaximo),
            Header = "Desconto Máximo na Venda",
            IsNullable = false)]
        public decimal DescontoMaximo { get; set; }

        [ColumnAttribute(
            Name = "ManterVenctoOrigDplRefatura",
            Header = "Manter Vencimento Original Dpl Refatura?")]
        public bool ManterVencimentoOriginalDplRefatura { get; set; }


        [ColumnAttribute(
            Name = nameof(VendaExcluirIcmsDaBaseCalculoPisCofins),
            Header = "Excluir Icms da Base de Calculo do Pis e Cofins?")]
        public bool VendaExcluirIcmsDaBaseCalculoPisCofins { get; set; }


        [ColumnAttribute(
            Name = nameof(VendaAproveitamentoIcmsStPercentual),
            Header = "Percentual Aproveitamento de Crédito ICMS ST Simples")]
        public decimal VendaAproveitamentoIcmsStPercentual { get; set; }


        /// <summary>
        /// Refers to a client row by its double key, the same key type as Id, naming the default
        /// consumer client used on sales.
        /// </summary>
        [ColumnAttribute(
            Name = "VendaClienteConsumidor",
            Header = "Cliente Consumidor Padrão",
            IsNullable = false)]
        public double? VendaClienteConsumidorId { get; set; }


        /// <summary>
        /// A second, optional client key for the delivery channel named in the header; null means
        /// no such client is set.
        /// </summary>
        [ColumnAttribute(
            Name = "VendaClienteZeDelivery",
            Header = "Cliente Zé Delivery",
            IsNullable = true)]
        public double? VendaClienteZeDeliveryId { get; set; }


        [ColumnAttribute(
            Name = nameof(NfceMensagemPromocional),
            Header = "Msg Promocional",
            IsNullable = true,
            Length = 60)]
        public string NfceMensagemPromocional { get; set; }


        [ColumnAttribute(
            Name = nameof(NfceMensagemProcon),
            Header = "Msg PROCON",
            IsNullable = true,
            Length = 1000)]
        public string NfceMensagemProcon { get; set; }


        [ColumnAttribute(
            Name = nameof(NfceMensagemPadrao),
            Header = "Msg Padrão NFe",
            IsNullable = true,
            Length = 1000)]
        public string NfceMensagemPadrao { get; set; }


        [ColumnAttribute(
            Name = nameof(NfceAmbiente),
            Header = "Ambiente da NFe",
            IsNullable = true,
            Length = 30)]
        public string NfceAmbiente { get; set; }


        [ColumnAttribute(
            Name = nameof(NfcePacoteLiberacao),
            Header = "PL da NFe",
            IsNullable = true,
            Length = 30)]
        public string NfcePacoteLiberacao { get; set; }


        /// <summary>
        /// Six characters fit the NFC-e token identifier, and the CSC below gets 36, the width of a
        /// hyphenated GUID-style code.
        /// </summary>
        [ColumnAttribute(
            Name = nameof(NfceToken),
            Header = "cToken da NFCe",
            IsNullable = true,
            Length = 6)]
        public string NfceToken { get; set; }


        [ColumnAttribute(
            Name = "NfceCSC",
            Header = "CSC da NFCe",
            IsNullable = true,
            Length = 36)]
        public string NfceCsc { get; set; }


        /// <summary>
        /// Up to 250 characters, which is enough for a file path or certificate identifier but not
        /// for encoded certificate content.
        /// </summary>
        [ColumnAttribute(
            Name = nameof(NfceCertificadoDigital),
            Header = "Certificado Digital da NFe",
            IsNullable = true,
            Length = 250)]
        public string NfceCertificadoDigital { get; set; }


        /// <summary>
        /// This flag and the bool and text below configure table service; the name is shortened in
        /// the column ("Atend", "Individual") to differ from the property.
        /// </summary>
        [ColumnAttribute(
            Name = "GourmetBloquearAtendConsumidor",
            Header = "Bloquear Atendimento Gourmet para o Cliente Consumidor?")]
        public bool GourmetBloquearAtendimentoConsumidor { get; set; }


        [ColumnAttribute(
            Name = nameof(GourmetMensagemSaida),
            Header = "Msg Saida Gourmet",
            IsNullable = true,
            Length = 1000)]
        public string GourmetMensagemSaida { get; set; }


        [ColumnAttribute(
            Name = "GourmetLancarItensIndividual",
            Header = "Lançar intes individualmente Atendimento Gourmet?")]
        public bool GourmetLancarItensIndividualmente { get; set; }


        /// <summary>
        /// The four decimals below hold the waiter fee, the cover charge and delivery fees as both
        /// percentage and currency amount, separate columns so either kind can be set.
        /// </summary>
        [ColumnAttribute(
            Name = nameof(GourmetTaxaServicoGarcom),
            Header = "Taxa de Garçom Atendimento Gourmet?")]
        public decimal GourmetTaxaServicoGarcom { get; set; }


        [ColumnAttribute(
            Name = nameof(GourmetCouvertArtistico),
            Header = "Valor do Couvert Artístico Atendimento Gourmet?")]
        public decimal GourmetCouvertArtistico { get; set; }


        [ColumnAttribute(
            Name = nameof(GourmetTaxaEntregaPercentual),
            Header = "Taxa de Entrega (%) Atendimento Gourmet?")]
        public decimal GourmetTaxaEntregaPercentual { get; set; }


        [ColumnAttribute(
            Name = nameof(GourmetTaxaEntregaValor),
            Header = "Taxa de Entrega (R$) Atendimento Gourmet?")]
        public decimal GourmetTaxaEntregaValor { get; set; }


        /// <summary>
        /// The four Balanca integers give, per their headers, the EAN prefix, product-code length,
        /// weight start position and weight length, i.e. how a scale label's digits are split; none
        /// are nullable, so unset values read as zero.
        /// </summary>
        [ColumnAttribute(
            Name = nameof(BalancaPrefixoEan),
            Header = "Prefixo do Ean")]
        public int BalancaPrefixoEan { get; set; }


        [ColumnAttribute(
            Name = nameof(BalancaTamanhoCodigo),
            Header = "Tamanho do Código do Produto")]
        public int BalancaTamanhoCodigo { get; set; }


        [ColumnAttribute(
            Name = nameof(BalancaPosicaoInicialPeso),
            Header = "Posição Inicial do Peso")]
        public int BalancaPosicaoInicialPeso { get; set; }


        [ColumnAttribute(
            Name = nameof(BalancaTamanhoPeso),
            Header = "Tamnho do Peso")]
        public int BalancaTamanhoPeso { get; set; }


        [ColumnAttribute(
            Name = nameof(BalancaImpressaoPorPeso),
            Header = "Impressão Etiqueta por Peso?")]
        public bool BalancaImpressaoPorPeso { get; set; }
        
        /// <summary>
        /// The three text columns below are optional and 30 characters each, and the two double
        /// keys after them name the default client and plan for that pharmacy program.
        /// </summary>
        [ColumnAttribute(
            Name = nameof(EpharmaCodigoFarmacia),
            Header = "Código Farmácia e-Pharma",
            Length = 30,
            IsNullable = true
        )]
        public string EpharmaCodigoFarmacia { get; set; }
        
        
        [ColumnAttribute(
            Name = nameof(EpharmaLogin),
            Header = "Login Farmácia e-Pharma",
            Length = 30,
            IsNullable = true
        )]
        public string EpharmaLogin { get; set; }
        
        [ColumnAttribute(
            Name = nameof(EpharmaSenha),
            Header = "Senha Farmácia e-Pharma",
            Length = 30,
            IsNullable = true
        )]
        public string EpharmaSenha { get; set; }
        
        [ColumnAttribute(
            Name = "cEpharmaCliente",
            Header = "Cliente Padrão Farmácia e-Pharma",
            IsNullable = true
        )]
        public double? EpharmaClienteId { get; set; }
        
        [ColumnAttribute(
            Name = "cEpharmaPlano",
            Header = "Plano Padrão Farmácia e-Pharma",
            IsNullable = true
        )]
        public double? EpharmaPlanoId { get; set; }
        
        /// <summary>
        /// Optional key of the price table used when no other is chosen; null leaves it unset.
        /// </summary>
        [ColumnAttribute(
            Name = "cTabelaPrecoPadrao",
            Header = "Tabela de Preços Padrão",
            IsNullable = true
        )]
        public double? TabelaPrecoPadraoId { get; set; }



        /// <summary>
        /// Returns Razao when it is not null, otherwise the base entity's text; an empty Razao is
        /// not null, so it is returned as an empty string rather than falling back.
        /// </summary>
        public override string DefaultText => this.Razao ?? base.DefaultText;
    }
}
