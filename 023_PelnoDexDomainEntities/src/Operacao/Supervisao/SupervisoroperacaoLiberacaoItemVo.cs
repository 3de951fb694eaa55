/*
 * Maps one item of a supervisor's release of an operation: its parent release, its item type, and
 * a required description and value of up to 500 characters each. Its default text is built from
 * its id and its description.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using Veltatec.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Supervisao
{
    [Table(Name = "TbOpr_SupervisorOperacaoLiberacaoItem", Description = "Tabela de Items de Liberação de Operação por Supervisor")]
    public class SupervisorOperacaoLiberacaoItemVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cSupervisoroOperacaoLiberacaoItem", Header = "Código", Description = "Código do Item de Liberação de Operação por Supervisor")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Both links are declared non-nullable, which ties each item to a release and to an item
        /// type.
        /// </summary>
        [BelongsTo(Name = "cSupervisorOperacaoLiberacao", ForeignKey = "cSupervisorOperacaoLiberacao", Description = "Liberação Operação", IsNullable = false)]
        public SupervisorOperacaoLiberacaoVO SupervisorOperacaoLiberacao { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição", Length = 500, IsNullable = false)]
        public string Descricao { get; set; }

        [BelongsTo(Name = "cSupervisorTipoLiberacaoItem", ForeignKey = "cSupervisorTipoLiberacaoItem", Description = "Tipo de Liberação Item", IsNullable = false)]
        public SupervisorTipoLiberacaoItemVO SupervisorTipoLiberacaoItem { get; set; }

        [Column(Name = "Value", Header = "Value", Description = "Value", Length = 500, IsNullable = false)]
        public string Value { get; set; }

        /// <summary>
        /// Returns the expressions for the default text, Id first and then Descricao. The lambdas
        /// read the fields through a local copy of this rather than through this directly.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                SupervisorOperacaoLiberacaoItemVO entityInstance = this;

                return ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao);
            }
        }
    }
}
