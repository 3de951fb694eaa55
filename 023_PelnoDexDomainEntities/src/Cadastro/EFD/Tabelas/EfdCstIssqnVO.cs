/*
 * Maps the ISSQN tax-situation codes of TbCad_EFD_CST_ISSQN. Unlike the other CST tables, the key
 * here is a nullable incremental number rather than a string code. The description, entry and
 * taxed flags and the date follow the same pattern as the IPI and PIS tables.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_CST_ISSQN", Description = "Tabela de Cadastro de CST ISSQN (Código Situação Tributária)")]
    public class EfdCstIssqnVO : PelnoDexEntity
    {

        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// The incremental numeric key hides the inherited Id and is marked nullable, so it stays
        /// null until the row is saved and a value is assigned.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCstIssqn", Header = "Código", Description = "Código da CST ISSQN", IsNullable = true)]
        public new virtual double? Id
        {
            get; set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da CST ISSQN", Length = 500)]
        public virtual string Descricao
        {
            get; set;
        }

        /// <summary>
        /// Column default is given as 0 for these boolean flags; a new instance holds false.
        /// </summary>
        [Column(Name = "IsEntrada", Header = "Entrada?", Description = "Entrada?", Default = 0)]
        public virtual bool IsEntrada
        {
            get; set;
        }

        [Column(Name = "IsTributada", Header = "Tributada?", Description = "Tributada?", Default = 0)]
        public virtual bool IsTributada
        {
            get; set;
        }

        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data")]
        public virtual DateTime Data { get; set; }
        #endregion

        #region [ Propriedades de Relacionamento 1:N ]
        #endregion

        #region Propriedades não mapeadas
        /// <summary>
        /// Null when Descricao was not set.
        /// </summary>
        public override string DefaultText { get { return Descricao; } }

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas read this entity's values when they run.
                var entityInstance = this;

                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao);
            }
        }
        #endregion
    }
}
