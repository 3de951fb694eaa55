/*
 * Maps a water invoice to TbOpr_NotaFiscalAgua. Five composite key parts identify the row: number,
 * person, model, series and company. Links tie the invoice to an optional operation, a CFOP and a
 * consumption code, and text columns keep a copy of the issuer's data next to the issuer link. The
 * totals for ICMS, PIS, COFINS, products, expenses, discount and the whole note are stored, not
 * computed. PrimeiroAnexo is filled through PrimeiroAnexoQuery, a subquery that finds attached
 * files by the note's operation.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua
{
    [Table(Name = "TbOpr_NotaFiscalAgua", Description = "Tabela de Notas Fiscais de Água")]
    public class NotaFiscalAguaVO : PelnoDexPersistableEntity
    {
        #region Properties

        /// <summary>
        /// This is the first key part. The number is a double, and product items point back to the
        /// note through this column.
        /// </summary>
        [CompositeKeyPart, Column(Name = "Numero", Header = "Número", Description = "Número da Nota")]
        public double Numero { get; set; }

        [CompositeKeyPart]
        [BelongsTo(
            Name = "cPessoa", ForeignKey = "cPessoa",
            Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Model and series also belong to the key, so the same number may repeat under another
        /// model, series, person or company.
        /// </summary>
        [CompositeKeyPart, BelongsTo(
            Name = "cNotaFiscalModelo", ForeignKey = "cNotaFiscalModelo",
            Description = "Código do Modelo")]
        public NotaFiscalModeloVO Modelo { get; set; }

        [CompositeKeyPart]
        [Column(Name = "Serie", Header = "Série", Description = "Série da Nota")]
        public string Serie { get; set; }

        [CompositeKeyPart]
        [BelongsTo(
            Name = "cEmpresa", ForeignKey = "cEmpresa",
            Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Optional link. PrimeiroAnexoQuery matches attachments through this operation's company
        /// and code.
        /// </summary>
        [BelongsTo(
            Name = "cOperacao", ForeignKey = "cOperacao",
            Description = "Código da Operação",
            IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(
            Name = "cCfop", ForeignKey = "cCfop",
            Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [BelongsTo(
            Name = "cCodigoConsumoAgua", ForeignKey = "cCodigoConsumoAgua",
            Description = "Código do Consumo",
            IsNullable = true)]
        public CodigoConsumoAguaVO CodigoConsumoAgua { get; set; }

        [Column(Name = "DataEmissao", Header = "DataEmissao")]
        public DateTime DataEmissao { get; set; }

        [Column(Name = "DataLancamento", Header = "DataLancamento")]
        public DateTime DataLancamento { get; set; }

        /// <summary>
        /// The column default is Incompleta, and EstadoDescricao holds free text about the state.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado NFe", Default = NotaFiscalAguaEstado.Incompleta)]
        public NotaFiscalAguaEstado Estado { get; set; }

        [Column(Name = "EstadoDescricao", Header = "Descrição do Estado NFe", IsNullable = true)]
        public string EstadoDescricao { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações da Release", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }
        
        [Column(Name = "NumeroCliente", Header = "Número Cliente", Description = "Número Cliente", IsNullable = true)]
        public string NumeroCliente { get; set; }

        /// <summary>
        /// Column cEmitentePessoa holds the issuer person link, separate from the key's Pessoa. The
        /// Emitente text columns below are separate strings, so nothing in this type keeps them in
        /// step with the linked person.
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
        /// Note-level totals are plain stored columns, and this type does not sum them from its
        /// items.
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

        [Column(Name = "Pedido", Header = "Pedido", IsNullable = true)]
        public double Pedido { get; set; }

        /// <summary>
        /// This is not a stored value: it is marked as an app-computed subquery built by the method
        /// named in SubQueryFuncName.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        #endregion Properties

        #region SubQuery Methods

        /// <summary>
        /// Builds the correlated subquery behind PrimeiroAnexo. fatherQuery is the outer note
        /// query, and accessPathReference locates this note inside it, so attachment rows can be
        /// compared with the note's columns. The query selects the Operacao.Id of ArquivoOperacaoVO
        /// rows and applies Max(1) to that selection.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // Neither instance is saved. They only give the lambdas property paths to name,
                // one on the attachment side and one on the outer note side.
                var arquivoOperacao = new ArquivoOperacaoVO();
                var notaFiscalAgua = new NotaFiscalAguaVO();

                var query = QueryCommand
                    .OfSub(arquivoOperacao)
                    .Select(
                        () => arquivoOperacao.Operacao.Id
                    ).Max(1);

                // Two conditions tie an attachment to the note: its operation's company must equal
                // the note's Operacao.Empresa.Id, and its operation code must equal the note's
                // Operacao.Id. Example: a note with operation company 3, code 40 matches only
                // attachments of operation 3/40, so the selected value is 40 when any exist.
                var result = query.Where(
                    DetachedCriteria.New(
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id,
                                    fatherQuery, accessPathReference, notaFiscalAgua.Operacao.Empresa.Id),
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id,
                                    fatherQuery, accessPathReference, notaFiscalAgua.Operacao.Id)
                    )
                );

                return result;
            }
            catch
            {
                // The catch only rethrows, so any error raised while building the query reaches
                // the caller with its original stack trace.
                throw;
            }
        }

        #endregion SubQuery Methods
    }
}
