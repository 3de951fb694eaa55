/*
 * Maps the IPI tax-situation codes of TbCad_EFD_CST_IPI, keyed by a string code, with a
 * description, entry and taxed flags, and a date. The description is the display text, and the
 * code and description form the display expressions.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_CST_IPI", Description = "Tabela de Cadastro de CST IPI (Código Situação Tributária)")]
    public class EfdCstIpiVO : PelnoDexEntity
    {

        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// Text key part; matching is by the exact string code.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cCstIpi", Header = "Código", Description = "Código da CST IPI")]
        public virtual string Id
        {
            get; set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da CST IPI", Length = 500)]
        public virtual string Descricao
        {
            get; set;
        }

        /// <summary>
        /// Both flags default to false in the table and on a new instance.
        /// </summary>
        [Column(Name = "IsEntrada", Header = "Entrada?", Description = "Entrada?", Default = false)]
        public virtual bool IsEntrada
        {
            get; set;
        }

        [Column(Name = "IsTributada", Header = "Tributada?", Description = "Tributada?", Default = false)]
        public virtual bool IsTributada
        {
            get; set;
        }

        /// <summary>
        /// Non-nullable, so an unset value holds DateTime.MinValue rather than null.
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data")]
        public virtual DateTime Data { get; set; }
        #endregion

        #region [ Propriedades de Relacionamento 1:N ]
        #endregion

        #region Propriedades não mapeadas
        /// <summary>
        /// Returns null when the description is empty.
        /// </summary>
        public override string DefaultText { get { return Descricao; } }

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Captures this instance so the expressions read its own Id and Descricao.
                var entityInstance = this;

                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao);
            }
        }
        #endregion
    }
}
