/*
 * Maps the desistance-reason records of the TbCad_AtendimentoDesistenciaMotivo table to an entity,
 * with a numeric key and a required description. The same description doubles as the entity's
 * display text and, together with the key, as its display expressions.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.CRM
{
    [Table("TbCad_AtendimentoDesistenciaMotivo", Description = "Desistência Motivo")]
    public class AtendimentoDesistenciaMotivoVO : PelnoDexEntity
    {
        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// Hides the inherited Id with a nullable double; the protected setter stops code outside
        /// the class hierarchy from assigning the key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cAtendimentoDesistenciaMotivo", Header = "Código", Description = "Código do Motivo")]
        public new virtual double? Id
        { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Motivo", IsNullable = false, Length = 1000)]
        public virtual string Descricao
        { get; set; }

        #endregion

        #region [ Propriedades Não Mapeadas ]

        /// <summary>
        /// Yields null while Descricao is unset, since there is no fallback.
        /// </summary>
        public override string DefaultText => Descricao;

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Captured in a local so the lambdas read this instance's current values.
                var entityInstance = this;

                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao);
            }
        }
        #endregion
    }
}
