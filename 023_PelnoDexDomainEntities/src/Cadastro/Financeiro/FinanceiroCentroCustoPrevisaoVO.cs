/*
 * Maps a per-company cost-center entry holding a due date and a value to its table. It also
 * records who created the entry and when, who last changed it and when, and whether it is
 * confirmed. Unlike the other cost-center records, it derives from PelnoDexPersistableEntity.
 * Display text is the linked cost center's description, falling back to the base text.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    /// Id carries IncrementalKey, while Empresa is marked CompositeKeyPart. Empresa is also the
    /// only relation here declared with Lazy = false.
    /// </summary>
    [Table(Name = "TbCad_FinanceiroCentroCustoPrevisao", Description = "Tabela de Cadastro de Centro de Custo Previsão")]
    public class FinanceiroCentroCustoPrevisaoVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Id da entidade FinanceiroCentroCustoPrevisao.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCentroCustoPrevisao", Header = "Código", Description = "Código do Centro de Custo Previsão")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Empresa da entidade.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", Lazy = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Like UsuarioGerada, this is declared without IsNullable; only the last-change user and
        /// date are nullable. A row can therefore exist with creation data but no change data yet.
        /// </summary>
        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", Description = "Código do Centro de Custo")]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        /// <summary>
        /// Vencimento da entidade.
        /// </summary>
        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Valor da entidade.
        /// </summary>
        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        /// <summary>
        /// UsuarioGerada da entidade.
        /// </summary>
        [BelongsTo(Name = "cUsuarioGerada", ForeignKey = "cUsuario", Description = "Código do Usuario Geração")]
        public UsuarioVO UsuarioGerada { get; set; }

        /// <summary>
        /// DataGerada da entidade.
        /// </summary>
        [Column(Name = "DataGerada", Header = "Data Geração", Description = "Data Geração", IsOnlyDatePart = false)]
        public DateTime DataGerada { get; set; }

        /// <summary>
        /// UsuarioUltimaAlteracao da entidade.
        /// </summary>
        [BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuario Alteração", IsNullable = true)]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }

        /// <summary>
        /// DataUltimaAlteracao da entidade.
        /// </summary>
        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Data Alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataUltimaAlteracao { get; set; }

        /// <summary>
        /// Starts false through Default = false and the bool default; nothing in this class sets it
        /// to true.
        /// </summary>
        [Column(Name = "IsConfirmada", Header = "Confirmada?", Default = false)]
        public bool IsConfirmada { get; set; }

        public override string DefaultText
        {
            get
            {
                // Example: an entry linked to a cost center described as "Aluguel" shows
                // "Aluguel". If CentroCusto or its Descricao is null, base.DefaultText is
                // returned.
                return CentroCusto?.Descricao ?? base.DefaultText;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // NOTE: We need a dummy object
                FinanceiroCentroCustoPrevisaoVO entityInstance = this;

                // The second entry follows the CentroCusto link, so the display text belongs to
                // the cost center, not to this entry's value or date.
                Expression<Func<object>>[] lambdaExpressionArray = new Expression<Func<object>>[]
                {
                    () => entityInstance.Id,
                    () => entityInstance.CentroCusto.Descricao
                };

                return ExpressionList.New(lambdaExpressionArray);
            }
        }
    }
}
