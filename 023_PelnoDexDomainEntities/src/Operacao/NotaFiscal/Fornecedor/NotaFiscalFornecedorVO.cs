/*
 * Maps one supplier fiscal note to the TbOpr_NotaFiscalFornecedor table, using the column, key and
 * index attributes that the data framework reads. A row is identified by five key parts: number,
 * person, model, series and company. It holds the electronic note header, copies of the emitter,
 * recipient and carrier data as plain text, the tax and value totals, stock confirmation, and how
 * freight, taxes and other costs are spread over billing. Two app-computed columns are not stored.
 * Each gets its value from a correlated subquery built by a method of this class, which its
 * attribute names by string. DefaultText prints the key parts as one readable line.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Data;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    /// <summary>
    /// Everything this class persists comes from attributes. It only overrides DefaultText from
    /// PelnoDexPersistableEntity, so a new column needs just a property and its Column or BelongsTo
    /// attribute.
    /// </summary>
    [Table(Name = "TbOpr_NotaFiscalFornecedor", Description = "Tabela de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorVO : PelnoDexPersistableEntity
    {
        #region Veltatec C.R.U.D. Fields

        #region Composite PrimaryKey
        /// <summary>
        /// The number is a double, so DefaultText formats it with :0 to drop the fraction: a value
        /// of 1043.0 prints as 1043.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Numero", Header = "Número", Description = "Número da Nota")]
        public double Numero { get; set; }

        /// <summary>
        /// This key part is the person that DefaultText labels Emitente. HasDevolucaoQuery also
        /// matches return rows through its Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cNotaFiscalModelo", ForeignKey = "cNotaFiscalModelo", Description = "Código do Modelo")]
        public NotaFiscalModeloVO Modelo { get; set; }

        /// <summary>
        /// The series is the only text part of the key, so values that differ only in spelling or
        /// padding identify different notes.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Serie", Header = "Série", Description = "Série da Nota")]
        public string Serie { get; set; }

        /// <summary>
        /// The company is a key part and also a correlation field in HasDevolucaoQuery. DefaultText
        /// reads Empresa.Id directly, so it must be loaded before the text is built.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        #endregion

        /// <summary>
        /// The operation is not part of the key. PrimeiroAnexoQuery links attachments to this note
        /// through the operation's company id and its own id.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        #region NFe Fields

        /// <summary>
        /// The access key is limited to 44 characters and indexed so a note can be found by its key
        /// alone.
        /// </summary>
        [Index]
        [Column(Name = "Chave", Header = "Chave NFe", Length = 44, IsNullable = true)]
        public string Chave { get; set; }

        [Index]
        [Column(Name = "DataEmissao", Header = "DataEmissao", IsNullable = true)]
        public DateTime DataEmissao { get; set; }

        [Index]
        [Column(Name = "DataLancamento", Header = "DataLancamento")]
        public DateTime DataLancamento { get; set; }

        [Index]
        [Column(Name = "DataSaida", Header = "DataSaida", IsNullable = true)]
        public DateTime DataSaida { get; set; }

        [Index]
        [Column(Name = "HoraSaida", Header = "HoraSaida", IsNullable = true)]
        public TimeSpan HoraSaida { get; set; }

        [Index]
        [Column(Name = "VersaoXml", Header = "VersaoXml", IsNullable = true)]
        public string VersaoXml { get; set; }

        /// <summary>
        /// The raw XML is stored as AnsiString, a non-Unicode string type, and gives no Length.
        /// XmlProcesso below is declared the same way.
        /// </summary>
        [Column(Name = "Xml", Header = "XML", IsNullable = true, DbType = DbType.AnsiString)]
        public string Xml { get; set; }

        [Column(Name = "XmlProcesso", Header = "XML Processo", IsNullable = true, DbType = DbType.AnsiString)]
        public string XmlProcesso { get; set; }

        /// <summary>
        /// This flag is not nullable and defaults to false. It marks whether the XML content has
        /// been imported.
        /// </summary>
        [Column(Name = "IsXmlImportado", Header = "XML Importado?", Default = false)]
        public bool IsXmlImportado { get; set; }


        /// <summary>
        /// Receipt and protocol numbers allow 15 characters. Each is indexed on its own, so any one
        /// of them can be used for lookup.
        /// </summary>
        [Index]
        [Column(Name = "NumeroRecibo", Header = "Número Recibo", IsNullable = true, Length = 15)]
        public string NumeroRecibo { get; set; }

        [Index]
        [Column(Name = "NumeroProtocolo", Header = "Número Protocolo", IsNullable = true, Length = 15)]
        public string NumeroProtocolo { get; set; }

        [Index]
        [Column(Name = "NumeroProtocoloCancelamento", Header = "Número Protocolo Cancelamento", IsNullable = true, Length = 15)]
        public string NumeroProtocoloCancelamento { get; set; }

        #endregion

        #region Spec 13 Fields

        /// <summary>
        /// The state is stored as the enum value and defaults to 0. Its index supports filtering
        /// notes by state. EstadoDescricao holds free text next to it.
        /// </summary>
        [Index]
        [Column(Name = "Estado", Header = "Estado NFe", Default = 0)]
        public NotaFiscalFornecedorEstado Estado { get; set; }

        [Column(Name = "EstadoDescricao", Header = "Descrição do Estado NFe", IsNullable = true)]
        public string EstadoDescricao { get; set; }

        /// <summary>
        /// Purpose defaults to FinalidadeNFeEnum.Normal when no value is given.
        /// </summary>
        [Column(Name = "Finalidade", Default = FinalidadeNFeEnum.Normal)]
        public FinalidadeNFeEnum Finalidade { get; set; }

        #region Emitente Fields
        /// <summary>
        /// This nullable link is stored in cEmitentePessoa and is separate from the key part
        /// Pessoa. The Emitente text columns below keep their own copy of the emitter's data and
        /// are not read from the linked person.
        /// </summary>
        [BelongsTo(Name = "cEmitentePessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public PessoaVO EmitentePessoa { get; set; }

        [Column(Name = "EmitenteNomeRazao", Header = "EmitenteNomeRazao", IsNullable = true, Length = 150)]
        public string EmitenteNomeRazao { get; set; }

        [Column(Name = "EmitenteApelidoFantasia", Header = "EmitenteApelidoFantasia", IsNullable = true, Length = 150)]
        public string EmitenteApelidoFantasia { get; set; }

        [Column(Name = "EmitenteCpfCnpj", Header = "EmitenteCpfCnpj", IsNullable = true)]
        public string EmitenteCpfCnpj { get; set; }

        [Column(Name = "EmitenteEndereco", Header = "EmitenteEndereco", Length = 300, IsNullable = true)]
        public string EmitenteEndereco { get; set; }

        [Column(Name = "EmitenteBairro", Header = "EmitenteBairro", IsNullable = true)]
        public string EmitenteBairro { get; set; }

        [Column(Name = "EmitenteCep", Header = "EmitenteCep", IsNullable = true)]
        public string EmitenteCep { get; set; }

        [Column(Name = "EmitenteMunicipio", Header = "EmitenteMunicipio", IsNullable = true)]
        public string EmitenteMunicipio { get; set; }

        [Column(Name = "EmitenteUF", Header = "EmitenteUF", IsNullable = true)]
        public string EmitenteUF { get; set; }

        [Column(Name = "EmitentePais", Header = "EmitentePais", IsNullable = true)]
        public string EmitentePais { get; set; }

        [Column(Name = "EmitenteTelefone", Header = "EmitenteTelefone", IsNullable = true)]
        public string EmitenteTelefone { get; set; }

        [Column(Name = "EmitenteRgIe", Header = "EmitenteRgIe", IsNullable = true)]
        public string EmitenteRgIe { get; set; }

        [Column(Name = "EmitenteInscricaoMunicipal", Header = "EmitenteInscricaoMunicipal", IsNullable = true)]
        public string EmitenteInscricaoMunicipal { get; set; }

        [Column(Name = "EmitenteInscricaoEstaduaSubstitutoTributario", Header = "EmitenteInscricaoEstaduaSubstitutoTributario", IsNullable = true)]
        public string EmitenteInscricaoEstaduaSubstitutoTributario { get; set; }

        [Column(Name = "EmitenteCNAE", Header = "EmitenteCNAE", IsNullable = true)]
        public string EmitenteCNAE { get; set; }

        [Column(Name = "EmitenteRegimeFiscal", Header = "EmitenteRegimeFiscal", IsNullable = true)]
        public string EmitenteRegimeFiscal { get; set; }
        #endregion

        #region Destinatario Fields

        /// <summary>
        /// This nullable link is stored in cDestinatarioPessoa. As with the emitter, the
        /// Destinatario text columns hold their own copy and do not depend on the link.
        /// </summary>
        [BelongsTo(Name = "cDestinatarioPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public PessoaVO DestinatarioPessoa { get; set; }

        [Column(Name = "DestinatarioNomeRazao", Header = "DestinatarioNomeRazao", IsNullable = true)]
        public string DestinatarioNomeRazao { get; set; }

        [Column(Name = "DestinatarioApelidoFantasia", Header = "DestinatarioApelidoFantasia", IsNullable = true)]
        public string DestinatarioApelidoFantasia { get; set; }

        [Column(Name = "DestinatarioCpfCnpj", Header = "DestinatarioCpfCnpj", IsNullable = true)]
        public string DestinatarioCpfCnpj { get; set; }

        [Column(Name = "DestinatarioEndereco", Header = "DestinatarioEndereco", IsNullable = true)]
        public string DestinatarioEndereco { get; set; }

        [Column(Name = "DestinatarioBairro", Header = "DestinatarioBairro", IsNullable = true)]
        public string DestinatarioBairro { get; set; }

        [Column(Name = "DestinatarioCep", Header = "DestinatarioCep", IsNullable = true)]
        public string DestinatarioCep { get; set; }

        [Column(Name = "DestinatarioMunicipio", Header = "DestinatarioMunicipio", IsNullable = true)]
        public string DestinatarioMunicipio { get; set; }

        [Column(Name = "DestinatarioUF", Header = "DestinatarioUF", IsNullable = true)]
        public string DestinatarioUF { get; set; }

        [Column(Name = "DestinatarioPais", Header = "DestinatarioPais", IsNullable = true)]
        public string DestinatarioPais { get; set; }

        [Column(Name = "DestinatarioTelefone", Header = "DestinatarioTelefone", IsNullable = true)]
        public string DestinatarioTelefone { get; set; }

        [Column(Name = "DestinatarioRgIe", Header = "DestinatarioRgIe", IsNullable = true)]
        public string DestinatarioRgIe { get; set; }

        [Column(Name = "DestinatarioSuframa", Header = "DestinatarioSuframa", IsNullable = true)]
        public string DestinatarioSuframa { get; set; }

        [Column(Name = "DestinatarioEmail", Header = "DestinatarioEmail", IsNullable = true)]
        public string DestinatarioEmail { get; set; }

        #endregion

        /// <summary>
        /// The totals are non-nullable decimals, so a note without a given tax still holds a value
        /// for it.
        /// </summary>
        [Column(Name = "BaseCalculoIcmsValor", Header = "BaseCalculoIcmsValor", IsNullable = true)]
        public decimal BaseCalculoIcmsValor { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor", IsNullable = true)]
        public decimal IcmsValor { get; set; }

        /// <summary>
        /// Unlike most neighbouring totals, the desonerated ICMS and the two FCP values are not
        /// declared nullable and default to 0.
        /// </summary>
        [Column(Name = "IcmsDesoneradoValor", Header = "IcmsDesoneradoValor", Default = 0)]
        public decimal IcmsDesoneradoValor { get; set; }

        [Column(Name = "BaseCalculoIcmsStValor", Header = "BaseCalculoIcmsStValor", IsNullable = true)]
        public decimal BaseCalculoIcmsStValor { get; set; }

        [Column(Name = "IcmsStValor", Header = "IcmsStValor", IsNullable = true)]
        public decimal IcmsStValor { get; set; }

        [Column(Name = "FcpValor", Header = "FcpValor", Default = 0)]
        public decimal FcpValor { get; set; }

        [Column(Name = "FcpStValor", Header = "FcpStValor", Default = 0)]
        public decimal FcpStValor { get; set; }

        [Column(Name = "TotalProdutosValor", Header = "TotalProdutosValor", IsNullable = true)]
        public decimal TotalProdutosValor { get; set; }

        [Column(Name = "FreteValor", Header = "FreteValor", IsNullable = true)]
        public decimal FreteValor { get; set; }

        [Column(Name = "SeguroValor", Header = "SeguroValor", IsNullable = true)]
        public decimal SeguroValor { get; set; }

        [Column(Name = "OutrasDespesasValor", Header = "OutrasDespesasValor", IsNullable = true)]
        public decimal OutrasDespesasValor { get; set; }

        [Column(Name = "IpiValor", Header = "IpiValor", IsNullable = true)]
        public decimal IpiValor { get; set; }

        [Column(Name = "PisValor", Header = "PisValor", IsNullable = true)]
        public decimal PisValor { get; set; }

        [Column(Name = "CofinsValor", Header = "CofinsValor", IsNullable = true)]
        public decimal CofinsValor { get; set; }

        [Column(Name = "TotalNotaValor", Header = "TotalNotaValor", IsNullable = true)]
        public decimal TotalNotaValor { get; set; }

        [Column(Name = "DescontoValor", Header = "DescontoValor", IsNullable = true)]
        public decimal DescontoValor { get; set; }

        #region Transportador Fields
        /// <summary>
        /// The carrier link is typed PessoaJuridicaVO, while every other person link here uses
        /// PessoaVO.
        /// </summary>
        [BelongsTo(Name = "cTransportadoraPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa da Transportadora", IsNullable = true)]
        public PessoaJuridicaVO TransportadoraPessoa { get; set; }

        /// <summary>
        /// The freight mode is stored as an enum value in a nullable column.
        /// </summary>
        [Column(Name = "TransportadoraModalidadeFrete", Header = "TransportadoraModalidadeFrete", IsNullable = true)]
        public ModalidadeFreteEnum TransportadoraModalidadeFrete { get; set; }

        [Column(Name = "TransportadoraApelidoFantasia", Header = "TransportadoraApelidoFantasia", IsNullable = true)]
        public string TransportadoraApelidoFantasia { get; set; }

        [Column(Name = "TransportadoraNomeRazao", Header = "TransportadoraNomeRazao", IsNullable = true)]
        public string TransportadoraNomeRazao { get; set; }

        [Column(Name = "TransportadoraCpfCnpj", Header = "TransportadoraCpfCnpj", IsNullable = true)]
        public string TransportadoraCpfCnpj { get; set; }

        [Column(Name = "TransportadoraRgIe", Header = "TransportadoraRgIe", IsNullable = true)]
        public string TransportadoraRgIe { get; set; }

        [Column(Name = "TransportadoraEnderecoCompleto", Header = "TransportadoraEnderecoCompleto", IsNullable = true)]
        public string TransportadoraEnderecoCompleto { get; set; }

        [Column(Name = "TransportadoraMunicipio", Header = "TransportadoraMunicipio", IsNullable = true)]
        public string TransportadoraMunicipio { get; set; }

        [Column(Name = "TransportadoraUF", Header = "TransportadoraUF", IsNullable = true)]
        public string TransportadoraUF { get; set; }

        [Column(Name = "TransportadoraQuantidade", Header = "TransportadoraQuantidade", IsNullable = true)]
        public decimal TransportadoraQuantidade { get; set; }

        [Column(Name = "TransportadoraNumeracao", Header = "TransportadoraNumeracao", IsNullable = true)]
        public string TransportadoraNumeracao { get; set; }

        [Column(Name = "TransportadoraEspecie", Header = "TransportadoraEspecie", IsNullable = true)]
        public string TransportadoraEspecie { get; set; }

        [Column(Name = "TransportadoraMarcaVolumes", Header = "TransportadoraMarcaVolumes", IsNullable = true)]
        public string TransportadoraMarcaVolumes { get; set; }

        /// <summary>
        /// Both weights are declared with Scale 3, so three decimal places are kept.
        /// </summary>
        [Column(Name = "TransportadoraPesoLiquido", Header = "TransportadoraPesoLiquido", Scale = 3, IsNullable = true)]
        public decimal TransportadoraPesoLiquido { get; set; }

        [Column(Name = "TransportadoraPesoBruto", Header = "TransportadoraPesoBruto", Scale = 3, IsNullable = true)]
        public decimal TransportadoraPesoBruto { get; set; }
        #endregion


        #endregion

        /// <summary>
        /// This flag works with UsuarioEstoqueConfirmado and DataHoraEstoqueConfirmado to record
        /// whether, by whom and when stock was confirmed. It is indexed for filtering on that
        /// state.
        /// </summary>
        [Index]
        [Column(Name = "IsEstoqueConfirmado", Header = "Estoque Confirmado?", Default = false)]
        public bool IsEstoqueConfirmado { get; set; }

        /// <summary>
        /// This flag is not nullable, defaults to false and is indexed on its own, apart from the
        /// confirmation flag.
        /// </summary>
        [Index]
        [Column(Name = "IsNaoContabilizaEstoque", Default = false)]
        public bool IsNaoContabilizaEstoque { get; set; }

        [BelongsTo(Name = "cUsuarioEstoqueConfirmado", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioEstoqueConfirmado { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day as well as the date. The nullable type lets
        /// the property hold no value.
        /// </summary>
        [Column(Name = "DataHoraEstoqueConfirmado", Header = "Data/Hora Estoque Confirmado", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraEstoqueConfirmado { get; set; }


        /// <summary>
        /// Each billing component is stored as both a value and a percentage. The percentages use
        /// Scale 8, keeping eight decimals where the values use the default scale.
        /// </summary>
        [Column(Name = "FreteFaturamentoValor", Header = "Frete Faturamento Valor", Default = 0)]
        public decimal FreteFaturamentoValor { get; set; }

        [Column(Name = "FreteFaturamentoPercentual", Header = "Frete Faturamento Percentual", Scale = 8, Default = 0)]
        public decimal FreteFaturamentoPercentual { get; set; }

        [Column(Name = "ImpostosFaturamentoValor", Header = "Impostos Faturamento Valor", Default = 0)]
        public decimal ImpostosFaturamentoValor { get; set; }

        [Column(Name = "ImpostosFaturamentoPercentual", Header = "Impostos Faturamento Percentual", Scale = 8, Default = 0)]
        public decimal ImpostosFaturamentoPercentual { get; set; }

        [Column(Name = "OutrosFaturamentoValor", Header = "Outros Faturamento Valor", Default = 0)]
        public decimal OutrosFaturamentoValor { get; set; }

        [Column(Name = "OutrosFaturamentoPercentual", Header = "Outros Faturamento Percentual", Scale = 8, Default = 0)]
        public decimal OutrosFaturamentoPercentual { get; set; }

        /// <summary>
        /// The order number is a double in a nullable column.
        /// </summary>
        [Column(Name = "Pedido", Header = "Pedido", IsNullable = true)]
        public double Pedido { get; set; }


        /// <summary>
        /// Observations are limited to 5000 characters.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observacao", IsNullable = true, Length = 5000)]
        public string Observacao { get; set; }


        /// <summary>
        /// The column name carries the c prefix used by the foreign-key columns, but the value is a
        /// string of up to 100 characters rather than a link. It is indexed for lookup.
        /// </summary>
        [Index]
        [Column(Name = "cReclassificacaoPrimaryKey", IsNullable = true, Length = 100)]
        public string ReclassificacaoPrimaryKey { get; set; }

        /// <summary>
        /// The payment type defaults to TipoPagamentoEnum.SemPagamento.
        /// </summary>
        [Column(Name = "TipoPagamento", Header = "Tipo Pagamento", Default = TipoPagamentoEnum.SemPagamento)]
        public TipoPagamentoEnum TipoPagamento { get; set; }

        #endregion


        #region Veltatec App Computed


        /// <summary>
        /// This value is not a stored column. It comes from the subquery built by the method whose
        /// name SubQueryFuncName gives, so renaming that method means changing this string too. The
        /// nullable type holds the case where the subquery finds no row.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }


        /// <summary>
        /// Builds a subquery over attachment rows and selects their operation id, passing 1 to Max.
        /// It keeps only attachments whose operation matches this note's operation on both company
        /// id and operation id. fatherQuery and accessPathReference let EqProperty point to the
        /// outer query's columns, so the result depends on each outer row.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // These new instances hold no data. They only serve as roots for the lambda
            // expressions, whose property paths name the columns on each side of the comparison.
            var arquivoOperacao = new ArquivoOperacaoVO();
            // This instance supplies the paths on the outer side, namely Operacao.Empresa.Id and
            // Operacao.Id of the note being read.
            var notaFiscal = new NotaFiscalFornecedorVO();

            var query = QueryCommand.OfSub(arquivoOperacao)
                .Select(() => arquivoOperacao.Operacao.Id)
                .Max(1);

            // Both conditions are passed to one DetachedCriteria, each comparing a subquery path
            // with the same path on the parent row. The company id is compared alongside the
            // operation id rather than the operation id alone.
            var ret = query.Where(DetachedCriteria.New(

           () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id,
           fatherQuery, accessPathReference, notaFiscal.Operacao.Empresa.Id),

           () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id,
           fatherQuery, accessPathReference, notaFiscal.Operacao.Id)));

            return ret;
        }

        /// <summary>
        /// Filled from HasDevolucaoQuery with a DevolucaoEstadoEnum value. It stays null when no
        /// matching return row exists.
        /// </summary>
        [Column(Name = "HasDevolucao", Header = "Contém Devolucões", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "HasDevolucaoQuery")]
        public DevolucaoEstadoEnum? HasDevolucao { get; set; }


        /// <summary>
        /// Builds a subquery over NotaFiscalFornecedorDevolucaoVO that selects the return's Estado,
        /// passing 1 to Max. Rows are linked to the outer note through three of its key parts:
        /// number, company id and person id. Compared with PrimeiroAnexoQuery, the correlation here
        /// goes through NotaFiscalFornecedor rather than Operacao.
        /// </summary>
        public QueryCommand HasDevolucaoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // As in PrimeiroAnexoQuery, these instances exist only so the lambdas can name
            // property paths. Their values are never read.
            var fiscalFornecedorDevolucaoVO = new NotaFiscalFornecedorDevolucaoVO();
            var notaFiscalFornecedorVO = new NotaFiscalFornecedorVO();

            var query = QueryCommand.OfSub(fiscalFornecedorDevolucaoVO)
                .Select(() => fiscalFornecedorDevolucaoVO.Estado)
                .Max(1);

            // Each EqProperty call reaches the outer note through
            // fiscalFornecedorDevolucaoVO.NotaFiscalFornecedor, and accessPathReference places the
            // comparison within the outer query.
            var ret = query.Where(DetachedCriteria.New(
                 () => query.EqProperty(fiscalFornecedorDevolucaoVO.NotaFiscalFornecedor, fiscalFornecedorDevolucaoVO.NotaFiscalFornecedor.Numero,
                  fatherQuery, accessPathReference, notaFiscalFornecedorVO.Numero),

                 () => query.EqProperty(fiscalFornecedorDevolucaoVO.NotaFiscalFornecedor, fiscalFornecedorDevolucaoVO.NotaFiscalFornecedor.Empresa.Id,
                 fatherQuery, accessPathReference, notaFiscalFornecedorVO.Empresa.Id),

                 () => query.EqProperty(fiscalFornecedorDevolucaoVO.NotaFiscalFornecedor, fiscalFornecedorDevolucaoVO.NotaFiscalFornecedor.Pessoa.Id,
                 fatherQuery, accessPathReference, notaFiscalFornecedorVO.Pessoa.Id)));

            return ret;
        }

        #endregion

        /// <summary>
        /// Numbers formatted with :0 are rounded to whole numbers, while Modelo.Id and Serie are
        /// printed as they are. For example, company 2, person 87, model 4, series "1" and number
        /// 1043 give "Empresa: 2 Emitente: 87 Modelo: 4 Série: 1 Número: 1043". A null Empresa,
        /// Pessoa or Modelo makes this throw NullReferenceException.
        /// </summary>
        public override string DefaultText => $"Empresa: {Empresa.Id :0} Emitente: {Pessoa.Id :0} Modelo: {Modelo.Id} Série: {Serie} Número: {Numero :0}";

    }
}
