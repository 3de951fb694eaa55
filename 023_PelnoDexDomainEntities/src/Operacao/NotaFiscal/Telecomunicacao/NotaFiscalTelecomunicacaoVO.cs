/*
 * Maps a telecommunication invoice header to TbOpr_NotaFiscalTelecomunicacao, keyed by five parts:
 * number, person, model, series and company. Besides references to the operation, the subscriber
 * type, the CFOP and the issuer person, it stores the issuer's name, documents and address as
 * plain columns. It also holds the NFe state with its description and the ICMS, PIS, COFINS and
 * total amounts. PrimeiroAnexo is not a stored value. Its attribute names PrimeiroAnexoQuery,
 * which receives the enclosing query and builds a correlated subquery over ArquivoOperacaoVO rows
 * for the same operation and company.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao
{
    [Table("TbOpr_NotaFiscalTelecomunicacao", Description = "Tabela de Notas Fiscais de Telecomunicações")]
    public class NotaFiscalTelecomunicacaoVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Number, person, model, series and company are all CompositeKeyPart members. Two notes
        /// can therefore share a number as long as any other part differs.
        /// </summary>
        [CompositeKeyPart]
        [Column("Numero", Header = "Número", Description = "Número da Nota")]
        public double Numero { get; set; }

        [CompositeKeyPart]
        [BelongsTo("cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        [CompositeKeyPart]
        [BelongsTo("cNotaFiscalModelo", ForeignKey = "cNotaFiscalModelo", Description = "Código do Modelo")]
        public NotaFiscalModeloVO Modelo { get; set; }

        [CompositeKeyPart]
        [Column("Serie", Header = "Série", Description = "Série da Nota")]
        public string Serie { get; set; }

        [CompositeKeyPart]
        [BelongsTo("cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Nullable, so a note can exist without an operation. PrimeiroAnexoQuery correlates
        /// through this reference's Id and Empresa.Id.
        /// </summary>
        [BelongsTo("cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo("cTipoAssinanteTelecomunicacao", ForeignKey = "cTipoAssinanteTelecomunicacao", Description = "Tipo Assinante", IsNullable = true)]
        public TipoAssinanteTelecomunicacaoVO TipoAssinanteTelecomunicacao { get; set; }

        [BelongsTo("cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [Column("DataEmissao", Header = "DataEmissao")]
        public DateTime DataEmissao { get; set; }

        [Column("DataLancamento", Header = "DataLancamento")]
        public DateTime DataLancamento { get; set; }

        /// <summary>
        /// The column defaults to 0, and EstadoDescricao beside it is a nullable free-text
        /// companion to the state.
        /// </summary>
        [Column("Estado", Header = "Estado NFe", Default = 0)]
        public NotaFiscalTelecomunicacaoEstado Estado { get; set; }

        [Column("EstadoDescricao", Header = "Descrição do Estado NFe", IsNullable = true)]
        public string EstadoDescricao { get; set; }

        [Column("Observacoes", Header = "Observações", Description = "Observações da Release", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }

        [Column("NumeroCliente", Header = "Número Cliente", Description = "Número Cliente", IsNullable = true)]
        public string NumeroCliente { get; set; }

        [BelongsTo("cEmitentePessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public PessoaVO EmitentePessoa { get; set; }

        /// <summary>
        /// The issuer fields from here through EmitenteRegimeFiscal are nullable text columns on
        /// this table. They are filled separately from the EmitentePessoa reference above.
        /// </summary>
        [Column("EmitenteNomeRazao", Header = "EmitenteNomeRazao", IsNullable = true)]
        public string EmitenteNomeRazao { get; set; }

        [Column("EmitenteApelidoFantasia", Header = "EmitenteApelidoFantasia", IsNullable = true)]
        public string EmitenteApelidoFantasia { get; set; }

        [Column("EmitenteCpfCnpj", Header = "EmitenteCpfCnpj", IsNullable = true)]
        public string EmitenteCpfCnpj { get; set; }

        [Column("EmitenteEndereco", Header = "EmitenteEndereco", IsNullable = true)]
        public string EmitenteEndereco { get; set; }

        [Column("EmitenteBairro", Header = "EmitenteBairro", IsNullable = true)]
        public string EmitenteBairro { get; set; }

        [Column("EmitenteCep", Header = "EmitenteCep", IsNullable = true)]
        public string EmitenteCep { get; set; }

        [Column("EmitenteMunicipio", Header = "EmitenteMunicipio", IsNullable = true)]
        public string EmitenteMunicipio { get; set; }

        [Column("EmitenteUF", Header = "EmitenteUF", IsNullable = true)]
        public string EmitenteUF { get; set; }

        [Column("EmitentePais", Header = "EmitentePais", IsNullable = true)]
        public string EmitentePais { get; set; }

        [Column("EmitenteTelefone", Header = "EmitenteTelefone", IsNullable = true)]
        public string EmitenteTelefone { get; set; }

        [Column("EmitenteRgIe", Header = "EmitenteRgIe", IsNullable = true)]
        public string EmitenteRgIe { get; set; }

        [Column("EmitenteInscricaoMunicipal", Header = "EmitenteInscricaoMunicipal", IsNullable = true)]
        public string EmitenteInscricaoMunicipal { get; set; }

        [Column("EmitenteInscricaoEstaduaSubstitutoTributario", Header = "EmitenteInscricaoEstaduaSubstitutoTributario", IsNullable = true)]
        public string EmitenteInscricaoEstaduaSubstitutoTributario { get; set; }

        [Column("EmitenteCNAE", Header = "EmitenteCNAE", IsNullable = true)]
        public string EmitenteCNAE { get; set; }

        [Column("EmitenteRegimeFiscal", Header = "EmitenteRegimeFiscal", IsNullable = true)]
        public string EmitenteRegimeFiscal { get; set; }

        /// <summary>
        /// Nothing in this class computes these amounts. TotalNotaValor is stored as given and is
        /// not summed here from the other columns.
        /// </summary>
        [Column("BaseCalculoIcmsValor", Header = "BaseCalculoIcmsValor", IsNullable = true)]
        public decimal BaseCalculoIcmsValor { get; set; }

        [Column("IcmsValor", Header = "IcmsValor", IsNullable = true)]
        public decimal IcmsValor { get; set; }

        [Column("TotalProdutosValor", Header = "TotalProdutosValor", IsNullable = true)]
        public decimal TotalProdutosValor { get; set; }

        [Column("OutrasDespesasValor", Header = "OutrasDespesasValor", IsNullable = true)]
        public decimal OutrasDespesasValor { get; set; }

        [Column("PisValor", Header = "PisValor", IsNullable = true)]
        public decimal PisValor { get; set; }

        [Column("CofinsValor", Header = "CofinsValor", IsNullable = true)]
        public decimal CofinsValor { get; set; }

        [Column("TotalNotaValor", Header = "TotalNotaValor", IsNullable = true)]
        public decimal TotalNotaValor { get; set; }

        [Column("DescontoValor", Header = "DescontoValor", IsNullable = true)]
        public decimal DescontoValor { get; set; }

        [Column("Pedido", Header = "Pedido", IsNullable = true)]
        public double Pedido { get; set; }

        /// <summary>
        /// IsAppComputed and IsSubQuery mark this as a value produced by the subquery method named
        /// in SubQueryFuncName. Using nameof keeps that name tied to the method if the method is
        /// renamed.
        /// </summary>
        [Column("PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }
        /// <summary>
        /// Builds the subquery behind PrimeiroAnexo. fatherQuery and accessPathReference identify
        /// the outer note query, so the restrictions below can refer to that query's columns.
        /// </summary>
        public Veltatec.Data.Framework.SqlCommand.QueryCommand PrimeiroAnexoQuery(Veltatec.Data.Framework.SqlCommand.QueryCommand fatherQuery, string accessPathReference)
        {
            // These new instances only name property paths inside the lambdas below. Their own
            // unset values are not what the query compares.
            var arquivoOperacao = new ArquivoOperacaoVO();
            var notaFiscal = new NotaFiscalTelecomunicacaoVO();

            // Selects the operation id from ArquivoOperacaoVO rows and applies Max(1) to that
            // selection.
            var query = Veltatec.Data.Framework.SqlCommand.QueryCommand.OfSub(arquivoOperacao)
                .Select(() => arquivoOperacao.Operacao.Id)
                .Max(1);

            // Two restrictions in one DetachedCriteria tie the subquery to the outer note. The
            // file's operation company id must equal the note's Operacao.Empresa.Id, and the
            // file's operation id must equal the note's Operacao.Id.
            var queryWhere = query.Where(Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => Veltatec.Data.Framework.Criteria.RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Empresa.Id),
                    () => Veltatec.Data.Framework.Criteria.RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Id)
            ));

            // Returns the filtered query itself rather than a value, for the caller to place into
            // the outer query.
            return queryWhere;
        }
    }
}
