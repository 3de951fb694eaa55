/*
 * Maps one issued fiscal note to the table TbOpr_NotaFiscalPropria through attributes read by the
 * data framework, which mark key parts, links to other entities, indexed columns, nullability and
 * database defaults. A row is identified by company, model and series together with an incremental
 * number. Besides its key, dates and status, the row keeps its own copies of issuer, recipient and
 * carrier data, the totals of the issued note, and the XML payloads for issuance, cancellation and
 * voiding. The computed column PrimeiroAnexo takes its value from the subquery that
 * PrimeiroAnexoQuery builds against the outer query, and DefaultText formats a display line from
 * model, series and number.
 */
namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Framework.Criteria;
using System.Data;

[Table(Name=@"TbOpr_NotaFiscalPropria", Description=@"Tabela de Notas Fiscais de Proprias")]
	/// <summary>
	/// Tabela de Notas Fiscais de Proprias.
	/// </summary>
	public class NotaFiscalPropriaVO : PelnoDexEntity
	{
		/// <summary>
		/// Numero is a nullable double. DefaultText prints it with the format 0, so 1234.0 shows as
		/// 1234 and 1234.6 rounds to 1235, while a null number prints as an empty string.
		/// </summary>
		[IncrementalKey]
		[Column(Name = @"Numero", Header = @"Número", Description = @"Número da Nota")]
		public double? Numero { get; set; }
		
		/// <summary>
		/// Company, model and series are marked as composite key parts, so they sit beside the
		/// incremental Numero in the key; changing any of them moves the note to another key.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = @"cEmpresa", ForeignKey = "cEmpresa", Description = @"Código da Empresa")]
		public EmpresaVO Empresa { get; set; }
		
		/// <summary>
		/// DefaultText reads Modelo.Id directly, so Modelo must be loaded before DefaultText is
		/// read, or that getter throws a NullReferenceException.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = @"cNotaFiscalModelo", ForeignKey = "cNotaFiscalModelo", Description = @"Código do Modelo")]
		public NotaFiscalModeloVO Modelo { get; set; }
		
		/// <summary>
		/// Serie is a string key part, and DefaultText prints it unchanged, with an empty string
		/// shown for null.
		/// </summary>
		[CompositeKeyPart]
		[Column(Name = "Serie", Header = @"Série", Description = @"Série da Nota")]
		public string Serie{ get; set; }
		
		[BelongsTo(Name = @"cOperacao", ForeignKey = "cOperacao", Description = @"Código da Operação")]
		public OperacaoVO Operacao { get; set; }
		
		[BelongsTo(Name = @"cCfop", ForeignKey = "cCfop", Description = @"Código do CFOP")]
		public EfdCfopVO Cfop { get; set; }
		
		/// <summary>
		/// RegimeFiscal is the only one of these three links that declares IsNullable, so a note
		/// can be stored without a fiscal regime.
		/// </summary>
		[BelongsTo(Name = @"cRegimeFiscal", ForeignKey = "cRegimeFiscal", IsNullable=true, Description = @"Regime Fiscal")]
		public EfdRegimeFiscalVO RegimeFiscal { get; set; }
		
		/// <summary>
		/// Length 44 fits the 44-digit NF-e access key; the column is indexed and nullable, so
		/// notes with no key yet can be stored and notes can be found by key.
		/// </summary>
		[Index]
		[Column(Name = "Chave", Header = @"Chave NFe", Length = 44, IsNullable = true)]
		public string Chave { get; set; }
		
		/// <summary>
		/// Same size and index as Chave, holding the access key of another note that this one
		/// refers to.
		/// </summary>
		[Index]
		[Column(Name = "ChaveReferenciada", Header = @"Chave Referênciada", Length = 44, IsNullable = true)]
		public string ChaveReferenciada { get; set; }
		
		/// <summary>
		/// IsOnlyDatePart = false keeps the time of day for emission and authorization, while
		/// DataLancamento and DataSaida do not set it and HoraSaida holds the exit time on its own.
		/// </summary>
		[Index]
		[Column(Name = "DataEmissao", Header = @"DataEmissao", IsOnlyDatePart = false, IsNullable=true)]
		public DateTime DataEmissao { get; set; } 
		
		[Index]
		[Column(Name = "DataLancamento", Header = @"DataLancamento")]
		public DateTime DataLancamento { get; set; } 
		
		[Index]
		[Column(Name = "DataAutorizacao", Header = @"Autorização", IsOnlyDatePart = false, IsNullable=true)]
		public DateTime? DataAutorizacao { get; set; }
		
		[Index]
		[Column(Name = "DataSaida", Header = @"DataSaida", IsNullable=true)]
		public DateTime? DataSaida { get; set; }
		
		/// <summary>
		/// Exit time is kept apart from DataSaida, so code that needs the full exit moment must
		/// combine both values, and either one may be null.
		/// </summary>
		[Index]
		[Column(Name = "HoraSaida", Header = @"HoraSaida", IsNullable=true)]
		public TimeSpan? HoraSaida { get; set; }
		
		[Column(Name = "VersaoXml", Header = @"VersaoXml", IsNullable = true)]
		public string VersaoXml { get; set; }
		
		/// <summary>
		/// The XML payloads use DbType.AnsiString and set no Length, unlike the 20-character
		/// protocol and receipt numbers, so they are declared as non-Unicode strings with no size
		/// limit given here.
		/// </summary>
		[Column(Name = "Xml", Header = @"XML", DbType = DbType.AnsiString, IsNullable = true)]
		public string Xml{ get; set; }
		
		[Column(Name = "XmlProcesso", Header = @"XML Processo", DbType = DbType.AnsiString, IsNullable = true)]
		public string XmlProcesso { get; set; }
				
		/// <summary>
		/// Receipt and protocol numbers share a length of 20; only NumeroProtocolo is indexed, so
		/// lookups by receipt number have no index.
		/// </summary>
		[Column(Name = "NumeroRecibo", Header = @"Número Recibo", Length = 20, IsNullable = true)]
		public string NumeroRecibo { get; set; }
		
		[Index]
		[Column(Name = "NumeroProtocolo", Header = @"Número Protocolo", Length = 20, IsNullable = true)]
		public string NumeroProtocolo { get; set; }
		
		/// <summary>
		/// Cancellation keeps its own protocol number and XML, separate from the issuance ones, so
		/// both sets can be stored on the same row.
		/// </summary>
		[Column(Name = "NumeroProtocoloCancelamento", Header = @"Número Protocolo Cancelamento", Length = 20, IsNullable = true)]
		public string NumeroProtocoloCancelamento { get; set; }
		
		[Column(Name = "XmlCancelamento", Header = @"XML Cancelamento", DbType = DbType.AnsiString, IsNullable = true)]
		public string XmlCancelamento { get; set; }
		
	    /// <summary>
	    /// Voiding has its own protocol and XML pair, following the same layout as cancellation.
	    /// </summary>
	    [Column(Name = "NumeroProtocoloInutilizacao", Header = @"Número Protocolo Inutilização", Length = 20, IsNullable = true)]
		public string NumeroProtocoloInutilizacao { get; set; }
		
		[Column(Name = "XmlInutilizacao", Header = @"XML Inutilização", DbType = DbType.AnsiString, IsNullable = true)]
		public string XmlInutilizacao { get; set; }
		
		/// <summary>
		/// The database default 0 matches the C# default of an unset enum property, so a new note
		/// and a new row both start at the enum member whose value is 0.
		/// </summary>
		[Index]
		[Column(Name = "Estado", Header = @"Estado NFe", Default = 0)]
		public NotaFiscalPropriaEstado Estado { get; set; }
		
		/// <summary>
		/// Free text shown next to Estado; it is nullable, so the state can be set without a
		/// description.
		/// </summary>
		[Column(Name = "EstadoDescricao", Header = @"Descrição do Estado NFe", IsNullable = true)]
		public string EstadoDescricao { get; set; }
		
		/// <summary>
		/// Declared not nullable with an empty-string default and IsMax, so the reason text has no
		/// length limit here and defaults to empty rather than null.
		/// </summary>
		[Column(Name = "Motivo", Header = @"Motivo", Default = "", IsMax = true, IsNullable = false)]
		public string Motivo { get; set; }

		/// <summary>
		/// This and the other boolean flags below default to false in the database, which matches
		/// the C# default of bool.
		/// </summary>
		[Index]
		[Column(Name = @"IsEntrada", Header = @"É Entrada?", Default = false)]
		public bool IsEntrada { get; set; } 
		
		[Index]
		[Column(Name = "IsCancelada", Header = @"Cancelada?", Default = false)]
		public bool IsCancelada { get; set; } 
		
		[Index]
		[Column(Name = "IsNaoContabilizaEstoque", Default = false)]
		public bool IsNaoContabilizaEstoque { get; set; } 
		
		/// <summary>
		/// New rows default to FinalidadeNFeEnum.Normal unless the purpose is set.
		/// </summary>
		[Index]
		[Column(Name = "Finalidade", Default = FinalidadeNFeEnum.Normal)]
		public FinalidadeNFeEnum Finalidade { get; set; } 
		
		//Foi necessario transformar o campo PresencaComprador para ser nullable, pois dava erro de criar DataModel com um campo que não é nullable porém veio com valor nulo
		[Column(Name = @"PresencaComprador", Header = @"Presença do Comprador", IsNullable = true)]
		public PresencaCompradorEnum? PresencaComprador { get; set; }
		
		/// <summary>
		/// Indexed flag; like IsEntrada and IsCancelada, it can be used as a filter in queries.
		/// </summary>
		[Index]
		[Column(Name = @"IsPDV", Header = @"É PDV?", Default = false)]
		public bool IsPDV { get; set; }
		
		/// <summary>
		/// Indica se deve forçar a gravação do xml da NFe na emissão, mesmo que não seja um novo xml.
		/// Utilizado no processo de regeneração de documentos, onde o xml pode ser gerado em alguns casos
		/// </summary>
		[Index]
		[Column(Name = @"IsGravarXml", Header = @"Gravar XML?", Default = false)]
		public bool IsGravarXml { get; set; }
		
		/// <summary>
		/// Obsolete makes any reference to this property raise a build warning, and IsDeprecated
		/// marks the column as deprecated for the data framework.
		/// </summary>
		[Obsolete]
		[Column(Name = @"IsNotaComplementar", Default = false, IsDeprecated = true)]
		public bool IsNotaComplementar { get; set; }
		
		/// <summary>
		/// Informações de Quem Emiti a Nota.
		/// </summary>
		[BelongsTo(Name = @"cEmitentePessoa", IsNullable=true, ForeignKey = "cPessoa", Description = @"Código da Pessoa Destinatário")]
		public PessoaVO EmitentePessoa { get; set; }
		
		/// <summary>
		/// The Emitente columns keep the issuer's data in the note row itself, beside the link in
		/// EmitentePessoa; name fields are limited to 150 characters and the others set no Length.
		/// </summary>
		[Column(Name = @"EmitenteNomeRazao", Length=150, IsNullable=true, Header = @"EmitenteNomeRazao")]
		public string EmitenteNomeRazao { get; set; }

		[Column(Name = @"EmitenteApelidoFantasia", Length=150, IsNullable=true, Header = @"EmitenteApelidoFantasia")]
		public string EmitenteApelidoFantasia { get; set; }
		
		[Column(Name = @"EmitenteCpfCnpj", IsNullable=true, Header = @"EmitenteCpfCnpj")]
		public string EmitenteCpfCnpj  {get; set;}	
		
		[Column(Name = @"EmitenteEndereco", IsNullable=true, Header = @"EmitenteEndereco")]
		public string EmitenteEndereco  {get; set;} 

		[Column(Name = @"EmitenteBairro", IsNullable=true, Header = @"EmitenteBairro")]
		public string  EmitenteBairro   {get; set;}

		[Column(Name = @"EmitenteCep", IsNullable=true, Header = @"EmitenteCep")]
		public string EmitenteCep { get; set; } 

		[Column(Name = @"EmitenteMunicipio", IsNullable=true, Header = @"EmitenteMunicipio")]
		public string EmitenteMunicipio { get; set; } 

		[Column(Name = @"EmitenteUF", IsNullable=true, Header = @"EmitenteUF")]
		public string EmitenteUF { get; set; } 

		[Column(Name = @"EmitentePais", IsNullable=true, Header = @"EmitentePais")]
		public string EmitentePais { get; set; } 

		[Column(Name = @"EmitenteTelefone", IsNullable=true, Header = @"EmitenteTelefone")]
		public string EmitenteTelefone { get; set; } 

		[Column(Name = @"EmitenteRgIe", IsNullable=true, Header = @"EmitenteRgIe")]
		public string EmitenteRgIe { get; set; } 

		/// <summary>
		/// A numeric municipality id kept beside the municipality name in EmitenteMunicipio.
		/// </summary>
		[Column(Name = @"EmitenteMunicipioId", IsNullable=true, Header = @"EmitenteMunicipioId")]
		public double? EmitenteMunicipioId { get; set; }
		
		[Column(Name = @"EmitenteInscricaoMunicipal", IsNullable=true, Header = @"EmitenteInscricaoMunicipal")]
		public string EmitenteInscricaoMunicipal { get; set; } 
		
		/// <summary>
		/// The Column Name is explicit, so renaming this property alone would not change the column
		/// it maps to; the same holds for every mapped property in this class.
		/// </summary>
		[Column(Name = @"EmitenteInscricaoEstaduaSubstitutoTributario", IsNullable=true, Header = @"EmitenteInscricaoEstaduaSubstitutoTributario")]
		public string EmitenteInscricaoEstaduaSubstitutoTributario { get; set; } 
		
		[Column(Name = @"EmitenteCNAE", IsNullable=true, Header = @"EmitenteCNAE")]
		public string EmitenteCNAE { get; set; } 
		
		/// <summary>
		/// Devemos usar o EfdRegimeFiscalPessoaJuridicaEnum pois é o padrão (erro no fiscal de informar CRT = ME, EPP...)
		/// </summary>
		[Column(Name = @"EmitenteRegimeFiscal", IsNullable=true, Header = @"EmitenteRegimeFiscal")]
		public string EmitenteRegimeFiscal { get; set; } 

		/// <summary>
		/// Informações de Quem Recebeu a Nota.
		/// </summary>
		[BelongsTo(Name = @"cDestinatarioPessoa", IsNullable=true, ForeignKey = "cPessoa", Description = @"Código da Pessoa Destinatário")]
		public PessoaVO DestinatarioPessoa { get; set; }
		
		/// <summary>
		/// The Destinatario columns repeat the issuer pattern for the recipient, linked through
		/// DestinatarioPessoa, which uses the same foreign key target cPessoa under a different
		/// column name.
		/// </summary>
		[Column(Name = @"DestinatarioNomeRazao", Length=150, IsNullable=true, Header = @"DestinatarioNomeRazao")]
		public string DestinatarioNomeRazao { get; set; }
		
		[Column(Name = @"DestinatarioApelidoFantasia", Length=150, IsNullable=true, Header = @"DestinatarioApelidoFantasia")]
		public string DestinatarioApelidoFantasia { get; set; }

		[Column(Name = @"DestinatarioCpfCnpj", IsNullable=true, Header = @"DestinatarioCpfCnpj")]
		public string DestinatarioCpfCnpj  {get; set;} 		
		
		/// <summary>
		/// The recipient address allows 300 characters and has separate number and complement
		/// columns, while the issuer address is a single column with no length set.
		/// </summary>
		[Column(Name = @"DestinatarioEndereco", Length=300, IsNullable=true, Header = @"DestinatarioEndereco")]
		public string DestinatarioEndereco  {get; set;}

		[Column(Name = @"DestinatarioNumero", IsNullable=true, Header = @"DestinatarioNumero")]
		public string DestinatarioNumero  {get; set;}
		
		[Column(Name = @"DestinatarioComplemento", IsNullable=true, Header = @"DestinatarioComplemento")]
		public string DestinatarioComplemento  {get; set;}
		
		[Column(Name = @"DestinatarioBairro", IsNullable=true, Header = @"DestinatarioBairro")]
		public string  DestinatarioBairro   {get; set;}

		[Column(Name = @"DestinatarioCep", IsNullable=true, Header = @"DestinatarioCep")]
		public string DestinatarioCep { get; set; } 
		
		/// <summary>
		/// Numeric municipality id for the recipient, stored next to the municipality name below.
		/// </summary>
		[Column(Name = @"DestinatarioMunicipioId", IsNullable=true, Header = @"DestinatarioMunicipioId")]
		public double? DestinatarioMunicipioId { get; set; }

		[Column(Name = @"DestinatarioMunicipio", IsNullable=true, Header = @"DestinatarioMunicipio")]
		public string DestinatarioMunicipio { get; set; } 
		
		[Column(Name = @"DestinatarioUF", IsNullable=true, Header = @"DestinatarioUF")]
		public string DestinatarioUF { get; set; } 
		
		[Column(Name = @"DestinatarioPais", IsNullable=true, Header = @"DestinatarioPais")]
		public string DestinatarioPais { get; set; } 
		
		[Column(Name = @"DestinatarioTelefone", IsNullable=true, Header = @"DestinatarioTelefone")]
		public string DestinatarioTelefone { get; set; } 

		[Column(Name = @"DestinatarioRgIe", IsNullable=true, Header = @"DestinatarioRgIe")]
		public string DestinatarioRgIe { get; set; } 
		
		[Column(Name = @"DestinatarioSuframa", IsNullable=true, Header = @"DestinatarioSuframa")]
		public string DestinatarioSuframa { get; set; } 
		
		/// <summary>
		/// Recipient email is stored with the note; it is nullable like the other recipient
		/// columns.
		/// </summary>
		[Column(Name = @"DestinatarioEmail", IsNullable=true, Header = @"DestinatarioEmail")]
		public string DestinatarioEmail { get; set; } 

		/// <summary>
		/// Valores Finais da Nota Gerados na Emissão.
		/// </summary>
		[Column(Name = @"BaseCalculoIcmsValor", IsNullable=true, Header = @"BaseCalculoIcmsValor")]
		public decimal BaseCalculoIcmsValor  {get; set;}
		
		/// <summary>
		/// Each tax is stored as a base and a value in that order: ICMS, ICMS ST, IPI, PIS and
		/// COFINS all follow this pattern.
		/// </summary>
		[Column(Name = @"IcmsValor", IsNullable=true, Header = @"IcmsValor")]
		public decimal IcmsValor  {get; set;}
		
		[Column(Name = @"BaseCalculoIcmsStValor", IsNullable=true, Header = @"BaseCalculoIcmsStValor")]
		public decimal BaseCalculoIcmsStValor  {get; set;}
		
		[Column(Name = @"IcmsStValor", IsNullable=true, Header = @"IcmsStValor")]
		public decimal IcmsStValor  {get; set;}
		
		/// <summary>
		/// Products, freight, insurance and other expenses are stored as separate totals.
		/// </summary>
		[Column(Name = @"TotalProdutosValor", IsNullable=true, Header = @"TotalProdutosValor")]
		public decimal TotalProdutosValor   {get; set;}
		
		[Column(Name = @"FreteValor", IsNullable=true, Header = @"FreteValor")]
		public decimal FreteValor   {get; set;}
		
		[Column(Name = @"SeguroValor", IsNullable=true, Header = @"SeguroValor")]
		public decimal SeguroValor   {get; set;}
		
		[Column(Name = @"OutrasDespesasValor", IsNullable=true, Header = @"OutrasDespesasValor")]
		public decimal OutrasDespesasValor   {get; set;}
		
		[Column(Name = @"BaseCalculoIpiValor", IsNullable=true, Header = @"BaseCalculoIpiValor")]
		public decimal BaseCalculoIpiValor   {get; set;}
		
		[Column(Name = @"IpiValor", IsNullable=true, Header = @"IpiValor")]
		public decimal IpiValor   {get; set;}
		
		[Column(Name = @"BaseCalculoPisValor", IsNullable=true, Header = @"BaseCalculoPisValor")]
		public decimal BaseCalculoPisValor  {get; set;}
		
		[Column(Name = @"PisValor", IsNullable=true, Header = @"PisValor")]
		public decimal PisValor   {get; set;}
		
		[Column(Name = @"BaseCalculoCofinsValor", IsNullable=true, Header = @"BaseCalculoCofinsValor")]
		public decimal BaseCalculoCofinsValor   {get; set;}
		
		[Column(Name = @"CofinsValor", IsNullable=true, Header = @"CofinsValor")]
		public decimal CofinsValor   {get; set;}
		
		/// <summary>
		/// The note total is stored as its own column rather than computed here from the other
		/// totals.
		/// </summary>
		[Column(Name = @"TotalNotaValor", IsNullable=true, Header = @"TotalNotaValor")]
		public decimal TotalNotaValor   {get; set;}
		
		[Column(Name = @"DescontoValor", IsNullable=true, Header = @"DescontoValor")]
		public decimal DescontoValor    {get; set;}
		
		/// <summary>
		/// FCP and FCP ST store only a value, with no matching base column.
		/// </summary>
		[Column(Name = @"FcpValor", IsNullable=true, Header = @"FcpValor")]
		public decimal FcpValor    {get; set;}
		
		[Column(Name = @"FcpStValor", IsNullable=true, Header = @"FcpStValor")]
		public decimal FcpStValor    {get; set;}
		
		/// <summary>
		/// Informações de Transporte.
		/// </summary>
		[BelongsTo(Name = @"cTransportadoraPessoa", IsNullable=true, ForeignKey = "cPessoa", Description = @"Código da Pessoa da Transportadora")]
		public PessoaJuridicaVO TransportadoraPessoa { get; set; }

		/// <summary>
		/// Utiliza o Enum ModalidadeFrete quando a transportadora é a empresa, quando não (no caso de Importação e Nota de Terceiros) o cliente pode enviar a informação no momento da importação (essa informação vem no XML original). 
		/// </summary>
		[Column(Name = @"TransportadoraModalidadeFrete", Header = @"TransportadoraModalidadeFrete", IsNullable = true)]
		public ModalidadeFreteEnum TransportadoraModalidadeFrete { get; set; }

		/// <summary>
		/// Carrier data is stored as copied text beside the TransportadoraPessoa link, with the
		/// address kept as one complete string.
		/// </summary>
		[Column(Name = @"TransportadoraApelidoFantasia", IsNullable=true, Length=150, Header = @"TransportadoraApelidoFantasia")]
		public string TransportadoraApelidoFantasia  {get; set;}
		
		[Column(Name = @"TransportadoraNomeRazao", IsNullable=true, Length=150, Header = @"TransportadoraNomeRazao")]
		public string TransportadoraNomeRazao  {get; set;}

		[Column(Name = @"TransportadoraCpfCnpj", IsNullable=true, Header = @"TransportadoraCpfCnpj")]
		public string TransportadoraCpfCnpj  {get; set;} 

		[Column(Name = @"TransportadoraRgIe", IsNullable=true, Header = @"TransportadoraRgIe")]
		public string TransportadoraRgIe { get; set; }
		
		[Column(Name = @"TransportadoraEnderecoCompleto", IsNullable=true, Header = @"TransportadoraEnderecoCompleto")]
		public string TransportadoraEnderecoCompleto { get; set; }

		[Column(Name = @"TransportadoraMunicipio", IsNullable=true, Header = @"TransportadoraMunicipio")]
		public string TransportadoraMunicipio { get; set; }
		
		[Column(Name = @"TransportadoraUF", IsNullable=true, Header = @"TransportadoraUF")]
		public string TransportadoraUF { get; set; } 

		/// <summary>
		/// Volume count is a nullable int, so a note without volume data stores null rather than 0.
		/// </summary>
		[Column(Name = @"TransportadoraQuantidade", IsNullable=true, Header = @"TransportadoraQuantidade")]
		public int? TransportadoraQuantidade  {get; set;}
		
		[Column(Name = @"TransportadoraNumeracao", IsNullable=true, Header = @"TransportadoraNumeracao")]
		public string TransportadoraNumeracao  {get; set;}
		
		[Column(Name = @"TransportadoraEspecie", IsNullable=true, Header = @"TransportadoraEspecie")]
		public string TransportadoraEspecie  {get; set;}
		
		[Column(Name = @"TransportadoraMarcaVolumes", IsNullable=true, Header = @"TransportadoraMarcaVolumes")]
		public string TransportadoraMarcaVolumes  {get; set;}
		
		/// <summary>
		/// Scale = 3 keeps three decimal places on the weights, such as 12.345, while the money
		/// columns above set no Scale.
		/// </summary>
		[Column(Name = @"TransportadoraPesoLiquido", IsNullable=true, Scale = 3, Header = @"TransportadoraPesoLiquido")]
		public decimal TransportadoraPesoLiquido   {get; set;}
		
		[Column(Name = @"TransportadoraPesoBruto", IsNullable=true, Scale = 3, Header = @"TransportadoraPesoBruto")]
		public decimal TransportadoraPesoBruto   {get; set;}
		
		/// <summary>
		/// Informações de Observação do Documento Fiscal.
		/// </summary>
		[Column(Name = @"Pedido", IsNullable=true, Header = @"Pedido")]
		public double? Pedido { get; set; } 
		
		/// <summary>
		/// Observation text is limited to 1000 characters.
		/// </summary>
		[Column(Name = @"Observacao", IsNullable=true, Length=1000, Header = @"Observacao")]
		public string Observacao  {get; set;}
		
		/// <summary>
		/// The Index attribute sits before the summary comment but still applies to NumeroCOO. Here
		/// the property names differ from the column names: NumeroCOO maps to NumCOO, NumeroSerie
		/// to NumeroSerieECF and Sequencial to Sequencia.
		/// </summary>
		[Index]
		/// <summary>
		/// Numero utilizados em processos de PAF (Programa de Aplicação Fiscal) - (ECF) quando o documento foi emitido pelo Elretec.PAF.NFC
		/// </summary>
		[Column(Name = @"NumCOO", IsNullable=true, Header = @"COO")]
		public int? NumeroCOO  {get; set;}
	
		/// <summary>
		/// Numero utilizados em processos de PAF (Programa de Aplicação Fiscal) - (ECF) quando o documento foi emitido pelo Elretec.PAF.NFC
		/// </summary>
		[Index]
		[Column(Name = @"NumeroSerieECF", IsNullable=true, Length = 20, Header = @"Número Série")]
		public string NumeroSerie  {get; set;}
		
		/// <summary>
		/// Numero utilizados em processos de PAF (Programa de Aplicação Fiscal) - (ECF) quando o documento foi emitido pelo Elretec.PAF.NFC
		/// </summary>
		[Index]
		[Column(Name = @"Sequencia", IsNullable=true, Length = 10, Header = @"Sequência")]
		public string Sequencial  {get; set;}
		
		/// <summary>
		/// Usada para armazenar a chave da reclassificação, para for unique.
		/// </summary>
		[Index]
		[Column(Name = @"cReclassificacaoPrimaryKey", Length = 100, IsNullable=true)]
		public string ReclassificacaoPrimaryKey {get; set;}
		
		/// <summary>
		/// Totais Aproximados de Impostos para Exibição no DANFE em Atendimento a Lei da Transparência.
		/// </summary>
		[Column(Name = @"TotalImpostoAproximado", Default=0, Header = @"TotalImpostoAproximado")]
		public decimal TotalImpostoAproximado { get; set; }

		/// <summary>
		/// New rows default to TipoPagamentoEnum.SemPagamento when no payment type is set.
		/// </summary>
		[Column(Name = @"TipoPagamento", Default = TipoPagamentoEnum.SemPagamento, Header = @"Tipo Pagamento")]
		public TipoPagamentoEnum TipoPagamento { get; set; }
		
		/// <summary>
		/// Defaults to false, like the other flags.
		/// </summary>
		[Column(Name = @"IsDuplicidadeNFe", Default = false, Header = "Duplicidade NFe?")]
		public bool IsDuplicidadeNFe { get; set; }
		
		[Column(Name = @"Persisted", Header = @"Persisted", Description = @"Persisted", IsNullable = true)]
		public bool Persisted { get; set; }

		#region ElementosTelaLista
		/// <summary>
		/// IsSubQuery and SubQueryFuncName name PrimeiroAnexoQuery as the source of this value
		/// instead of a stored column; double? lets it be null when the subquery yields nothing.
		/// </summary>
		[Column(Name = @"PrimeiroAnexo", Header = @"Primeiro Anexo", IsSubQuery=true, IsAppComputed=true, SubQueryFuncName=@"PrimeiroAnexoQuery")]
		public double? PrimeiroAnexo { get; set; }
		/// <summary>
		/// Builds a subquery over ArquivoOperacaoVO that selects its Operacao.Id with Max(1)
		/// applied, correlated to the outer note query. fatherQuery is the outer query, and
		/// accessPathReference is the path used to locate the note's columns in it.
		/// </summary>
		public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
		{
            try
            {        
                // These fresh instances appear only inside the lambdas, where member paths such as
                // Operacao.Empresa.Id describe which columns are compared, not loaded data.
                var arquivoOperacao = new ArquivoOperacaoVO();
                var query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);
				// This instance supplies the outer-side paths, Operacao.Empresa.Id and
				// Operacao.Id, which EqProperty resolves against fatherQuery at
				// accessPathReference.
				NotaFiscalPropriaVO notaFiscal = new();
				// Two comparisons are passed: one matches the operation's company id and one
				// matches the operation id, each pairing a subquery path with the same path on the
				// outer note.
				return query.Where(DetachedCriteria.New(() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Empresa.Id),
					                                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Id))); 
            }
            catch (Exception)
            {
                // A plain throw rethrows the original exception with its stack trace, so errors
                // from building the query reach the caller unchanged.
                throw;
            }
        }		
		#endregion

		/// <summary>
		/// The display text depends on Modelo, Serie and Numero; Modelo must not be null, while a
		/// null Serie or Numero prints as empty.
		/// </summary>
		public override string DefaultText
        {
            // For example, with Modelo.Id 55, Serie "1" and Numero 1234.0, the result is "NFe(55)
            // - Serie: 1 - Número: 1234".
            get { return string.Format("NFe({0}) - Serie: {1} - Número: {2:0}", Modelo.Id, Serie, Numero); }
		}
	}
