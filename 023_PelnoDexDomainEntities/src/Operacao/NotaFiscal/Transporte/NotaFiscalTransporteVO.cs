/*
 * Maps one transport invoice (CT-e) row of table TbOpr_NotaFiscalTransporte to an object, with the
 * persistence framework reading the Table, Column, BelongsTo and CompositeKeyPart attributes to
 * build its SQL. Five key parts identify the row, and foreign keys link it to registry entities.
 * For each of the issuer, consignee and redispatch parties, the row stores an optional PessoaVO
 * link and also flat text copies of that party's data. Decimal columns hold the invoice's tax and
 * freight amounts. PrimeiroAnexo has no stored value: it is filled through PrimeiroAnexoQuery,
 * which builds a subquery over ArquivoOperacaoVO rows tied to this invoice's operation and
 * correlated with the outer query.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte
{
    /// <summary>
    /// Extends PelnoDexPersistableEntity and declares this table's columns and links;
    /// PrimeiroAnexoQuery is its only method.
    /// </summary>
    [Table(Name = "TbOpr_NotaFiscalTransporte", Description = "Tabela de Notas Fiscais de Transporte")]
    public class NotaFiscalTransporteVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Numero, Pessoa, Modelo, Serie and Empresa together form the composite key. Two invoices
        /// may share a number as long as any other part differs, and changing any of these five
        /// values changes which row the object denotes.
        /// </summary>
        [CompositeKeyPart()]
        [Column(Name = "Numero", Header = "Número", Description = "Número da Nota")]
        public double Numero { get; set; }

        /// <summary>
        /// Pessoa, Modelo and Empresa enter the key through their foreign-key columns (cPessoa,
        /// cNotaFiscalModelo, cEmpresa), so the linked objects must carry their identifiers before
        /// the key can be formed.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        [CompositeKeyPart()]
        [BelongsTo(Name = "cNotaFiscalModelo", ForeignKey = "cNotaFiscalModelo", Description = "Código do Modelo")]
        public NotaFiscalModeloVO Modelo { get; set; }

        /// <summary>
        /// Serie is a string key part, so series "1" and "01" count as different keys.
        /// </summary>
        [CompositeKeyPart()]
        [Column(Name = "Serie", Header = "Série", Description = "Série da Nota")]
        public string Serie { get; set; }

        [CompositeKeyPart()]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Operacao is optional, and PrimeiroAnexoQuery correlates on this link's Id and its
        /// Empresa Id. An invoice with no operation therefore matches no file row, and
        /// PrimeiroAnexo stays null.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Unlike Operacao, the CFOP link is declared without IsNullable, so each saved invoice is
        /// expected to reference a CFOP row.
        /// </summary>
        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [Column(Name = "DataEmissao", Header = "DataEmissao")]
        public DateTime DataEmissao { get; set; }

        [Column(Name = "DataLancamento", Header = "DataLancamento")]
        public DateTime DataLancamento { get; set; }

        /// <summary>
        /// Estado takes 0 when no value is supplied (Default = 0); EstadoDescricao is a free-text
        /// companion that may be null.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado NFe", Default = 0)]
        public NotaFiscalTransporteEstado Estado { get; set; }

        [Column(Name = "EstadoDescricao", Header = "Descrição do Estado NFe", IsNullable = true)]
        public string EstadoDescricao { get; set; }

        /// <summary>
        /// The Length setting caps Observacoes at 1000 characters.
        /// </summary>
        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações da Release", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }

        [Column(Name = "PlacaVeiculo", Header = "Placa Veículo", Description = "Placa do Veículo", IsNullable = true)]
        public string PlacaVeiculo { get; set; }

        [Column(Name = "PlacaVeiculoUf", Header = "Placa Veiculo Uf", Description = "UF da Placa do Veículo", IsNullable = true)]
        public string PlacaVeiculoUf { get; set; }

        /// <summary>
        /// Chave holds the CT-e key, limited to 44 characters and nullable for invoices recorded
        /// without one.
        /// </summary>
        [Column(Name = "Chave", Header = "Chave Cte", Length = 44, IsNullable = true)]
        public string Chave { get; set; }

        #region Parte Estrnagia do XML Cte

        /// <summary>
        /// The three type links below are optional lookups into transport tables; a null reference
        /// leaves its foreign-key column empty.
        /// </summary>
        [BelongsTo(Name = "cTipoCteTransporte", ForeignKey = "cTipoCteTransporte", Description = "Tipo CTe", IsNullable = true)]
        public TipoCteTransporteVO TipoCteTransporte { get; set; }

        [BelongsTo(Name = "cTipoFreteTransporte", ForeignKey = "cTipoFreteTransporte", Description = "Tipo Frete", IsNullable = true)]
        public TipoFreteTransporteVO TipoFreteTransporte { get; set; }

        [BelongsTo(Name = "cTipoRedespachoTransporte", ForeignKey = "cTipoRedespachoTransporte", Description = "Tipo Redespacho", IsNullable = true)]
        public TipoRedespachoTransporteVO TipoRedespachoTransporte { get; set; }

        /// <summary>
        /// Origin and destination both point to MunicipioVO. Name gives the distinct column on this
        /// table, while ForeignKey names the referenced key, which is why both can share
        /// cMunicipio.
        /// </summary>
        [BelongsTo(Name = "cMunicipioOrigem", Header = "Município Origem", ForeignKey = "cMunicipio", Description = "Código do Município do Endereço de Origem", IsNullable = true)]
        public MunicipioVO MunicipioOrigem { get; set; }

        [BelongsTo(Name = "cMunicipioDestino", Header = "Município Destino", ForeignKey = "cMunicipio", Description = "Código do Município do Endereço de Destino", IsNullable = true)]
        public MunicipioVO MunicipioDestino { get; set; }

        /// <summary>
        /// Each party block (issuer here, then consignee and redispatch) pairs an optional PessoaVO
        /// link with plain text columns for name, document, address and tax data. Nothing in this
        /// class keeps the text in step with the linked person, so the two can differ.
        /// </summary>
        [BelongsTo(Name = "cEmitentePessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public PessoaVO EmitentePessoa { get; set; }

        [Column(Name = "EmitenteNomeRazao", Header = "EmitenteNomeRazao", IsNullable = true)]
        public string EmitenteNomeRazao { get; set; }

        [Column(Name = "EmitenteApelidoFantasia", Header = "EmitenteApelidoFantasia", IsNullable = true)]
        public string EmitenteApelidoFantasia { get; set; }

        [Column(Name = "EmitenteCpfCnpj", Header = "EmitenteCpfCnpj", IsNullable = true)]
        public string EmitenteCpfCnpj { get; set; }

        [Column(Name = "EmitenteEndereco", Header = "EmitenteEndereco", IsNullable = true)]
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

        /// <summary>
        /// The consignee block has the same shape as the issuer block: a link stored in
        /// cConsignatarioPessoa plus its own flat text columns.
        /// </summary>
        [BelongsTo(Name = "cConsignatarioPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public PessoaVO ConsignatarioPessoa { get; set; }

        [Column(Name = "ConsignatarioNomeRazao", Header = "ConsignatarioNomeRazao", IsNullable = true)]
        public string ConsignatarioNomeRazao { get; set; }

        [Column(Name = "ConsignatarioApelidoFantasia", Header = "ConsignatarioApelidoFantasia", IsNullable = true)]
        public string ConsignatarioApelidoFantasia { get; set; }

        [Column(Name = "ConsignatarioCpfCnpj", Header = "ConsignatarioCpfCnpj", IsNullable = true)]
        public string ConsignatarioCpfCnpj { get; set; }

        [Column(Name = "ConsignatarioEndereco", Header = "ConsignatarioEndereco", IsNullable = true)]
        public string ConsignatarioEndereco { get; set; }

        [Column(Name = "ConsignatarioBairro", Header = "ConsignatarioBairro", IsNullable = true)]
        public string ConsignatarioBairro { get; set; }

        [Column(Name = "ConsignatarioCep", Header = "ConsignatarioCep", IsNullable = true)]
        public string ConsignatarioCep { get; set; }

        [Column(Name = "ConsignatarioMunicipio", Header = "ConsignatarioMunicipio", IsNullable = true)]
        public string ConsignatarioMunicipio { get; set; }

        [Column(Name = "ConsignatarioUF", Header = "ConsignatarioUF", IsNullable = true)]
        public string ConsignatarioUF { get; set; }

        [Column(Name = "ConsignatarioPais", Header = "ConsignatarioPais", IsNullable = true)]
        public string ConsignatarioPais { get; set; }

        [Column(Name = "ConsignatarioTelefone", Header = "ConsignatarioTelefone", IsNullable = true)]
        public string ConsignatarioTelefone { get; set; }

        [Column(Name = "ConsignatarioRgIe", Header = "ConsignatarioRgIe", IsNullable = true)]
        public string ConsignatarioRgIe { get; set; }

        [Column(Name = "ConsignatarioInscricaoMunicipal", Header = "ConsignatarioInscricaoMunicipal", IsNullable = true)]
        public string ConsignatarioInscricaoMunicipal { get; set; }

        [Column(Name = "ConsignatarioInscricaoEstaduaSubstitutoTributario", Header = "ConsignatarioInscricaoEstaduaSubstitutoTributario", IsNullable = true)]
        public string ConsignatarioInscricaoEstaduaSubstitutoTributario { get; set; }

        [Column(Name = "ConsignatarioCNAE", Header = "ConsignatarioCNAE", IsNullable = true)]
        public string ConsignatarioCNAE { get; set; }

        [Column(Name = "ConsignatarioRegimeFiscal", Header = "ConsignatarioRegimeFiscal", IsNullable = true)]
        public string ConsignatarioRegimeFiscal { get; set; }

        /// <summary>
        /// The redispatch block is again a link, stored in cRedespachoPessoa, plus flat text
        /// columns mirroring the other two parties.
        /// </summary>
        [BelongsTo(Name = "cRedespachoPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public PessoaVO RedespachoPessoa { get; set; }

        [Column(Name = "RedespachoNomeRazao", Header = "RedespachoNomeRazao", IsNullable = true)]
        public string RedespachoNomeRazao { get; set; }

        [Column(Name = "RedespachoApelidoFantasia", Header = "RedespachoApelidoFantasia", IsNullable = true)]
        public string RedespachoApelidoFantasia { get; set; }

        [Column(Name = "RedespachoCpfCnpj", Header = "RedespachoCpfCnpj", IsNullable = true)]
        public string RedespachoCpfCnpj { get; set; }

        [Column(Name = "RedespachoEndereco", Header = "RedespachoEndereco", IsNullable = true)]
        public string RedespachoEndereco { get; set; }

        [Column(Name = "RedespachoBairro", Header = "RedespachoBairro", IsNullable = true)]
        public string RedespachoBairro { get; set; }

        [Column(Name = "RedespachoCep", Header = "RedespachoCep", IsNullable = true)]
        public string RedespachoCep { get; set; }

        [Column(Name = "RedespachoMunicipio", Header = "RedespachoMunicipio", IsNullable = true)]
        public string RedespachoMunicipio { get; set; }

        [Column(Name = "RedespachoUF", Header = "RedespachoUF", IsNullable = true)]
        public string RedespachoUF { get; set; }

        [Column(Name = "RedespachoPais", Header = "RedespachoPais", IsNullable = true)]
        public string RedespachoPais { get; set; }

        [Column(Name = "RedespachoTelefone", Header = "RedespachoTelefone", IsNullable = true)]
        public string RedespachoTelefone { get; set; }

        [Column(Name = "RedespachoRgIe", Header = "RedespachoRgIe", IsNullable = true)]
        public string RedespachoRgIe { get; set; }

        [Column(Name = "RedespachoInscricaoMunicipal", Header = "RedespachoInscricaoMunicipal", IsNullable = true)]
        public string RedespachoInscricaoMunicipal { get; set; }

        [Column(Name = "RedespachoInscricaoEstaduaSubstitutoTributario", Header = "RedespachoInscricaoEstaduaSubstitutoTributario", IsNullable = true)]
        public string RedespachoInscricaoEstaduaSubstitutoTributario { get; set; }

        [Column(Name = "RedespachoCNAE", Header = "RedespachoCNAE", IsNullable = true)]
        public string RedespachoCNAE { get; set; }

        [Column(Name = "RedespachoRegimeFiscal", Header = "RedespachoRegimeFiscal", IsNullable = true)]
        public string RedespachoRegimeFiscal { get; set; }
        /// <summary>
        /// Tax and total amounts use decimal, which keeps currency values such as 0.10 exact,
        /// unlike the double used for Numero and Pedido.
        /// </summary>
        [Column(Name = "BaseCalculoIcmsValor", Header = "BaseCalculoIcmsValor", IsNullable = true)]
        public decimal BaseCalculoIcmsValor { get; set; }
        [Column(Name = "IcmsValor", Header = "IcmsValor", IsNullable = true)]
        public decimal IcmsValor { get; set; }
        [Column(Name = "TotalProdutosValor", Header = "TotalProdutosValor", IsNullable = true)]
        public decimal TotalProdutosValor { get; set; }
        [Column(Name = "OutrasDespesasValor", Header = "OutrasDespesasValor", IsNullable = true)]
        public decimal OutrasDespesasValor { get; set; }
        [Column(Name = "PisValor", Header = "PisValor", IsNullable = true)]
        public decimal PisValor { get; set; }
        [Column(Name = "CofinsValor", Header = "CofinsValor", IsNullable = true)]
        public decimal CofinsValor { get; set; }
        [Column(Name = "TotalNotaValor", Header = "TotalNotaValor", IsNullable = true)]
        public decimal TotalNotaValor { get; set; }
        [Column(Name = "DescontoValor", Header = "DescontoValor", IsNullable = true)]
        public decimal DescontoValor { get; set; }
        #endregion Parte Estrnagia do XML Cte

        /// <summary>
        /// These freight value columns sit outside the XML region but follow the same decimal
        /// pattern as the amounts inside it.
        /// </summary>
        [Column(Name = "NaoTributadoValor", Header = "Não Tributado Valor", IsNullable = true)]
        public decimal NaoTributadoValor { get; set; }

        [Column(Name = "DespachoValor", Header = "Despacho Valor", IsNullable = true)]
        public decimal DespachoValor { get; set; }

        [Column(Name = "ColetaValor", Header = "Coleta Valor", IsNullable = true)]
        public decimal ColetaValor { get; set; }

        [Column(Name = "PedagioValor", Header = "Pedágio Valor", IsNullable = true)]
        public decimal PedagioValor { get; set; }

        /// <summary>
        /// Pedido is a plain numeric double column, not a link to another entity.
        /// </summary>
        [Column(Name = "Pedido", Header = "Pedido", IsNullable = true)]
        public double Pedido { get; set; }

        /// <summary>
        /// Optional link to an accounting account; no member of this class reads it.
        /// </summary>
        [BelongsTo(Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }

        /// <summary>
        /// PrimeiroAnexo is computed at query time rather than stored. SubQueryFuncName refers by
        /// string to the method that builds its subquery, so renaming PrimeiroAnexoQuery without
        /// updating this string breaks the link without any compile error.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Builds the subquery for PrimeiroAnexo. fatherQuery is the outer query selecting invoices
        /// and accessPathReference tells how this entity is reached within it; both are passed
        /// unchanged to each EqProperty correlation.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, String accessPathReference) 
        {
            // These instances are never filled with data; they only serve as roots for the lambda
            // property paths the query builder reads. arquivoOperacao names columns of the
            // subquery, and notaFiscal names columns of the outer invoice row.
            var arquivoOperacao = new ArquivoOperacaoVO();
            var notaFiscal = new NotaFiscalTransporteVO();
            // Selects the maximum Operacao.Id among the matching ArquivoOperacaoVO rows, so the
            // subquery yields a single value, or null when no row matches.
            var query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);
            // Both conditions tie the subquery to the outer row: the file's operation must share
            // the invoice operation's company Id and its operation Id. Because the selected column
            // is the same Id being matched, PrimeiroAnexo equals the invoice's Operacao.Id when at
            // least one ArquivoOperacaoVO row exists (for example, 57 for operation 57) and null
            // otherwise.
            return query.Where(DetachedCriteria.New(
                () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Empresa.Id),
                () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Id)));
        }
    }
}
