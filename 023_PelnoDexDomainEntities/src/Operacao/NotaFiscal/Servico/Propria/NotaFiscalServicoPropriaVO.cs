/*
 * Maps an issued service invoice to the table TbOpr_NotaFiscalServicoPropria and adds one derived
 * value, the first attachment, computed by a correlated subquery. Most members are
 * attribute-mapped properties: a five-part composite key, references to the operation and CFOP,
 * dates, a state code with its text, a snapshot of the issuer's registration data and the invoice
 * totals. PrimeiroAnexo names PrimeiroAnexoQuery in its attribute. That method builds the subquery
 * over ArquivoOperacaoVO, matching rows by the invoice's operation and company through the path
 * the caller passes in.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Collections;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;
using System.Data;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Propria
{
    [TableAttribute(Name = "TbOpr_NotaFiscalServicoPropria", Description = "Tabela de Notas Fiscais de Serviço")]
    public class NotaFiscalServicoPropriaVO : PelnoDexPersistableEntity
    {


        #region Key

        /// <summary>
        /// Numero, Pessoa, Modelo, Serie and Empresa all carry CompositeKeyPartAttribute, so the
        /// key spans five members even though only Numero sits inside the Key region.
        /// </summary>
        [CompositeKeyPartAttribute]
        [ColumnAttribute(Name = "Numero", Header = "Número", Description = "Número da Nota")]
        public double Numero { get; set; }

        #endregion Key

        [CompositeKeyPartAttribute]
        [BelongsToAttribute(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public Cadastro.Pessoa.PessoaVO Pessoa { get; set; }

        [CompositeKeyPartAttribute]
        [BelongsToAttribute(Name = "cNotaFiscalModelo", ForeignKey = "cNotaFiscalModelo", Description = "Código do Modelo")]
        public NotaFiscalModeloVO Modelo { get; set; }

        [CompositeKeyPartAttribute]
        [ColumnAttribute(Name = "Serie", Header = "Série", Description = "Série da Nota")]
        public string Serie { get; set; }

        [CompositeKeyPartAttribute]
        [BelongsToAttribute(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public Cadastro.Tabelas.EmpresaVO Empresa { get; set; }

        [BelongsToAttribute(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [BelongsToAttribute(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [ColumnAttribute(Name = "DataEmissao", Header = "DataEmissao")]
        public DateTime DataEmissao { get; set; }

        [ColumnAttribute(Name = "DataLancamento", Header = "DataLancamento")]
        public DateTime DataLancamento { get; set; }

        /// <summary>
        /// Estado is stored with Default = 0; EstadoDescricao is a separate nullable text column
        /// and is not derived from the enum value in this class.
        /// </summary>
        [ColumnAttribute(Name = "Estado", Header = "Estado NFe", Default = 0)]
        public Enums.NotaFiscal.NotaFiscalServicoPropriaEstado Estado { get; set; }

        [ColumnAttribute(Name = "EstadoDescricao", Header = "Descrição do Estado NFe", IsNullable = true)]
        public string EstadoDescricao { get; set; }


        #region Observacoes

        [ColumnAttribute(Name = "Observacoes", Header = "Observações", Description = "Observações da Release", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }

        #endregion Observacoes

        #region Dados do emitente

        /// <summary>
        /// The local column is cEmitentePessoa while the foreign key is cPessoa, which lets this
        /// second person reference sit beside Pessoa, whose local column is already cPessoa.
        /// </summary>
        [BelongsToAttribute(Name = "cEmitentePessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public Cadastro.Pessoa.PessoaVO EmitentePessoa { get; set; }

        /// <summary>
        /// The Emitente text columns hold the issuer's data as separate values next to the
        /// EmitentePessoa reference; nothing here copies them from that reference or keeps them in
        /// step with it.
        /// </summary>
        [ColumnAttribute(Name = "EmitenteNomeRazao", Header = "EmitenteNomeRazao", IsNullable = true)]
        public string EmitenteNomeRazao { get; set; }

        [ColumnAttribute(Name = "EmitenteApelidoFantasia", Header = "EmitenteApelidoFantasia", IsNullable = true)]
        public string EmitenteApelidoFantasia { get; set; }

        [ColumnAttribute(Name = "EmitenteCpfCnpj", Header = "EmitenteCpfCnpj", IsNullable = true)]
        public string EmitenteCpfCnpj { get; set; }

        [ColumnAttribute(Name = "EmitenteEndereco", Header = "EmitenteEndereco", IsNullable = true)]
        public string EmitenteEndereco { get; set; }

        [ColumnAttribute(Name = "EmitenteBairro", Header = "EmitenteBairro", IsNullable = true)]
        public string EmitenteBairro { get; set; }


        [ColumnAttribute(Name = "EmitenteCep", Header = "EmitenteCep", IsNullable = true)]
        public string EmitenteCep { get; set; }


        [ColumnAttribute(Name = "EmitenteMunicipio", Header = "EmitenteMunicipio", IsNullable = true)]
        public string EmitenteMunicipio { get; set; }

        [ColumnAttribute(Name = "EmitenteUF", Header = "EmitenteUF", IsNullable = true)]
        public string EmitenteUF { get; set; }

        [ColumnAttribute(Name = "EmitentePais", Header = "EmitentePais", IsNullable = true)]
        public string EmitentePais { get; set; }


        [ColumnAttribute(Name = "EmitenteTelefone", Header = "EmitenteTelefone", IsNullable = true)]
        public string EmitenteTelefone { get; set; }

        [ColumnAttribute(Name = "EmitenteRgIe", Header = "EmitenteRgIe", IsNullable = true)]
        public string EmitenteRgIe { get; set; }

        [ColumnAttribute(Name = "EmitenteInscricaoMunicipal", Header = "EmitenteInscricaoMunicipal", IsNullable = true)]
        public string EmitenteInscricaoMunicipal { get; set; }

        [ColumnAttribute(Name = "EmitenteInscricaoEstaduaSubstitutoTributario", Header = "EmitenteInscricaoEstaduaSubstitutoTributario", IsNullable = true)]
        public string EmitenteInscricaoEstaduaSubstitutoTributario { get; set; }

        [ColumnAttribute(Name = "EmitenteCNAE", Header = "EmitenteCNAE", IsNullable = true)]
        public string EmitenteCNAE { get; set; }

        [ColumnAttribute(Name = "EmitenteRegimeFiscal", Header = "EmitenteRegimeFiscal", IsNullable = true)]
        public string EmitenteRegimeFiscal { get; set; }

        #endregion Dados do emitente

        #region Impostos - Retenções - Deducoes

        /// <summary>
        /// The totals are plain stored columns; TotalNotaValor is not computed in this class from
        /// the product, tax, expense or discount values.
        /// </summary>
        [ColumnAttribute(Name = "BaseCalculoIssqnValor", Header = "BaseCalculoIssqnValor", IsNullable = true)]
        public decimal BaseCalculoIssqnValor { get; set; }

        [ColumnAttribute(Name = "IssqnValor", Header = "IssqnValor", IsNullable = true)]
        public decimal IssqnValor { get; set; }

        [ColumnAttribute(Name = "TotalProdutosValor", Header = "TotalProdutosValor", IsNullable = true)]
        public decimal TotalProdutosValor { get; set; }

        [ColumnAttribute(Name = "OutrasDespesasValor", Header = "OutrasDespesasValor", IsNullable = true)]
        public decimal OutrasDespesasValor { get; set; }

        [ColumnAttribute(Name = "PisValor", Header = "PisValor", IsNullable = true)]
        public decimal PisValor { get; set; }

        [ColumnAttribute(Name = "CofinsValor", Header = "CofinsValor", IsNullable = true)]
        public decimal CofinsValor { get; set; }

        [ColumnAttribute(Name = "TotalNotaValor", Header = "TotalNotaValor", IsNullable = true)]
        public decimal TotalNotaValor { get; set; }

        #endregion Impostos - Retenções - Deducoes

        [ColumnAttribute(Name = "DescontoValor", Header = "DescontoValor", IsNullable = true)]
        public decimal DescontoValor { get; set; }

        [ColumnAttribute(Name = "Pedido", Header = "Pedido", IsNullable = true)]
        public double Pedido { get; set; }

        /// <summary>
        /// SubQueryFuncName must match the method name PrimeiroAnexoQuery exactly, since that
        /// string is the only link between this property and its query; renaming the method without
        /// updating the string breaks the link.
        /// </summary>
        [ColumnAttribute(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Builds the correlated subquery for PrimeiroAnexo. fatherQuery is the enclosing query and
        /// accessPathReference is the path inside it to this invoice. For example, with
        /// accessPathReference "Nota", the subquery compares against Nota.Operacao.Empresa.Id and
        /// Nota.Operacao.Id.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // A new ArquivoOperacaoVO is the subquery's source, and the lambdas below name
                // columns through its member paths.
                var arquivoOperacao = new ArquivoOperacaoVO();
                // The selected value is arquivoOperacao.Operacao.Id, passed through Max(1), and
                // that is the value the subquery returns.
                var query = QueryCommand.OfSub(arquivoOperacao)
                            .Select
                            (
                                () => arquivoOperacao.Operacao.Id
                            ).Max(1);

                // Two conditions correlate the subquery with the outer row, one on the company Id
                // and one on the operation Id. Each is compared with the outer query's value at
                // accessPathReference plus the matching suffix.
                var ret = query.Where
                (
                    DetachedCriteria.New
                    (
                        () => query.EqProperty(arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference + ".Operacao.Empresa.Id"),
                        () => query.EqProperty(arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference + ".Operacao.Id")
                    )
                );

                return ret;
            }
            catch
            {
                // The bare throw rethrows the caught exception with its original stack trace, so
                // callers see query-building failures exactly as they were raised.
                throw;
            }
        }
    }
}
