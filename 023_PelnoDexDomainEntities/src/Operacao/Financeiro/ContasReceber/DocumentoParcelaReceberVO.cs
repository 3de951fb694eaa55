/*
 * Maps one receivable installment to the TbFin_DocumentoParcelaReceber table through Veltatec
 * attributes: Column properties hold amounts, dates and flags, and BelongsTo properties link the
 * row to company, contract, operations, users and other tables. It also fills the
 * IRegistroFinanceiro members with fixed values or with values derived from the columns. Two
 * app-computed columns, PrimeiroAnexo and CodigoChequeSituacao, name their subquery builders by
 * nameof. Each builder returns a QueryCommand tied to the outer query through the fatherQuery and
 * accessPathReference arguments. AcrescimosTotais is a computed column whose value comes from a
 * SQL expression rather than from its setter.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.CentralCredito;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using System;
using System.Linq;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber
{
    /// <summary>
    /// The NamedIndex Fields values name table columns, not properties: "Credenciado" is the column
    /// Name of CodigoCredenciado, not the Credenciado relation. Renaming a column Name means
    /// updating the matching index here.
    /// </summary>
    [Table(Name = "TbFin_DocumentoParcelaReceber", Description = "Tabela de Parcelas de Documento Financeiro")] 
    [NamedIndex(Fields="DataVencimento", Name = "IDX_DataVencimento_CUSTOM_INDEX")]
    [NamedIndex(Fields="DataEmissao", Name = "IDX_DataEmissao_CUSTOM_INDEX")]
    [NamedIndex(Fields="DataRecebimento", Name = "IDX_DataRecebimento_CUSTOM_INDEX")]
    [NamedIndex(Fields="DataCancelamento", Name = "IDX_DataCancelamento_CUSTOM_INDEX")]
    [NamedIndex(Fields="Referencia", Name = "IDX_Referencia_CUSTOM_INDEX")]
    [NamedIndex(Fields="NumeroDocumento", Name = "IDX_NumeroDocumento_CUSTOM_INDEX")]
    [NamedIndex(Fields="Autorizacao", Name = "IDX_Autorizacao_CUSTOM_INDEX")]
    [NamedIndex(Fields="Credenciado", Name = "IDX_Credenciado_CUSTOM_INDEX")]
    [NamedIndex(Fields="Parcela", Name = "IDX_Parcela_CUSTOM_INDEX")]
    [NamedIndex(Fields="Tipo", Name = "IDX_Tipo_CUSTOM_INDEX")]
    public class DocumentoParcelaReceberVO : PelnoDexPersistableEntity, IRegistroFinanceiro
    {
        /// <summary>
        /// The setter is protected, so code outside this hierarchy cannot assign the key.
        /// IncrementalKey marks cDocumentoParcelaReceber as the incremented key column.
        /// </summary>
        [IncrementalKey]
        [Column(Name="cDocumentoParcelaReceber", Header="Código", Description="Código da Parcela do Documento")]
        public double? Id { get; protected set; }

        /// <summary>
        /// In each BelongsTo, Name is the column in this table and ForeignKey is the key column of
        /// the referenced table.
        /// </summary>
        [BelongsTo(Name="cEmpresa", ForeignKey="cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name="cRegistroFinanceiro", ForeignKey="cRegistroFinanceiro", IsNullable=true)]
        public RegistroFinanceiroVO RegistroFinanceiro { get; set; }

        /// <summary>
        /// IsRateavel is always true for this entity, so MensagemIsNotRateavel is left as an empty
        /// string.
        /// </summary>
        public bool IsRateavel => true;

        public string Titulo => $@"Contas à receber.";

        public string MensagemIsNotRateavel => string.Empty;

        /// <summary>
        /// Valor reports the full capital, not what is still open. With ValorCapitalTotal 100 and
        /// ValorLiquidado 40, Valor is still 100.
        /// </summary>
        public decimal Valor => this.ValorCapitalTotal;

        /// <summary>
        /// Lazy = true applies to this relation, and also to CentroCusto and Situacao further down.
        /// </summary>
        [BelongsTo(Name="cDocumentoContratoReceber", ForeignKey="cDocumentoContratoReceber", Description="Código do Documento", Lazy = true)]
        public DocumentoContratoReceberVO DocumentoContratoReceber { get; set; }

        /// <summary>
        /// Three relations point at DocumentoRecebimento: refaturação, origem and the plain
        /// DocumentoRecebimento. They share the ForeignKey cDocumentoRecebimento but use separate
        /// columns in this table.
        /// </summary>
        [BelongsTo(Name="cDocumentoRecebimentoRefaturacao", ForeignKey="cDocumentoRecebimento", Description="Código da Operação", IsNullable=true)]
        public DocumentoRecebimentoVO DocumentoRecebimentoRefaturacao { get; set; }

        [Column(Name="Parcela", Header="Parcela", Description="Parcela do Documento")]
        public int Parcela { get; set; }

        /// <summary>
        /// A single-column Index marks the column for indexing without a custom name, unlike the
        /// class-level NamedIndex entries.
        /// </summary>
        [Index]
        [Column(Name="ValorCapitalTotal", Header="Capital (R$)", Description="Valor Capital Total da Parcela do Documento")]
        public decimal ValorCapitalTotal { get; set; }

        [Index]
        [Column(Name="ValorLiquidado", Header="Liquidado (R$)", Description="Valor Liquidado da Parcela do Documento")]
        public decimal ValorLiquidado { get; set; }

        /// <summary>
        /// ValorRestante is stored as its own column; this class does not derive it from capital,
        /// liquidated, discount or interest values.
        /// </summary>
        [Column(Name="ValorRestante", Header="Restante (R$)", Description="Valor Restante da Parcela do Documento")]
        public decimal ValorRestante { get; set; }

        [Column(Name="ValorTotalDesconto", Header="Desconto (R$)", Description="Valor Total do Desconto da Parcela do Documento")]
        public decimal ValorTotalDesconto { get; set; }

        /// <summary>
        /// Each discount, interest and fine has both a value (R$) and a percentage column, and
        /// nothing in this class converts one into the other.
        /// </summary>
        [Column(Name="PercentualTotalDesconto", Header="Desconto (%)", Description="Percentual Total do Desconto da Parcela do Documento")]
        public decimal PercentualTotalDesconto { get; set; }

        [Column(Name="ValorTotalJuros", Header="Juros (R$)", Description="Valor do Juros da Parcela do Documento")]
        public decimal ValorTotalJuros { get; set; }

        [Column(Name="PercentualTotalJuros", Header="Juros (%)", Description="Percentual do Juros da Parcela do Documento")]
        public decimal PercentualTotalJuros { get; set; }

        [Column(Name="PercentualJurosDiario", Header="Juros Diário (%)", Description="Percentual de Juros Diário da Parcela do Documento")]
        public decimal PercentualJurosDiario { get; set; }

        /// <summary>
        /// The multa columns declare Default = 0, while the desconto and juros columns above
        /// declare no default.
        /// </summary>
        [Column(Name="ValorTotalMulta", Header="Multa (R$)", Description="Valor da Multa da Parcela do Documento", Default = 0)]
        public decimal ValorTotalMulta { get; set; }

        [Column(Name="PercentualTotalMulta", Header="Multa (%)", Description="Percentual da Multa da Parcela do Documento", Default = 0)]
        public decimal PercentualTotalMulta { get; set; }

        [Column(Name="DataEmissao", Header="Data Emissão", Description="Data de Emissão da Parcela do Documento")]
        public DateTime DataEmissao { get; set; }

        [Column(Name="HoraEmissao", Header="Hora Emissão", Description="Hora de Emissão da Parcela do Documento")]
        public TimeSpan HoraEmissao { get; set; }

        [Column(Name="DataVencimento", Header="Data Vencimento", Description="Data do Vencimento da Parcela do Documento")]
        public DateTime DataVencimento { get; set; }

        [Column(Name="HoraVencimento", Header="Hora Vencimento", Description="Hora do Vencimento da Parcela do Documento")]
        public TimeSpan HoraVencimento { get; set; }

        /// <summary>
        /// The receipt pair is nullable, so an installment can exist without a receipt date.
        /// </summary>
        [Column(Name="DataRecebimento", Header="Data Recebimento", Description="Data do Recebimento da Parcela do Documento", IsNullable=true)]
        public DateTime? DataRecebimento { get; set; }

        [Column(Name="HoraRecebimento", Header="Hora Recebimento", Description="Hora do Recebimento da Parcela do Documento", IsNullable=true)]
        public TimeSpan? HoraRecebimento { get; set; }

        [Column(Name="DataCancelamento", Header="Data Cancelamento", Description="Data do Cancelamento da Parcela do Documento", IsNullable=true)]
        public DateTime? DataCancelamento { get; set; }

        [Column(Name="HoraCancelamento", Header="Hora Cancelamento", Description="Hora do Cancelamento da Parcela do Documento", IsNullable=true)]
        public TimeSpan? HoraCancelamento { get; set; }

        /// <summary>
        /// This relation and OperacaoGeradora both use the ForeignKey cOperacao but are stored in
        /// different columns and typed differently.
        /// </summary>
        [BelongsTo(Name="cOperacaoCancelamento", ForeignKey="cOperacao", Description="Código da Operação de Cancelamento", IsNullable=true)]
        public ContaReceberCancelamentoVO OperacaoCancelamento { get; set; }

        /// <summary>
        /// IsNullable=false is stated explicitly here, so the cost-center link is declared as
        /// required.
        /// </summary>
        [BelongsTo(Name="cCentroCusto", ForeignKey="cCentroCusto", Description="Código do Centro de Custo", IsNullable=false, Lazy = true)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        [BelongsTo(Name="cDocumentoSituacao", ForeignKey="cDocumentoSituacao", Description="Situação do Documento", Lazy = true)]
        public DocumentoSituacaoVO Situacao { get; set; }

        [Column(Name="Tipo", Header="Tipo", Description="Tipo da Parcela do Documento")]
        public DocumentoTipoEnum Tipo { get; set; }

        /// <summary>
        /// Refaturada is an int flag with Default 0 rather than a bool, and it is indexed like the
        /// renegotiation flags.
        /// </summary>
        [Index]
        [Column(Name="Refaturada", Header="Refaturada", Description="Parcela do Documento é Refaturada?", Default = 0)]
        public int Refaturada { get; set; }

        [Column(Name="NumeroDocumento", Header="Nr. Doc.", Description="Número do Documento", IsNullable=false)]
        public string NumeroDocumento { get; set; }

        [Column(Name="Referencia", Header="Referência", Description="Referência da Parcela do Documento", IsNullable=true)]
        public string Referencia { get; set; }

        [Column(Name="Observacoes", Header="Observações", Description="Observações da Parcela do Documento", Length=5000, IsNullable=true)]
        public string Observacoes { get; set; }

        /// <summary>
        /// Autorizacao and CodigoCredenciado are plain nullable numbers. CodigoCredenciado is
        /// separate from the Credenciado relation, which uses the cCredenciado column.
        /// </summary>
        [Column(Name="Autorizacao", Header="Autorização", Description="Autorização", IsNullable=true)]
        public double? Autorizacao { get; set; }

        [Column(Name="Credenciado", Header="Credênciado", Description="Credênciado", IsNullable=true)]
        public double? CodigoCredenciado { get; set; }

        [BelongsTo(Name="cOperacaoRecebimento", ForeignKey="cOperacaoRecebimento", Description="Código da Forma de Pagamento")]
        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }

        [BelongsTo(Name="cOperacaoGeradora", ForeignKey="cOperacao", Description="Código que Gerou a Parcela")]
        public OperacaoVO OperacaoGeradora { get; set; }

        [BelongsTo(Name="cDocumentoRecebimentoOrigem", ForeignKey="cDocumentoRecebimento", Description="Código da Operação de Recebimento Origem", IsNullable=true)]
        public DocumentoRecebimentoVO DocumentoRecebimentoOrigem { get; set; }

        [BelongsTo(Name="cCredenciado", ForeignKey="cCredenciado", Description="Credenciado vinculado a geração do documento", IsNullable=true)]
        public CredenciadoVO Credenciado { get; set; }

        [BelongsTo(Name="cRegistradoraMovimentacaoDocumento", ForeignKey="cRegistradoraMovimentacaoDocumento", IsNullable=true)]
        public RegistradoraMovimentacaoDocumentoVO RegistradoraMovimentacaoDocumento { get; set; }
        /// <summary>
        /// Several user relations (last change, SPC inclusion, SPC removal, forecast) all reference
        /// the cUsuario key, each through its own column.
        /// </summary>
        [BelongsTo(Name="cUsuarioUltimaAlteracao", ForeignKey="cUsuario", IsNullable=true)]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }
        [Column(Name="DataUltimaAlteracao", Header="Data Última Alteração", IsNullable=true)]
        public DateTime? DataUltimaAlteracao { get; set; }
        [Column(Name="HoraUltimaAlteracao", Header="Hora Última Alteração", IsNullable=true)]
        public TimeSpan? HoraUltimaAlteracao { get; set; }

        /// <summary>
        /// The SPC flag is indexed and defaults to false. The related SPC dates set
        /// IsOnlyDatePart=false, so they are not reduced to the date alone, unlike the Data/Hora
        /// pairs above.
        /// </summary>
        [Index]
        [Column(Name="IsSPC", Header="SPC?", Default=false)]
        public bool IsSPC { get; set; }

        [Column(Name="DataInclusaoSPC", Header="Data SPC", IsOnlyDatePart=false, IsNullable=true)]
        public DateTime? DataInclusaoSPC { get; set; }
        
        [Column(Name="DataLogSPC", Header="Data Log SPC", IsOnlyDatePart=false, IsNullable=true)]
        public DateTime? DataLogSPC { get; set; }

        [BelongsTo(Name="cUsuarioInclusaoSPC", ForeignKey="cUsuario", IsNullable=true)]
        public UsuarioVO UsuarioInclusaoSPC { get; set; }

        [Column(Name="DataBaixaSPC", Header="Data Baixa SPC", IsOnlyDatePart=false, IsNullable=true)]
        public DateTime? DataBaixaSPC { get; set; }

        [BelongsTo(Name="cUsuarioBaixaSPC", ForeignKey="cUsuario", IsNullable=true)]
        public UsuarioVO UsuarioBaixaSPC { get; set; }
        
        /// <summary>
        /// The forecast date, its log date and the forecasting user form one group, mirroring the
        /// SPC group above.
        /// </summary>
        [Column(Name="DataPrevisao", Header="Previsão", IsOnlyDatePart=false, IsNullable=true)]
        public DateTime? DataPrevisao { get; set; }
        
        [Column(Name="DataPrevisaoLog", Header="Previsão Log", IsOnlyDatePart=false, IsNullable=true)]
        public DateTime? DataPrevisaoLog { get; set; }
        
        [BelongsTo(Name="cUsuarioPrevisao", ForeignKey="cUsuario", IsNullable=true)]
        public UsuarioVO UsuarioPrevisao { get; set; }
        
        /// <summary>
        /// PrimeiroAnexo is app-computed from a subquery. SubQueryFuncName uses nameof, so renaming
        /// PrimeiroAnexoQuery keeps the link to the column.
        /// </summary>
        [Column(Name="PrimeiroAnexo", Header="Primeiro Anexo", IsAppComputed=true, IsSubQuery=true, SubQueryFuncName=nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }
        /// <summary>
        /// The subquery reads ArquivoOperacaoVO rows whose operation matches this installment's
        /// OperacaoGeradora on both company Id and operation Id. It selects that operation's Id
        /// with Max(1), so the column holds the generating operation's Id, not a file Id.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // Both new instances serve only to name property paths inside the lambdas; they are
            // never filled or saved.
            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
            DocumentoParcelaReceberVO documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
            QueryCommand query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);

            // The two EqProperty comparisons go into one DetachedCriteria. Each compares a path on
            // ArquivoOperacaoVO with the matching path on the outer row, located through
            // fatherQuery and accessPathReference.
            QueryCommand queryBack = query.Where(
                DetachedCriteria.New(
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, documentoParcelaReceberVO.OperacaoGeradora.Empresa.Id),
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, documentoParcelaReceberVO.OperacaoGeradora.Id)
                )
            );
            
            return queryBack;
        }

        [BelongsTo(Name = "cDocumentoRecebimento", ForeignKey="cDocumentoRecebimento", Description="Código da Operação", IsNullable=true)]
        public DocumentoRecebimentoVO DocumentoRecebimento { get; set; }
        
        /// <summary>
        /// The value comes from the SQL expression ValorTotalJuros + ValorTotalMulta. For example,
        /// interest 5.00 and fine 2.00 give 7.00.
        /// </summary>
        [Column(Name="AcrescimosTotais", Header="Acréscimos Totais (R$)", IsComputed = true, Computed = @"(ValorTotalJuros + ValorTotalMulta)")]
        public decimal AcrescimosTotais { get; set; }

        /// <summary>
        /// IsRenegociacao and IsRenegociada are separate indexed flags defaulting to false; per
        /// their descriptions, one marks the original installment and the other the new
        /// installment.
        /// </summary>
        [Index]
        [Column(Name="IsRenegociacao", Header="Renegociação?", Description="Parcela Renegociada e finalizada", Default = false)]
        public bool IsRenegociacao { get; set; }

        [Index]
        [Column(Name="IsRenegociada", Header="Renegociada?", Description="Nova Parcela Gerada pela Negociacao", Default = false)]
        public bool IsRenegociada { get; set; }
        
        /// <summary>
        /// CodigoChequeSituacao is filled by CodigoChequeSituacaoQuery, linked by nameof like
        /// PrimeiroAnexo.
        /// </summary>
        [Column(Name="CodigoChequeSituacao", Header="Contém Situação", IsAppComputed=true, IsSubQuery=true, SubQueryFuncName=nameof(CodigoChequeSituacaoQuery))]
        public double? CodigoChequeSituacao { get; set; }
        /// <summary>
        /// The subquery selects ChequeTipoSituacao.Id, with Max(1), from ChequeSituacaoVO rows
        /// whose cheque installment points back to this installment's Id. It correlates to the
        /// outer row through the same fatherQuery/accessPathReference pair.
        /// </summary>
        public QueryCommand CodigoChequeSituacaoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            ChequeSituacaoVO chequeSituacaoVO = new ChequeSituacaoVO();
            DocumentoParcelaReceberVO documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
            QueryCommand query = QueryCommand.OfSub(chequeSituacaoVO).Select(() => chequeSituacaoVO.ChequeTipoSituacao.Id).Max(1);

            QueryCommand queryBack = query.Where(
                DetachedCriteria.New(
                    () => query.EqProperty(chequeSituacaoVO, chequeSituacaoVO.ChequeParcelaReceber.DocumentoParcelaReceber.Id, fatherQuery, accessPathReference, documentoParcelaReceberVO.Id)
                )
            );
            
            return queryBack;
        }

        /// <summary>
        /// FiltrarSemPaginacao is app-computed but declares neither a subquery nor a SQL
        /// expression, so nothing in this class produces its value.
        /// </summary>
        [Column(Name="FiltrarSemPaginacao", Header="FiltrarSemPaginacao", IsAppComputed=true)]
        public PaginacaoEnum FiltrarSemPaginacao { get; set; }

        /// <summary>
        /// The portador link is optional and uses the cFinanceiroPortador column as both column
        /// name and foreign key.
        /// </summary>
        [BelongsTo(Name = "cFinanceiroPortador", ForeignKey="cFinanceiroPortador", IsNullable=true)]
        public FinanceiroPortadorVO Portador { get; set; }
    }
}
