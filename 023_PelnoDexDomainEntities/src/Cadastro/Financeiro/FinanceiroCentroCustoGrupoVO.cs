/*
 * Maps a cost-center group record, holding a single required description of up to 60 characters,
 * to its table. Display text is the description, or the base entity's text when it is null, plus
 * Id and Descricao as expression trees.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroCentroCustoGrupo", Description = "Tabela de Cadastro de Grupos de Centro de Custo")]
    public class FinanceiroCentroCustoGrupoVO : PelnoDexEntity
    {
        /// <summary>
        /// Id da entidade FinanceiroCentroCustoGrupo.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCentroCustoGrupo", Header = "Código", Description = "Código do Grupo do Centro de Custo")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Both cost centers and subgroups link to this group through cCentroCustoGrupo.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Grupo do Centro de Custo", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        public override string DefaultText
        {
            get
            {
                // Example: a Descricao of "Despesas" shows as "Despesas". A null one falls back to
                // base.DefaultText, while an empty string is kept as is, because ?? checks only
                // for null.
                return Descricao ?? base.DefaultText;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // NOTE: We need a dummy object
                FinanceiroCentroCustoGrupoVO entityInstance = this;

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
