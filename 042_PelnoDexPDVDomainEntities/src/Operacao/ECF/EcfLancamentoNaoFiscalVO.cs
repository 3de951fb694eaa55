/*
 * Maps one non-fiscal register entry to the TbOpr_EcfLancamentoNaoFiscal table. It holds credit
 * and debit amounts, a totalizer, a state and an entry type, linked through nullable references to
 * an operation, operator, register, treasury, register opening and cost centre. Every reference is
 * declared with Lazy = false. DefaultExpressions names each mapped property as a lambda and
 * reaches into the related entities for their keys, so callers can pick the column set without
 * listing it by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.ECF
{

    [Table(Name = "TbOpr_EcfLancamentoNaoFiscal", Description = "Operações Não Fiscais")]
    public class EcfLancamentoNaoFiscalVO : PdvEntity
    {
        #region CAMPOS

        /// <summary>
        /// Id has a protected setter, so outside code cannot assign the incremental key, and it
        /// stays null on a new instance until a member with access fills it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cLancamento", Header = "Código")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = true, Lazy = false)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cOperador", ForeignKey = "cOperador", IsNullable = true, Lazy = false)]
        public OperadorVO Operador { get; set; }

        [BelongsTo(Name = "cRegistradora", ForeignKey = "cRegistradora", IsNullable = true, Lazy = false)]
        public FinanceiroRegistradoraVO Registradora { get; set; }

        [BelongsTo(Name = "cTesouraria", ForeignKey = "cTesouraria", IsNullable = true, Lazy = false)]
        public FinanceiroTesourariaVO Tesouraria { get; set; }

        [Column(Name = "TotalizadorNaoFiscal", Header = "Totalizador Não Fiscal")]
        public TotalizadorNaoFiscalEnum TotalizadorNaoFiscal { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false)]
        public System.DateTime DataHora { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Length = 600)]
        public string Observacoes { get; set; }

        [Column(Name = "ValorCredito", Header = "Valor Crédito")]
        public decimal ValorCredito { get; set; }

        [Column(Name = "ValorDebito", Header = "Valor Débito")]
        public decimal ValorDebito { get; set; }

        [Column(Name = "NumCOO", Header = "COO", IsNullable = true)]
        public int NumCOO { get; set; }

        [Column(Name = "NumeroSerie", Header = "Número de Série", IsNullable = true, Length = 20)]
        public string NumeroSerie { get; set; }

        [Column(Name = "Estado", Header = "Estado")]
        public OperacaoNaoFiscalEstadoEnum Estado { get; set; }

        [Column(Name = "TipoLancamento", Header = "Tipo Lançamento")]
        public TipoLancamentoEnum TipoLancamento { get; set; }

        /// <summary>
        /// The attribute sets Default = false, and a freshly constructed instance also holds false
        /// because that is the default for bool.
        /// </summary>
        [Column(Name = "EncerramentoRegistradora", Header = "É encerramento da Registradora?", Default = false)]
        public bool IsEncerramentoRegistradora { get; set; }

        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Abertura da Registradora", IsNullable = true, Lazy = false)]
        public FinanceiroRegistradoraAberturaVO Abertura { get; set; }

        /// <summary>
        /// The relation is named cCentroCustoGestor but joins through the cCentroCusto key column,
        /// so the two names must not be swapped when querying.
        /// </summary>
        [BelongsTo(Name = "cCentroCustoGestor", ForeignKey = "cCentroCusto", IsNullable = true, Lazy = false)]
        public FinanceiroCentroCustoGestorVO CentroCustoGestor { get; set; }

        [Column(Name = "Supervisor", Header = "Supervisor", Length = 60, IsNullable = true)]
        public string Supervisor { get; set; }
        #endregion CAMPOS

        /// <summary>
        /// Covers all 18 mapped properties in 20 lambdas. Five relations contribute their Id, and
        /// Abertura also adds RegistradoraAberturaGestorId and Exportada. Operacao.Id sits near the
        /// end rather than in declaration order.
        /// </summary>
        public IEnumerable<Expression<Func<object>>> DefaultExpressions
        {
            get
            {
                // Copies this into a local so every lambda captures the same instance. The
                // expressions are only built here, not run, so a null Operador or Abertura does
                // not throw at this point. Compiling and invoking such a lambda would raise
                // NullReferenceException.
                var entity = this;
                // The cast needs the object from ExpressionList.New to implement ICollection of
                // the same expression type, or it throws InvalidCastException. New is called again
                // on every get.
                return (ICollection<Expression<Func<object>>>)ExpressionList.New(
                    () => entity.Id,
                    () => entity.Operador.Id,
                    () => entity.Registradora.Id,
                    () => entity.Tesouraria.Id,
                    () => entity.TotalizadorNaoFiscal,
                    () => entity.DataHora,
                    () => entity.Observacoes,
                    () => entity.ValorCredito,
                    () => entity.ValorDebito,
                    () => entity.NumCOO,
                    () => entity.NumeroSerie,
                    () => entity.Estado,
                    () => entity.TipoLancamento,
                    () => entity.IsEncerramentoRegistradora,
                    () => entity.Abertura.Id,
                    () => entity.Abertura.RegistradoraAberturaGestorId,
                    () => entity.Abertura.Exportada,
                    () => entity.Operacao.Id,
                    () => entity.CentroCustoGestor.Id,
                    () => entity.Supervisor
                );
            }
        }


    }
}
