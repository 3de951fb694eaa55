/*
 * Maps one installment of a payable financial document onto the TbFin_DocumentoParcelaPagar table
 * through attribute metadata. Column properties hold the amounts, dates and flags, and BelongsTo
 * properties link the company, cost centre, status, payment and operation records. It also
 * implements IRegistroFinanceiro, computing apportionment eligibility and the reported amount from
 * its own fields. Three columns are not stored but filled by correlated subqueries. Their
 * attributes find the Query methods at the bottom through nameof, and each method builds a
 * subquery over another entity and ties it to the outer query through fatherQuery and
 * accessPathReference.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using System;
using System.Data;
using System.Linq;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar
{
    /// <summary>
    /// Each NamedIndex declares a single-field index whose Fields value must match a property name
    /// below, so renaming one of those properties means updating its index entry too.
    /// </summary>
    [NamedIndex(Name = "IDX_DataVencimento_CUSTOM_INDEX", Fields = "DataVencimento")]
    [NamedIndex(Name = "IDX_DataEmissao_CUSTOM_INDEX", Fields = "DataEmissao")]
    [NamedIndex(Name = "IDX_DataPagamento_CUSTOM_INDEX", Fields = "DataPagamento")]
    [NamedIndex(Name = "IDX_Referencia_CUSTOM_INDEX", Fields = "Referencia")]
    [NamedIndex(Name = "IDX_NumeroDocumento_CUSTOM_INDEX", Fields = "NumeroDocumento")]
    [NamedIndex(Name = "IDX_Parcela_CUSTOM_INDEX", Fields = "Parcela")]
    [NamedIndex(Name = "IDX_Tipo_CUSTOM_INDEX", Fields = "Tipo")]
    [Table(Name = "TbFin_DocumentoParcelaPagar", Description = "Tabela de Parcelas de Documento Financeiro")]
    public class DocumentoParcelaPagarVO : PelnoDexPersistableEntity, IRegistroFinanceiro
    {
        #region Propriedades Default

        /// <summary>
        /// The setter is protected, so outside code cannot assign the key; it is nullable, leaving
        /// room for an instance with no key value.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cDocumentoParcelaPagar", Header = "Código", Description = "Código da Parcela do Documento")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cRegistroFinanceiro", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiro { get; set; }

        /// <summary>
        /// This shares the ForeignKey cRegistroFinanceiro with RegistroFinanceiro and differs only
        /// by Name, which matches the pattern here of Name as this table's column and ForeignKey as
        /// the referenced key.
        /// </summary>
        [BelongsTo(Name = "cRegistroFinanceiroOrigem", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiroOrigem { get; set; }

        #endregion

        #region Interface

        /// <summary>
        /// True only when the situation's Id equals 1, so Situacao must be set before this is read,
        /// because its Id is dereferenced directly and the relation is declared Lazy.
        /// </summary>
        public bool IsRateavel => (Situacao.Id == 1);

        public string Titulo => "Contas à Pagar";

        public string MensagemIsNotRateavel => "Só é possível ratear parcelas abertas.";

        /// <summary>
        /// Reports the full capital, not the remaining or liquidated amount; a parcel with capital
        /// 500 and 200 liquidated still reports 500.
        /// </summary>
        public decimal Valor => ValorCapitalTotal;

        #endregion

        /// <summary>
        /// Lazy marks this relation for deferred loading, as with CentroCusto and Situacao below.
        /// </summary>
        [BelongsTo(Name = "cDocumentoContratoPagar", ForeignKey = "cDocumentoContratoPagar", Description = "Código do Documento", 
            Lazy = true)]
        public DocumentoContratoPagarVO DocumentoContratoPagar { get; set; }

        /// <summary>
        /// DocumentoPagamentoRefaturacao, DocumentoPagamentoOrigem and DocumentoPagamento all
        /// reference cDocumentoPagamento and are told apart only by their Name columns, so keep
        /// those names distinct.
        /// </summary>
        [BelongsTo(Name = "cDocumentoPagamentoRefaturacao", ForeignKey = "cDocumentoPagamento", Description = "Código da Operação",
            IsNullable = true)]
        public DocumentoPagamentoVO DocumentoPagamentoRefaturacao { get; set; }

        [Column(Name = "Parcela", Header = "Parcela", Description = "Parcela do Documento")]
        public int Parcela { get; set; }

        /// <summary>
        /// Each amount and percentage is its own stored column; this class derives none from
        /// another, so code that changes one value must keep the related ones consistent itself.
        /// </summary>
        [Column(Name = "ValorCapitalTotal", Header = "Capital (R$)", Description = "Valor Capital Total da Parcela do Documento")]
        public decimal ValorCapitalTotal { get; set; }

        [Column(Name = "ValorLiquidado", Header = "Liquidado (R$)", Description = "Valor Liquidado da Parcela do Documento")]
        public decimal ValorLiquidado { get; set; }

        [Column(Name = "ValorRestante", Header = "Restante (R$)", Description = "Valor Restante da Parcela do Documento")]
        public decimal ValorRestante { get; set; }

        [Column(Name = "ValorTotalDesconto", Header = "Desconto (R$)", Description = "Valor Total do Desconto da Parcela do Documento")]
        public decimal ValorTotalDesconto { get; set; }

        [Column(Name = "PercentualTotalDesconto", Header = "Desconto (%)", Description = "Percentual Total do Desconto da Parcela do Documento")]
        public decimal PercentualTotalDesconto { get; set; }

        [Column(Name = "ValorTotalJuros", Header = "Juros (R$)", Description = "Valor do Juros da Parcela do Documento")]
        public decimal ValorTotalJuros { get; set; }

        [Column(Name = "PercentualTotalJuros", Header = "Juros (%)", Description = "Percentual do Juros da Parcela do Documento")]
        public decimal PercentualTotalJuros { get; set; }

        /// <summary>
        /// Precision 15 with Scale 5 allows ten integer digits and five decimals, so a daily rate
        /// such as 0.03333 is kept exactly while a sixth decimal would not fit.
        /// </summary>
        [Column(Name = "PercentualJurosDiario", Header = "Juros Diário (%)", Description = "Percentual de Juros Diário da Parcela do Documento", Precision = 15, Scale = 5)]
        public decimal PercentualJurosDiario { get; set; }

        /// <summary>
        /// DbType.Date stores only the date part here, which is why the time of issue lives
        /// separately in HoraEmissao.
        /// </summary>
        [Column(Name = "DataEmissao", Header = "Data Emissão", Description = "Data de Emissão da Parcela do Documento", DbType = DbType.Date)]
        public DateTime DataEmissao { get; set; }

        [Column(Name = "HoraEmissao", Header = "Hora Emissão", Description = "Hora de Emissão da Parcela do Documento")]
        public TimeSpan HoraEmissao { get; set; }

        [Column(Name = "DataVencimento", Header = "Data Vencimento", Description = "Data do Vencimento da Parcela do Documento")]
        public DateTime DataVencimento { get; set; }

        [Column(Name = "HoraVencimento", Header = "Hora Vencimento", Description = "Hora do Vencimento da Parcela do Documento")]
        public TimeSpan HoraVencimento { get; set; }

        /// <summary>
        /// Null payment date and time fit an installment that has not been paid, and the same holds
        /// for the cancellation pair below.
        /// </summary>
        [Column(Name = "DataPagamento", Header = "Data Pagamento", Description = "Data do Pagamento da Parcela do Documento", IsNullable = true)]
        public DateTime? DataPagamento { get; set; }

        [Column(Name = "HoraPagamento", Header = "Hora Pagamento", Description = "Hora do Pagamento da Parcela do Documento", IsNullable = true)]
        public TimeSpan? HoraPagamento { get; set; }

        /// <summary>
        /// Shares the cOperacao key with OperacaoGeradora but maps a different type through its own
        /// Name, cOperacaoCancelamento.
        /// </summary>
        [BelongsTo(Name = "cOperacaoCancelamento", ForeignKey = "cOperacao", Description = "Código da Operação de Cancelamento",
            IsNullable = true)]
        public ContaPagarCancelamentoVO OperacaoCancelamento { get; set; }

        [Column(Name = "DataCancelamento", Header = "Data Cancelamento", Description = "Data do Cancelamento da Parcela do Documento", IsNullable = true)]
        public DateTime? DataCancelamento { get; set; }

        [Column(Name = "HoraCancelamento", Header = "Hora Cancelamento", Description = "Hora do Cancelamento da Parcela do Documento", IsNullable = true)]
        public TimeSpan? HoraCancelamento { get; set; }


        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", Description = "Código do Centro de Custo", IsNullable = false,
            Lazy = true)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }


        /// <summary>
        /// Read by IsRateavel, so a parcel loaded without this relation cannot answer that check.
        /// </summary>
        [BelongsTo(Name = "cDocumentoSituacao", ForeignKey = "cDocumentoSituacao", Description = "Situação do Documento", Lazy = true)]
        public DocumentoSituacaoVO Situacao { get; set; }

        [Column(Name = "Tipo", Header = "Tipo", Description = "Tipo da Parcela do Documento")]
        public DocumentoTipoEnum Tipo { get; set; }

        [Column(Name = "Refaturada", Header = "Refaturada", Description = "Parcela do Documento é Refaturada?", Default = false)]
        public int Refaturada { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Nr. Doc.", Description = "Número do Documento", IsNullable = true)]
        public string NumeroDocumento { get; set; }


        [Column(Name = "Referencia", Header = "Referência", Description = "Referência da Parcela do Documento", IsNullable = true)]
        public string Referencia { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações da Parcela do Documento", Length = 3500, IsNullable = true)]
        public string Observacoes { get; set; }

        [BelongsTo(Name = "cOperacaoPagamento", ForeignKey = "cOperacaoPagamento", Description = "Código da Operação de Pagamento")]
        public OperacaoPagamentoVO OperacaoPagamento { get; set; }

        [BelongsTo(Name = "cOperacaoGeradora", ForeignKey = "cOperacao", Description = "Código que Gerou a Parcela")]
        public OperacaoVO OperacaoGeradora { get; set; }

        [BelongsTo(Name = "cDocumentoPagamentoOrigem", ForeignKey = "cDocumentoPagamento", Description = "Código da Operação de Pagamento Origem",
            IsNullable = true)]
        public DocumentoPagamentoVO DocumentoPagamentoOrigem { get; set; }

        /// <summary>
        /// Not a stored value: IsSubQuery with SubQueryFuncName points at PrimeiroAnexoQuery, and
        /// nameof keeps that link valid if the method is renamed.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true,
            IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }

        [BelongsTo(Name = "cDocumentoPagamento", ForeignKey = "cDocumentoPagamento", Description = "Código da Operação", IsNullable = true)]
        public DocumentoPagamentoVO DocumentoPagamento { get; set; }

        /// <summary>
        /// Filled by NotaFiscalFornecedorNumeroQuery; double? lets it stay empty when the subquery
        /// finds no supplier invoice.
        /// </summary>
        [Column(Name = "NotaFiscalFornecedorNumero", Header = "Nota Fiscal Fonecedor", IsNullable = true, IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(NotaFiscalFornecedorNumeroQuery))]
        public double? NotaFiscalFornecedorNumero { get; set; }

        [Column(Name = "IsRenegociacao", Header = "Renegociação?", Default = false)]
        public bool IsRenegociacao { get; set; }

        [Column(Name = "IsRenegociada", Header = "Renegociada?", Default = false)]
        public bool IsRenegociada { get; set; }

        [Column(Name = "IsAgendada", Header = "Agendada?", Default = false)]
        public bool IsAgendada { get; set; }

        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Header = "Usuário alteração", Description = "Usuário da última alteração", IsNullable = true)]
        public UsuarioVO UsuarioAlteracao { get; set; }


        [Column(Name = "DataHoraAlteracao", Header = "Data/Hora alteração", Description = "Data e Hora da última alteração", IsOnlyDatePart = false,
            IsNullable = true)]
        public DateTime? DataHoraAlteracao { get; set; }

        /// <summary>
        /// Filled by PossuiRateioQuery, which selects an Id rather than a boolean, so callers test
        /// this for a value instead of reading a true or false flag.
        /// </summary>
        [Column(Name = "PossuiRateio", Header = "Possui Rateio?", IsAppComputed = true,
            IsSubQuery = true, SubQueryFuncName = nameof(PossuiRateioQuery))]
        public double? PossuiRateio { get; set; }

        [BelongsTo(Name = "cFinanceiroPortador", ForeignKey = "cFinanceiroPortador", IsNullable = true)]
        public FinanceiroPortadorVO Portador { get; set; }

        #region Querys Dinâmicas

        /// <summary>
        /// Correlated subquery over CentroCustoRateioVO selecting its Id capped with Max(1),
        /// limited to apportionment rows whose financial record Id equals the outer parcel's
        /// RegistroFinanceiro Id.
        /// </summary>
        public QueryCommand PossuiRateioQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // These fresh instances are only used inside the lambdas to name property paths; no
            // other field of them is touched.
            var centroCustoRateio = new CentroCustoRateioVO();
            var documentoParcelaPagarVO = new DocumentoParcelaPagarVO();
            var query =
                QueryCommand
                    .OfSub(centroCustoRateio)
                    .Select(() => centroCustoRateio.Id)
                    .Max(1);

            // EqProperty pairs the inner path with the outer one resolved through fatherQuery and
            // accessPathReference, which is what ties this subquery to the current parcel row.
            return query.Where(DetachedCriteria
                .New(() => query.EqProperty(centroCustoRateio.RegistroFinanceiro, centroCustoRateio.RegistroFinanceiro.Id,
                    fatherQuery, accessPathReference, documentoParcelaPagarVO.RegistroFinanceiro.Id)));
        }

        /// <summary>
        /// Same signature as the other subquery builders, which the SubQueryFuncName wiring relies
        /// on: it takes the outer QueryCommand and access path and returns the subquery.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            var arquivoOperacao = new ArquivoOperacaoVO();
            var documentoParcelaPagarVO = new DocumentoParcelaPagarVO();
            var query =
                QueryCommand
                    .OfSub(arquivoOperacao)
                    .Select(() => arquivoOperacao.Operacao.Id)
                    .Max(1);

            // Compares both the company Id and the operation Id of the generating operation; since
            // the selected value is the operation Id itself, a match for operation 42 yields 42,
            // not a file key.
            return query.Where(DetachedCriteria.New(() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, documentoParcelaPagarVO.OperacaoGeradora.Empresa.Id),
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, documentoParcelaPagarVO.OperacaoGeradora.Id)));
        }

        /// <summary>
        /// Same correlation as PrimeiroAnexoQuery, but over NotaFiscalFornecedorVO, selecting the
        /// invoice Numero capped with Max(1).
        /// </summary>
        public QueryCommand NotaFiscalFornecedorNumeroQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            var notaFiscalFornecedorVO = new NotaFiscalFornecedorVO();
            var documentoParcelaPagarVO = new DocumentoParcelaPagarVO();
            var query =
                QueryCommand
                   .OfSub(notaFiscalFornecedorVO)
                   .Select(() => notaFiscalFornecedorVO.Numero)
                   .Max(1);

            // The company and operation comparisons both use the outer OperacaoGeradora, so an
            // invoice linked to another operation of the same company does not match.
            return query.Where(DetachedCriteria.New(() => query.EqProperty(notaFiscalFornecedorVO.Operacao, notaFiscalFornecedorVO.Operacao.Empresa.Id, fatherQuery, accessPathReference, documentoParcelaPagarVO.OperacaoGeradora.Empresa.Id),
                () => query.EqProperty(notaFiscalFornecedorVO.Operacao, notaFiscalFornecedorVO.Operacao.Id, fatherQuery, accessPathReference, documentoParcelaPagarVO.OperacaoGeradora.Id)));
        }

        #endregion
    }
}
