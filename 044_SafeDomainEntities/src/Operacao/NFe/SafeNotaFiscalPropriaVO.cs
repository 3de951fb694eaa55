/*
 * Entity for the NotasFiscaisPropria table holding an issued invoice: header identifiers, dates,
 * tax totals, electronic-invoice XML and status flags, each property tagged with its column. Its
 * only behaviour is the DefaultText override, which builds a readable label from Modelo, Serie and
 * NumeroNF and falls back to the base SafeEntity text when any of the three has no value.
 * Identifiers and numbers are doubles and money is decimal. Several properties use names that
 * differ from their columns, so database queries must use the column names in the attributes.
 */
using System;
using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.NFe
{
    /// <summary>
    /// Classe que representa a entidade de Notas Fiscais
    /// </summary>
    [TableAttribute(Name = "NotasFiscaisPropria", Description = "Tabela de Notas Fiscais Eletrônicas")]
    public class SafeNotaFiscalPropriaVO : SafeEntity
    {

        /// <summary>
        /// The setter is protected and the key uses generation method Method1, so outside code
        /// cannot assign it.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Method1)]
        [ColumnAttribute(Name = "Cod", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Modelo is limited to 2 characters. A null or empty Modelo makes DefaultText fall back to
        /// the base text.
        /// </summary>
        [ColumnAttribute(Name = "Modelo", Header = "Modelo", Length = 2)]
        public string Modelo { get; set; }

        /// <summary>
        /// Serie and NumeroNF are nullable doubles, and either one being null also triggers the
        /// DefaultText fallback.
        /// </summary>
        [ColumnAttribute(Name ="Serie", Header = "Série")]
        public double? Serie { get; set; }

        [ColumnAttribute(Name = "NumeroNF", Header = "Número NF")]
        public double? NumeroNF { get; set; }

        /// <summary>
        /// Usar S para Saida e E para Entrada. Tamanho qde 1
        /// </summary>
        [ColumnAttribute(Name = "EntradaSaida", Header = "Entrada/Saida", Length = 1)]
        public string EntradaSaida { get; set; }

        /// <summary>
        /// Identificador único do cliente através do Inteiro
        /// </summary>
        [ColumnAttribute(Name = "Cliente", IsNullable = false)]
        public double? Cliente { get; set; }

        /// <summary>
        /// Identificador único do vendedor através do Inteiro
        /// </summary>
        [ColumnAttribute(Name = "Vendedor", IsNullable = false)]
        public double? Vendedor { get; set; }

        /// <summary>
        /// Data de Emissão da Nota Fiscal
        /// </summary>
        [ColumnAttribute(Name = "Emissao", Header = "Data Emissão", IsOnlyDatePart = true)]
        public DateTime Emissao { get; set; }

        /// <summary>
        /// Data de Saida NFe Modelo 2
        /// </summary>
        [ColumnAttribute(Name = "Saida", Header = "Data Saida", IsOnlyDatePart = true)]
        public DateTime Saida { get; set; }

        /// <summary>
        /// Hora de Saida NFe Modelo 2
        /// </summary>
        [ColumnAttribute(Name = "HoraSaida", Header = "Hora Saida", IsOnlyDatePart = false)]
        public DateTime HoraSaida { get; set; }

        /// <summary>
        /// Data de Lançamento da Entrada
        /// </summary>
        [ColumnAttribute(Name = "DataLanc", Header = "Data Lançamento", IsOnlyDatePart = true)]
        public DateTime DataLancamento { get; set; }

        /// <summary>
        /// NaturezaOperacao, Venda and OS are non-nullable doubles, so an unset reference reads 0
        /// rather than null.
        /// </summary>
        [ColumnAttribute(Name = "NaturezaOper", Header = "Natureza Operaçao")]
        public double NaturezaOperacao { get; set; }

        [ColumnAttribute(Name = "Venda", Header = "Venda")]
        public double Venda { get; set; }

        [ColumnAttribute(Name = "OS", Header = "OS")]
        public double OS { get; set; }

        /// <summary>
        /// The property name differs from its column, Msg, and it is a nullable double rather than
        /// text.
        /// </summary>
        [ColumnAttribute(Name = "Msg", IsNullable = true)]
        public double? InfComplemetares { get; set; }

        /// <summary>
        /// Observacoes maps to the Obs column and declares no length.
        /// </summary>
        [ColumnAttribute(Name = "Obs", Header = "Obs")]
        public string Observacoes { get; set; }

        /// <summary>
        /// Tax and total amounts are decimal. Column names such as BaseICMS, ICMSSub and TotalVenda
        /// differ from the property names.
        /// </summary>
        [ColumnAttribute(Name = "BaseICMS", Header = "Valor Base Calculo ICMS")]
        public decimal IcmsValorBaseCalculo { get; set; }

        [ColumnAttribute(Name = "ICMS", Header = "Valor ICMS")]
        public decimal IcmsValor { get; set; }

        [ColumnAttribute(Name = "BaseICMSSub", Header = "Valor Base Calculo ICMS ST")]
        public decimal IcmsValorBaseCalculoSt { get; set; }

        [ColumnAttribute(Name = "ICMSSub", Header = "Valor ICMS Sub")]
        public decimal IcmsSubValor { get; set; }

        [ColumnAttribute(Name = "PIS", Header = "Valor PIS")]
        public decimal PisValor { get; set; }

        [ColumnAttribute(Name = "COFINS", Header = "Valor COFINS")]
        public decimal CofinsValor { get; set; }

        [ColumnAttribute(Name = "TotalVenda", Header = "Total NF")]
        public decimal ValorTotal { get; set; }

        [ColumnAttribute(Name = "DescontoP", Header = "Valor Desconto Produtos")]
        public decimal DescontoProdutosValor { get; set; }

        [ColumnAttribute(Name = "OutrasDespesas", Header = "Valor Outras Despesas")]
        public decimal OutrasDespesasValor { get; set; }

        [ColumnAttribute(Name = "Frete", Header = "Valor Frete")]
        public decimal FreteValor { get; set; }

        /// <summary>
        /// NFeNumero holds up to 44 characters, while the protocol and receipt numbers here and
        /// below are capped at 15.
        /// </summary>
        [ColumnAttribute(Name = "NFeNumero", Header = "NFe Número", Length = 44)]
        public string NFeNumero { get; set; }

        [ColumnAttribute(Name = "NFeProtocolo", Header = "NFe Protocolo", Length = 15)]
        public string NFeProtocolo { get; set; }

        [ColumnAttribute(Name = "NFeRecibo", Header = "NFe Recibo", Length = 15)]
        public string NFeRecibo { get; set; }

        /// <summary>
        /// The XML columns declare no Length, unlike the short identifier columns around them.
        /// </summary>
        [ColumnAttribute(Name = "NFeXML", Header = "XML")]
        public string NFeXml { get; set; }

        [ColumnAttribute(Name = "NFeXMLAssinada", Header = "XML Assinado")]
        public string NFeXmlAssinado { get; set; }

        [ColumnAttribute(Name = "NFeXMLCancelamento", Header = "XML Cancelamento")]
        public string NFeXMLCancelamento { get; set; }

        [ColumnAttribute(Name = "NFeXMLInutilizacao", Header = "XML Inutilização")]
        public string NFeXMLInutilizacao { get; set; }

        [ColumnAttribute(Name = "NFeXMLDestinatario", Header = "XML Cancelamento")]
        public string NFeXMLDestinatario { get; set; }

        /// <summary>
        /// These flags are bool with Length 1 on their columns, and a plain bool reads false until
        /// set.
        /// </summary>
        [ColumnAttribute(Name = "NFeContingencia", Header = "Emissão em Contingencia?", Length = 1)]
        public bool NFeContingencia { get; set; }

        [ColumnAttribute(Name = "NFeInutilizada", Header = "NFe Inutilizada?", Length = 1)]
        public bool NFeInutilizada { get; set; }

        [ColumnAttribute(Name = "NFeProtocoloInutilizacao", Header = "NFe Protocolo Inutilização", Length = 15)]
        public string NFeProtocoloInutilizacao { get; set; }

        [ColumnAttribute(Name = "NFeCancelada", Header = "NFe Cancelada?", Length = 1)]
        public bool NFeCancelada { get; set; }

        [ColumnAttribute(Name = "NFeProtocoloCancelamento", Header = "NFe Protocolo Cancelamento", Length = 15)]
        public string NFeProtocoloCancelamento { get; set; }

        [ColumnAttribute(Name = "NFeDenegada", Header = "NFe Denegada?", Length = 1)]
        public bool NFeDenegada { get; set; }

        /// <summary>
        /// cStatus is limited to 3 characters and xMotivo to 255. The property names CodigoStatus
        /// and Motivo differ from those columns.
        /// </summary>
        [ColumnAttribute(Name = "cStatus", Header = "Código do Status", IsNullable = true, Length = 3)]
        public string CodigoStatus { get; set; }

        [ColumnAttribute(Name = "xMotivo", Header = "Motivo ref. ao Código do Status", Length = 255)]
        public string Motivo { get; set; }

        /// <summary>
        /// Estado is the only int-typed numeric field in this class, and it accepts null.
        /// </summary>
        [ColumnAttribute(Name = "Estado", Header = "Estado NFe", IsNullable = true)]
        public int? Estado { get; set; }

        /// <summary>
        /// NumeroNFimp is a separate nullable number from NumeroNF and is not used by DefaultText.
        /// </summary>
        [ColumnAttribute(Name = "NumeroNFimp", Header = "Número NF")]
        public double? NumeroNFimp { get; set; }

        [ColumnAttribute(Name = "RegimeTributario", Header = "Regime Tributario", Length = 100)]
        public string RegimeTributario { get; set; }

        /// <summary>
        /// The property ImprimirDanfe maps to the column MonitorImprimir.
        /// </summary>
        [ColumnAttribute(Name = "MonitorImprimir", Header = "Imprimir DANFE?")]
        public bool ImprimirDanfe { get; set; }

        /// <summary>
        /// Nota esta cancelada ? SIM ou NÃO
        /// </summary>
        [ColumnAttribute(Name = "Cancelada", Header = "Cancelada?", Length = 1)]
        public bool Cancelada { get; set; }

        /// <summary>
        /// Modalidade do Frete. Tamanho qde 1.
        /// </summary>
        [ColumnAttribute(Name = "FreteConta", Header = "Modalidade Frete", Length = 1)]
        public string FreteConta { get; set; }
        
        /// <summary>
        /// PDA and PDV are separate bool flags, both false unless set.
        /// </summary>
        [ColumnAttribute(Name = "PDA", Header = "Nota Fiscal PDA")]
        public bool PDA { get; set; }

        [ColumnAttribute(Name = "PDV", Header = "Nota Fiscal PDV")]
        public bool PDV { get; set; }

        /// <summary>
        /// Permitir a reimressão da NFe, apos o termino da emissão, passando o numero da NFe.
        /// </summary>
        [ColumnAttribute(Name = "ReImpressao", Header = "Reimprimir?")]
        public bool ReImpressao { get; set; }

        /// <summary>
        /// Identificador único do Fornecedor em versão de Inteiro
        /// </summary>
        [ColumnAttribute(Name = "Transportador", IsNullable = true)]
        public double? Transportador { get; set; }

        /// <summary>
        /// Usuario is limited to 50 characters, longer than the 15 used for Usuario in the stock
        /// movement entities.
        /// </summary>
        [ColumnAttribute(Name = "Usuario", Header = "Usuário", Length = 50)]
        public string Usuario { get; set; }

        /// <summary>
        /// Formas de Pagamento da Nota Fiscal
        /// </summary>
        [ColumnAttribute(Name = "NFeTPag", Header = "NFeTPag")]
        public string NFeTPag { get; set; }

        /// <summary>
        /// A plain bool that reads false until set.
        /// </summary>
        [ColumnAttribute(Name = "IsNaoInformarCPFNFCe", Header = "Não informar CPF/CNPJ NFC-e?")]
        public bool IsNaoInformarCPFNFCe { get; set; }

        /// <summary>
        /// Overrides the entity label. It reads Modelo, Serie and NumeroNF each time it is called,
        /// so the text always reflects the current property values.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                // All three parts are required, because a null one would leave a blank in the
                // formatted label, so the base text is used instead.
                if (string.IsNullOrEmpty(Modelo) || !Serie.HasValue || !NumeroNF.HasValue)
                {
                    return base.DefaultText;
                }
                // Serie uses default number formatting, while {2:0} rounds NumeroNF to a whole
                // number. For Modelo "55", Serie 1 and NumeroNF 123 the result is "Nota Fiscal
                // Própria (55) - Serie: 1 - Número: 123".
                return string.Format("Nota Fiscal Própria ({0}) - Serie: {1} - Número: {2:0}", Modelo, Serie, NumeroNF);
            }
        }
    }
}
