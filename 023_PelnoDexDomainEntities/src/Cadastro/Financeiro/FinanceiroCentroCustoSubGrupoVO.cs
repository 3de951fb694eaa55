/*
 * Maps a cost-center subgroup record to its table: a required description of up to 60 characters
 * under a parent group. Display text is the description or the base entity's text, and the
 * expression list is Id then Descricao.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroCentroCustoSubGrupo", Description = "Tabela de Cadastro de Subgrupos de Centro de Custo")]
    public class FinanceiroCentroCustoSubGrupoVO : PelnoDexEntity
    {
        /// <summary>
        /// Id da entidade FinanceiroCentroCustoSubGrupo.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCentroCustoSubGrupo", Header = "Código", Description = "Código do Subgrupo do Centro de Custo")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The parent group link is marked Lazy = true and declared without IsNullable. This
        /// differs from the cost center's group and subgroup links, which are nullable and point to
        /// the same group table.
        /// </summary>
        [BelongsTo(Name = "cCentroCustoGrupo", ForeignKey = "cCentroCustoGrupo", Description = "Código do Grupo do Centro de Custo", Lazy = true)]
        public FinanceiroCentroCustoGrupoVO CentroCustoGrupo { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Subgrupo do Centro de Custo", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                // Only the subgroup's own description is used; the parent group's name does not
                // appear in the display text.
                return Descricao ?? base.DefaultText;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // NOTE: We need a dummy object
                FinanceiroCentroCustoSubGrupoVO entityInstance = this;

                Expression<Func<object>>[] lambdaExpressionArray = new Expression<Func<object>>[]
				{
                    () => entityInstance.Id,
                    () => entityInstance.Descricao
				};

                return ExpressionList.New(lambdaExpressionArray);
            }
        }
    }
}
