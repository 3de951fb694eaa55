/*
 * Maps a service invoice received from a supplier: a five-part key, the operation and CFOP it
 * belongs to, dates, state, issuer details held as text, tax bases and amounts, and an order
 * number. PrimeiroAnexo is marked as computed and is filled through the subquery that
 * PrimeiroAnexoQuery builds over ArquivoOperacaoVO rows, correlated with the note's operation and
 * company through the outer query passed in. The money fields are set independently; no total is
 * derived inside the class.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Linq;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Fornecedor {

    [Table(Name = "TbOpr_NotaFiscalServicoFornecedor", Description = "Tabela de Notas Fiscais de Serviço")]
    public class NotaFiscalServicoFornecedorVO : PelnoDexPersistableEntity {

        #region [ Propriedades ]

        /// <summary>
        /// Number, person, model, series and company together form the key, so the same note number
        /// may repeat across suppliers, models, series or companies.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Numero", Header = "Número", Description = "Número da Nota")]
        public double Numero { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cNotaFiscalModelo", ForeignKey = "cNotaFiscalModelo", Description = "Código do Modelo")]
        public NotaFiscalModeloVO Modelo { get; set; }

        [CompositeKeyPart]
        [Column(Name = "Serie", Header = "Série", Description = "Série da Nota")]
        public string Serie { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// The operation link accepts null; it is also the link PrimeiroAnexoQuery correlates on.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [Column(Name = "DataEmissao", Header = "DataEmissao")]
        public DateTime DataEmissao { get; set; }

        [Column(Name = "DataLancamento", Header = "DataLancamento")]
        public DateTime DataLancamento { get; set; }

        [Column(Name = "Estado", Header = "Estado NFe", Default = 0)]
        public NotaFiscalServicoFornecedorEstado Estado { get; set; }

        [Column(Name = "EstadoDescricao", Header = "Descrição do Estado NFe", IsNullable = true)]
        public string EstadoDescricao { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações da Release", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }

        /// <summary>
        /// The column is named cEmitentePessoa because the class already maps cPessoa for the
        /// Pessoa key part, while ForeignKey keeps cPessoa.
        /// </summary>
        [BelongsTo(Name = "cEmitentePessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public PessoaVO EmitentePessoa { get; set; }

        /// <summary>
        /// The issuer fields from here on are nullable text with no Length, held apart from the
        /// EmitentePessoa link, so nothing in this class keeps them in step with that person.
        /// </summary>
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
        /// Each amount defaults to 0 and is set on its own; nothing here checks that TotalNotaValor
        /// agrees with products, expenses, taxes and discount.
        /// </summary>
        [Column(Name = "BaseCalculoIssqnValor", Header = "BaseCalculoIssqnValor", Default = 0)]
        public decimal BaseCalculoIssqnValor { get; set; }

        [Column(Name = "IssqnValor", Header = "IssqnValor", Default = 0)]
        public decimal IssqnValor { get; set; }

        [Column(Name = "TotalProdutosValor", Header = "TotalProdutosValor", Default = 0)]
        public decimal TotalProdutosValor { get; set; }

        [Column(Name = "OutrasDespesasValor", Header = "OutrasDespesasValor", Default = 0)]
        public decimal OutrasDespesasValor { get; set; }

        [Column(Name = "BaseCalculoPisValor", Header = "BaseCalculoPisValor", Default = 0)]
        public decimal BaseCalculoPisValor { get; set; }

        [Column(Name = "PisValor", Header = "PisValor", Default = 0)]
        public decimal PisValor { get; set; }

        [Column(Name = "BaseCalculoCofinsValor", Header = "BaseCalculoCofinsValor", Default = 0)]
        public decimal BaseCalculoCofinsValor { get; set; }

        [Column(Name = "CofinsValor", Header = "CofinsValor", Default = 0)]
        public decimal CofinsValor { get; set; }

        [Column(Name = "TotalNotaValor", Header = "TotalNotaValor", Default = 0)]
        public decimal TotalNotaValor { get; set; }

        [Column(Name = "DescontoValor", Header = "DescontoValor", Default = 0)]
        public decimal DescontoValor { get; set; }

        /// <summary>
        /// Pedido is a non-nullable double, so a new instance holds 0 until an order number is
        /// assigned.
        /// </summary>
        [Column(Name = "Pedido", Header = "Pedido", IsNullable = true)]
        public double Pedido { get; set; }

        /// <summary>
        /// SubQueryFuncName names the method below by string, so renaming PrimeiroAnexoQuery means
        /// changing this value too; the nullable type leaves room for a note with no matching row.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Builds a correlated subquery selecting the operation Id from ArquivoOperacaoVO rows;
        /// fatherQuery and accessPathReference identify the outer note query so the criteria can
        /// reach its columns. Example: for a note whose operation has Id 42 in company 7, a row
        /// meeting both criteria has Operacao.Id 42 and Empresa.Id 7, so the selected value is 42.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference) {
            try {

                // These unfilled instances serve only as templates so the lambdas below can name
                // property paths on the attachment side and the note side.
                var arquivoOperacao = new ArquivoOperacaoVO();
                var notaFiscal = new NotaFiscalServicoFornecedorVO();

                var query = QueryCommand
                  .OfSub(arquivoOperacao)
                  .Select(()=> arquivoOperacao.Operacao.Id)
                  .Max(1);

                // The first criterion matches the company of the row's operation with the outer
                // note's company, the second matches the operation Ids, both resolved through the
                // outer query.
                return query
                .Where(DetachedCriteria.New(
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Empresa.Id),
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Id)));
            }
            catch {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }

        #endregion
    }
}
