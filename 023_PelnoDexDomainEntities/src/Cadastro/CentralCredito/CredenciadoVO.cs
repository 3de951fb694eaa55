/*
 * Maps a credenciado to TbCad_Credenciado as a generated key plus a required, unique, lazily
 * declared link to a PessoaVO. The person's NomeRazao is the display text. Two other classes read
 * the same table with narrower person types.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.CentralCredito
{
    [Table(
        Name = "TbCad_Credenciado",
        Description = "Tabela de Cadastro de Credenciados"
    )]
    public class CredenciadoVO : PelnoDexEntity, ICredenciadoVO
    {
        #region Propriedades

        [IncrementalKey()]
        [Column(
            Name = "cCredenciado",
            Header = "Código",
            Description = "Código do Credenciado"
        )]
        public double? Id { get; set; }

        /// <summary>
        /// This declares IsNullable = false and IsUnique = true on cPessoa, so the mapping expects
        /// one credenciado per person.
        /// </summary>
        [BelongsTo(
            Name = "cPessoa",
            ForeignKey = "cPessoa",
            Description = "Código da Cliente",
            IsNullable = false,
            IsUnique = true,
            Lazy = true
        )]
        public PessoaVO Pessoa { get; set; }

        #endregion Propriedades

        #region Metodos

        /// <summary>
        /// If either Pessoa or its NomeRazao is null, the base text is used, so this never throws
        /// on a missing person.
        /// </summary>
        public override String DefaultText => Pessoa?.NomeRazao ?? base.DefaultText;

        public override IEnumerable<Expression<Func<Object>>> DefaultTextExpressions
        {
            get
            {
                CredenciadoVO entityInstance = this;

                // Expression trees cannot contain the ?. operator. The second expression therefore
                // walks Pessoa.NomeRazao directly, unlike DefaultText.
                return Veltatec.Data.Framework.Criteria.ExpressionList.New<Func<Object>>(
                    () => entityInstance.Id,
                    () => entityInstance.Pessoa.NomeRazao
                );
            }
        }

        #endregion Metodos
    }
}
