/*
 * Maps carriers to TbCad_Transportadora, each with an incremental code and a unique, lazily loaded
 * link to a legal-entity person. That person's NomeRazao serves as the display text.
 */
#region Usings
#region Default

using System;
using System.Collections.Generic;
using System.Linq.Expressions;

#endregion

#region Framework

using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

#endregion

#endregion

namespace PelnoDex.Domain.Entities.Cadastro.Transportadora
{
    [Table(Name = "TbCad_Transportadora", Description = "Tabela de Cadastro de Transportadora")]
    public class TransportadoraVO : PelnoDexEntity
    {
        #region Propriedades

        #region Identificadores

        [IncrementalKey]
        [Column(Name = "cTransportadora", Header = "Código", Description = "Código da Transportadora")]
        public Double? Id { get; set; }

        #endregion

        #region BelongsTo

        /// <summary>
        /// IsUnique means each legal-entity person can back at most one carrier row.
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", Lazy = true, IsUnique = true)]
        public PessoaJuridicaVO PessoaJuridica { get; set; }

        #endregion

        #endregion

        #region DefaultText

        public override String DefaultText
        {
            get
            {
                // Walks PessoaJuridica.Pessoa.NomeRazao with plain member access, so both
                // references must be loaded before this is read.
                return PessoaJuridica.Pessoa.NomeRazao;
            }
        }

        /// <summary>
        /// Lists the key and the same chain DefaultText follows.
        /// </summary>
        public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                TransportadoraVO entityInstance = this;
                return ExpressionList.New(
                    (() => entityInstance.Id),
                    (() => entityInstance.PessoaJuridica.Pessoa.NomeRazao)
                );
            }
        }

        #endregion
    }
}
