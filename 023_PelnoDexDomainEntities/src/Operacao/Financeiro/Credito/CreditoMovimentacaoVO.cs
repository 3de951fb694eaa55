using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Credito
{
    /// <summary>
    /// Gerenciador dos créditos do cliente
    /// </summary>
    [Table(
        Name = "TbOpr_FinanceiroCreditoMovimentacao",
        Description = "Tabela de Movimentação de Crédito"
    )]
    public class CreditoMovimentacaoVO : PelnoDexPersistableEntity, IRegistroFinanceiro
    {
        /// <summary>
        /// Id da entidade
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCreditoMovimentacao", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Empresa	
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Registro Financeiro
        /// </summary>
        [BelongsTo(Name = "cRegistroFinanceiro", ForeignKey = "cRegistroFinanceiro", IsNullable = true)]
        public RegistroFinanceiroVO RegistroFinanceiro { get; set; }

        /// <summary>
        /// Todas as movimentações serão lançadas contabilmente, por isto marcado como sempre true
        /// </summary>
        public bool IsRateavel => true;

        /// <summary>
        /// Todas as movimentações serão exibidas como 'Movimentação Crédito'
        /// </summary>
        public string Titulo => "Movimentação Crédito";

        /// <summary>
        /// Esta propriedade sempre será vazia visto que o plano de rateio será sempre utilizado
        /// </summary>
        public string MensagemIsNotRateavel => string.Empty;
        
        /// <summary>
        /// O valor será o do próprio saldo do crédito de forma que o cálculo do rateio será baseado nele
        /// </summary>
        public decimal Valor => Saldo;

        /// <summary>
        /// Data do Pagamento.
        /// </summary>
        [Index]
        [Column(Name = "Data", Header = "Data", Description = "Data do Pagamento")]
        public DateTime Data { get; set; }

        /// <summary>
        /// Hora do Pagamento.
        /// </summary>
        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Pagamento")]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// Pessoa da movimentação financeira.
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Valor do Crédito.
        /// </summary>
        [Index]
        [Column(Name = "Credito", Header = "Crédito", Description = "Valor do Crédito", Precision = 15, Scale = 2)]
        public decimal Credito { get; set; }

        /// <summary>
        /// Valor do Débito.
        /// </summary>
        [Index]
        [Column(Name = "Debito", Header = "Débito", Description = "Valor do Débito", Precision = 15, Scale = 2)]
        public decimal Debito { get; set; }

        /// <summary>
        /// Saldo
        /// </summary>
        [Index]
        [Column(Name = "Saldo", Header = "Saldo", Description = "Saldo", IsComputed = true, Computed = "([Credito] - [Debito])")]
        public decimal Saldo { get; set; }

        /// <summary>
        /// Saldo Acumulado
        /// </summary>
        [Column(Name = "SaldoAcumulado", Header = "Saldo", Description = "Saldo", IsComputed = true, IsAppComputed = true, Precision = 15, Scale = 2)]
        public decimal SaldoAcumulado { get; set; }

        /// <summary>
        /// Operação geradora do recebimento.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Centro de custo.
        /// </summary>
        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", Description = "Código do Centro de Custo", IsNullable = false)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        /// <summary>
        /// Numero do Documento.
        /// (Documento fiscal ou talão.)
        /// </summary>
        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Description = "Numero do Documento", Length = 100, IsNullable = true)]
        public string NumeroDocumento { get; set; }
        
        /// <summary>
        /// Referencia
        /// (Registro nf, rg, batente, proposta, etc.)
        /// </summary>
        [Column(Name = "Referencia", Header = "Referência", Description = "Referência", Length = 100, IsNullable = true)]
        public string Referencia { get; set; }

        /// <summary>
        /// Observação
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Description = "Observação", Length = 500, IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// Operaçaõ de Recebimento.
        /// </summary>
        [BelongsTo(Name = "cOperacaoRecebimento", ForeignKey = "cOperacaoRecebimento", Description = "Código da Operação de Recebimento", IsNullable = true)]
        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }

        /// <summary>
        /// Operaçaõ de Pagamento.
        /// </summary>
        [BelongsTo(Name = "cOperacaoPagamento", ForeignKey = "cOperacaoPagamento", Description = "Código da Operação de Pagamento", IsNullable = true)]
        public OperacaoPagamentoVO OperacaoPagamento { get; set; }
        
        /// <summary>
        ///  MovimentacaoDocumento de Recebimento.
        /// </summary>
        [BelongsTo(Name = "cRegistradoraMovimentacaoDocumento", ForeignKey = "cRegistradoraMovimentacaoDocumento",IsNullable = true)]
        public RegistradoraMovimentacaoDocumentoVO RegistradoraMovimentacaoDocumento { get; set; }

        /// <summary>
        /// MovimentacaoEspecie de Recebimento.
        /// </summary>
        [BelongsTo(Name = "cRegistradoraMovimentacaoEspecie", ForeignKey = "cRegistradoraMovimentacaoEspecie", IsNullable = true)]
        public RegistradoraMovimentacaoEspecieVO RegistradoraMovimentacaoEspecie { get; set; }

        /// <summary>
        /// Id do primeiro anexo desta operação
        /// </summary>
        [Column(Name = "PrimeiroAnexo",
            Header = "Primeiro Anexo",
            IsAppComputed = true,
            IsSubQuery = true,
            SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }
        
        /// <summary>
        /// The framework finds this method by name through SubQueryFuncName on PrimeiroAnexo, so
        /// that attribute must keep pointing at it through nameof if it is renamed. It takes the
        /// outer query and the access path under which this entity appears in it, and returns a
        /// correlated subquery that fills PrimeiroAnexo for each row of that outer query.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // The catch adds no handling. The try block can be removed without changing behaviour,
            // since every exception still reaches the caller.
            try
            {
                // This instance is never filled or saved. It only serves as the source of the
                // property paths in the expressions below, so that they resolve against the
                // attachment table of the subquery.
                var arquivoOperacao = new ArquivoOperacaoVO();
                // This instance is also used only for its property paths. Its Operacao paths are
                // resolved against the outer query through accessPathReference, not against the
                // subquery, so they must stay on the credit movement side.
                var creditoMovimentacaoVO = new CreditoMovimentacaoVO();
                // The aggregate makes the subquery return exactly one value per outer row, even
                // when the operation has several attachment rows, so it can be used as a scalar
                // column.
                var query = QueryCommand
                    .OfSub(arquivoOperacao)
                    .Select(() => arquivoOperacao.Operacao.Id).Max(1);

                // Both conditions tie the subquery to the outer row: the company id and the
                // operation id of the attachment's operation must equal those of this movement's
                // operation, reached through accessPathReference in fatherQuery. Comparing the
                // company as well as the operation id matches each attachment to its operation
                // only within the same company. Max over no matching rows gives null in SQL, which
                // is why PrimeiroAnexo is a nullable double. Because the operation id is fixed by
                // the second condition, a non-null result is that operation's id, present only
                // when at least one attachment row exists for it.
                return query.Where(DetachedCriteria.New(
                    () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, creditoMovimentacaoVO.Operacao.Empresa.Id),
                    () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, creditoMovimentacaoVO.Operacao.Id)));
            }
            catch
            {
                // A bare throw rethrows the same exception and keeps its original stack trace,
                // unlike throwing the caught variable.
                throw;
            }
        }
        
        /// <summary>
        /// Usuário alteração.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Header = "Usuário alteração",Description = "Usuário da última alteração", IsNullable = true)]
        public UsuarioVO UsuarioAlteracao { get; set; }
        
        /// <summary>
        /// Data/Hora alteração.
        /// </summary>
        [Column(Name = "DataHoraAlteracao", Header = "Data/Hora alteração", Description = "Data e Hora da última alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraAlteracao { get; set; }
        
        /// <summary>
        /// Vale credito.
        /// </summary>
        [BelongsTo(Name = "cValeCredito", ForeignKey = "cValeCredito", IsNullable = true)]
        public ValeCreditoVO ValeCredito { get; set; }
    }

    /// <summary>
    /// View do Gerenciador dos créditos do cliente
    /// </summary>
    [Table(
        Name = "VwOpr_FinanceiroCreditoMovimentacao",
        Description = "View de Movimentação de Crédito",
        IsView = true,
        Resource = "View.VwOpr_FinanceiroCreditoMovimentacao.sql")]
    public class CreditoMovimentacaoVW : CreditoMovimentacaoVO, IPersisted, IManagedEntity
    {
        /// <summary>
        /// Cliente deste crédito.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = true)]
        public ClienteVO Cliente { get; set; }
    }
}
