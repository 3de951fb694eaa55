/*
 * Maps developer records of TbEgn_Desenvolvedor, each with a numeric key, a required name and an
 * optional link to a user record. The name serves as display text, and the key plus name form the
 * display expressions.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Cadastro.Desenvolvedor
{
    [Table("TbEgn_Desenvolvedor", Description = "Tabela de Cadastro de Desenvolvedor")]
    public class DesenvolvedorVO : PelnoDexEntity
    {
        #region [ Propriedades Pesquisa ]

        /// <summary>
        /// Hides the inherited Id; unlike some sibling entities the setter is public, so any caller
        /// can assign or overwrite the key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cDesenvolvedor", Header = "Código", Description = "Código de Desenvolvedor")]
        public new virtual double? Id
        {
            get; set;
        }

        [Column(Name = "Nome", Header = "Nome", Description = "Nome de Desenvolvedor", IsNullable = false, Length = 150)]
        public virtual string Nome
        {
            get; set;
        }

        /// <summary>
        /// The user is reached through the cUsuario foreign-key column; no nullability or laziness
        /// option is set here, so the mapper's defaults apply.
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public virtual UsuarioVO Usuario
        {
            get; set;
        }

        #endregion

        #region Propriedades não mapeadas

        /// <summary>
        /// Returns null for a developer whose name was never set.
        /// </summary>
        public override string DefaultText { get { return Nome; } }

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas close over this instance, so they read the values the entity holds
                // at evaluation time.
                var entityInstance = this;

                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Nome);
            }
        }
        #endregion
    }
}
