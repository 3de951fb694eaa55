/*
 * Maps one telephone number of a person: each row has its own incrementing key, links to the
 * owning person through cPessoa and to a phone-type row through cFoneTipo, and stores the number
 * itself plus a default-number flag. The display text is the number, and the expression list pairs
 * the row key with that number.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
	/// <summary>
	/// Fone is required with at most 18 characters, and Padrao declares a column default of 0,
	/// which corresponds to false for the Boolean property.
	/// </summary>
	[TableAttribute(Name = "TbCad_PessoaFone", Description = "Tabela de Cadastro de Telefones de Pessoas")]
    public class PessoaFoneVO : PelnoDexEntity
    {
		#region Atributos de Chaves

		/// <summary>
		/// Código do Telefone
		/// </summary>
		[IncrementalKey()]
        [Column(Name = "cFone", Header = "Código", Description = "Código do Telefone")]
        public double? Id { get; protected set; }
        #endregion

        #region Relacionamentos

        /// <summary>
        /// Código da Pessoa
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Código do Tipo do Telefone
        /// </summary>
        [BelongsTo(Name = "cFoneTipo", ForeignKey = "cFoneTipo", Header = "Código Tipo", Description = "Código do Tipo do Telefone", Lazy = true)]
        public PessoaFoneTipoVO FoneTipo { get; set; }

		#endregion

		#region Atributos
		/// <summary>
		/// Fone
		/// </summary>
		[Column(Name = "Fone", Header = "Fone", Description = "Fone", IsNullable = false, Length = 18)]
        public string Fone { get; set; }

        /// <summary>
        /// Telefone Padrão
        /// </summary>
        [Column(Name = "Padrao", Header = "Padrão", Description = "Telefone Padrão", Default = 0)]
        public Boolean Padrao { get; set; }
        #endregion

        #region Outros
        public override string DefaultText
        {
            // Returns the raw number string, or null if it has not been set.
            get { return Fone; }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The local makes both expressions read Id and Fone from this instance when they
                // are evaluated.
                PessoaFoneVO entityInstance = this;
                return ExpressionList.New(() => entityInstance.Id, () => entityInstance.Fone);
            }
        }
        #endregion


    }
}
