/*
 * Maps a database view of cash-register movements onto an entity whose properties bind to view
 * columns or, through BelongsTo, to related records by foreign key. Two columns are not read from
 * the view but filled through subqueries that SubQueryFuncName names by method. PossuiRateioQuery
 * matches cost-center rateio rows on the same financial record. PrimeiroAnexoQuery matches
 * attached files on the same operation and company. Both correlate with the outer query through
 * the parent query and access path handed to them.
 */
using System;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Upload;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora 
{
    /// <summary>
    /// IsView and Resource tie the entity to a view whose SQL definition is taken from the named
    /// embedded resource.
    /// </summary>
    [Table(Name = "VwOpr_FinanceiroRegistradoraMovimentacao", Description = "View de Movimentação das Registradoras", IsView = true, Resource = "View.VwOpr_FinanceiroRegistradoraMovimentacao.sql")]
    public class RegistradoraMovimentacaoVW
        :PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cRegistradoraMovimentacao", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Id is not the whole key: TipoMovimentacao is also a key part, so two rows may share an
        /// Id when their movement type differs.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "TipoMovimentacao", Header = "Tipo Movimentação")]
        public RegistradoraTipoMovimentacaoEnum TipoMovimentacao { get; set; }

        /// <summary>
        /// Nullable because a movement need not link to a financial record; PossuiRateioQuery
        /// correlates on this record's Id.
        /// </summary>
        [BelongsTo(Name = "cRegistroFinanceiro", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiro { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora")]
        public TimeSpan Hora { get; set; }

        [Column(Name = "QtdParcelas", Header = "Parcelas")]
        public int QtdParcelas { get; set; }

        [Column(Name = "Credito", Header = "Crédito")]
        public decimal Credito { get; set; }

        [Column(Name = "Debito", Header = "Débito")]
        public decimal Debito { get; set; }

        [Column(Name = "Saldo", Header = "Saldo", Description = "Saldo")]
        public decimal Saldo { get; set; }

        /// <summary>
        /// Computed by the application, not stored; precision 15 with scale 2 allows up to 13
        /// integer digits and 2 decimals. Its Header and Description are the same as Saldo's.
        /// </summary>
        [Column(Name = "SaldoAcumulado", Header = "Saldo", Description = "Saldo", IsComputed = true, IsAppComputed = true, Precision = 15, Scale = 2)]
        public decimal SaldoAcumulado { get; set; }

        [Column(Name = "Tipo", Header = "Tipo")]
        public FaturamentoTipoEnum Tipo { get; set; }

        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora")]
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }

        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", Description = "Código do Centro de Custo")]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = true)]
        public PessoaVO Pessoa { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Description = "Numero do Documento", Length = 100)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Length = 500)]
        public string Observacao { get; set; }

        [Column(Name = "cVenda", Header = "Venda", IsNullable = true)]
        public double Venda { get; set; }

        [Column(Name = "IsEncerramentoRegistradora", Header = "É encerramento da Registradora?")]
        public bool IsEncerramentoRegistradora { get; set; }

        /// <summary>
        /// Filled from PrimeiroAnexoQuery rather than from a column of the view.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }

        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", IsNullable = true, Header = "Usuário alteração", Description = "Usuário da última alteração")]
        public UsuarioVO UsuarioAlteracao { get; set; }

        [Column(Name = "DataHoraAlteracao", IsNullable = true, Header = "Data/Hora alteração", Description = "Data e Hora da última alteração", IsOnlyDatePart = false)]
        public DateTime? DataHoraAlteracao { get; set; }

        /// <summary>
        /// Filled from PossuiRateioQuery; holds the id that subquery selects, not a boolean flag.
        /// </summary>
        [Column(Name = "PossuiRateio", Header = "Possui Rateio?", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PossuiRateioQuery))]
        public double? PossuiRateio { get; set; }

        /// <summary>
        /// Builds a subquery over cost-center rateio rows, correlated so their
        /// RegistroFinanceiro.Id must equal the outer row's RegistroFinanceiro.Id, reached through
        /// accessPathReference on fatherQuery.
        /// </summary>
        public QueryCommand PossuiRateioQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // These fresh instances serve only as targets inside the lambdas, so property
                // paths can be read from expressions; the second one names the outer entity's
                // path.
                CentroCustoRateioVO centroCustoRateio = new CentroCustoRateioVO();
                RegistradoraMovimentacaoVW registradoraMovimentacaoVW = new RegistradoraMovimentacaoVW();

                // Selects the rateio Id with Max(1) applied before the correlation is added.
                var query = QueryCommand.OfSub(centroCustoRateio).Select(() => centroCustoRateio.Id).Max(1);

                return query.Where(DetachedCriteria.New(() => query.EqProperty(centroCustoRateio.RegistroFinanceiro, centroCustoRateio.RegistroFinanceiro.Id, fatherQuery, accessPathReference, registradoraMovimentacaoVW.RegistroFinanceiro.Id)));
            }
            catch
            {
                // Rethrows unchanged, keeping the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Builds a subquery over operation file attachments, correlated with the outer row on both
        /// operation company and operation.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
                RegistradoraMovimentacaoVW registradoraMovimentacaoVW = new RegistradoraMovimentacaoVW();

                // Selects the attachment's operation Id, so the value is an operation id, not an
                // attachment id.
                var query = QueryCommand.OfSub(arquivoOperacao).Select(()=> arquivoOperacao.Operacao.Id).Max(1);

                // Two conditions are passed: the attachment's Operation.Empresa.Id against the
                // outer row's Operacao.Empresa.Id, and Operation.Id against the outer Operacao.Id.
                return query.Where(DetachedCriteria.New(() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, registradoraMovimentacaoVW.Operacao.Empresa.Id), () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, registradoraMovimentacaoVW.Operacao.Id)));
            }
            catch
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }
    }
}
