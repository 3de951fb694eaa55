/*
 * Maps the PIS tax-situation codes of TbCad_EFD_CST_PIS, keyed by a string code, with a
 * description, entry and taxed flags, and a date. Its shape matches the IPI table, with the
 * description as display text and the code plus description as display expressions.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_CST_PIS", Description = "Tabela de Cadastro de CST PIS (Código Situação Tributária)")]
    public class EfdCstPisVO : PelnoDexEntity
    {

        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// Text key part; matching is by the exact string code, so leading zeros count.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cCstPis", Header = "Código", Description = "Código da CST PIS")]
        public virtual string Id
        {
            get; set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da CST PIS", Length = 500)]
        public virtual string Descricao
        {
            get; set;
        }

        /// <summary>
        /// Column default is given as 0 for both flags; a new instance starts at false.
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
        /// Non-nullable, so an instance built without a date holds DateTime.MinValue.
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data")]
        public virtual DateTime Data { get; set; }
        #endregion

        #region [ Propriedades de Relacionamento 1:N ]
        #endregion

        #region Propriedades não mapeadas
        /// <summary>
        /// Returns null when the description is missing.
        /// </summary>
        public override string DefaultText { get { return Descricao; } }

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Closing over this instance ties the expressions to its current Id and Descricao.
                var entityInstance = this;

                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao);
            }
        }
        #endregion
    }
}
