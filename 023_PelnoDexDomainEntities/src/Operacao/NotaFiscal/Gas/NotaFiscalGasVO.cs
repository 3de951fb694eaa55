/*
 * Maps a gas invoice to its table through a five-part composite key, links to an operation, a CFOP
 * and a consumption code, a text copy of the issuer's details, tax and total amounts, and a
 * computed attachment column. PrimeiroAnexo has no value of its own in the row. Its attributes
 * name PrimeiroAnexoQuery, which builds a correlated subquery over ArquivoOperacaoVO rows tied to
 * the invoice through its operation's company and id.
 */
using System;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Newtonsoft.Json;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas
{
    /// <summary>
    /// Nota Fiscal de Gás
    /// </summary>
    [Table(Name = "TbOpr_NotaFiscalGas", Description = "Tabela de Notas Fiscais de Gás")]
    public class NotaFiscalGasVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Numero, Pessoa, Modelo, Serie and Empresa together form the composite key, so two
        /// invoices can share a number when any of the other parts differs.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Numero", Header = "Número", Description = "Número da Nota")]
        public Double Numero { get; set; }
   
        [CompositeKeyPart]
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cNotaFiscalModelo", ForeignKey = "cNotaFiscalModelo", Description = "Código do Modelo")]
        public NotaFiscalModeloVO Modelo { get; set; }
    
        [CompositeKeyPart]
        [Column(Name = "Serie", Header = "Série", Description = "Série da Nota")]
        public String Serie { get; set; }
   

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Optional link, and PrimeiroAnexoQuery correlates on this operation's id and on its
        /// company's id, so an invoice without an operation gets no matching attachment row.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [BelongsTo(Name = "cCodigoConsumoGas", ForeignKey = "cCodigoConsumoGas", Description = "Código do Consumo", IsNullable = true)]
        public CodigoConsumoGasVO CodigoConsumoGas { get; set; }

        [Column(Name = "DataEmissao", Header = "DataEmissao")]
        public DateTime DataEmissao { get; set; }
        [Column(Name = "DataLancamento", Header = "DataLancamento")]
        public DateTime DataLancamento { get; set; }

        [Column(Name = "Estado", Header = "Estado NFe", Default = 0)]
        public NotaFiscalGasEstado Estado { get; set; }

        [Column(Name = "EstadoDescricao", Header = "Descrição do Estado NFe", IsNullable = true)]
        public String EstadoDescricao { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações da Release", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }

        [Column(Name = "NumeroCliente", Header = "Número Cliente", Description = "Número Cliente", IsNullable = true)]
        public string NumeroCliente { get; set; }

        #region Emitente
        /// <summary>
        /// Stored in cEmitentePessoa, a column separate from the cPessoa used by Pessoa, so the
        /// issuer link is held apart from the key person. The Emitente fields below keep the
        /// issuer's details as plain text columns.
        /// </summary>
        [BelongsTo(Name = "cEmitentePessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Destinatário", IsNullable = true)]
        public PessoaVO EmitentePessoa { get; set; }

        [Column(Name = "EmitenteNomeRazao", Header = "EmitenteNomeRazao" , IsNullable = true)]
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
        #endregion
        #region Totais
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
        public Decimal DescontoValor { get; set; }
        #endregion
        [Column(Name = "Pedido", Header = "Pedido", IsNullable = true)]
        public Double Pedido { get; set; }

        /// <summary>
        /// Marked as app-computed and as a subquery whose builder is the method named in
        /// SubQueryFuncName, so its value comes from PrimeiroAnexoQuery. It is nullable because the
        /// subquery can find no matching row.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public Double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Builds the subquery for PrimeiroAnexo. fatherQuery is the outer query over invoices, and
        /// accessPathReference is this invoice's path inside that query, which is prefixed to form
        /// the outer property paths.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // A fresh instance whose members the lambdas below refer to, to name the
                // ArquivoOperacaoVO properties being selected and compared.
                var arquivoOperacao = new ArquivoOperacaoVO();
                var notaFiscal = new NotaFiscalGasVO();

                // The selected value is the attachment row's Operacao.Id, which the second
                // condition below ties to the outer invoice's Operacao.Id. As a result, a match
                // yields the invoice's own operation id.
                var query = QueryCommand.OfSub(arquivoOperacao)
                    .Select(() => arquivoOperacao.Operacao.Id)
                    .Max(1);

                // Compares the attachment's operation company and operation id with the outer
                // row's values at the given path. For example, an accessPathReference of "nf"
                // gives the outer paths "nf.Operacao.Empresa.Id" and "nf.Operacao.Id".
                return query.Where(DetachedCriteria.New(
                        () => query.EqProperty(arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference + ".Operacao.Empresa.Id")
                    , () => query.EqProperty(arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference + ".Operacao.Id")));
            }
            catch
            {
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }
    }
}
