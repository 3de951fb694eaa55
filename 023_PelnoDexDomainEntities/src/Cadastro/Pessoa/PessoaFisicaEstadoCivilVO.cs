/*
 * Maps a marital-status lookup row with an incrementing key, a required description of at most 60
 * characters and a flag for whether that status requires a spouse. The two overrides at the end
 * give the base entity a display text and a pair of expressions, key then description, that make
 * it up.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    [TableAttribute(Name = "TbCad_PessoaFisicaEstadoCivil", Description = "Tabela de Cadastro de Estado Cívil de Cliente Física")]
    public class PessoaFisicaEstadoCivilVO : PelnoDexEntity
    {
        #region Atributos de Chaves

        /// <summary>
        /// Código do Estado Cívil
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cEstadoCivil", Header = "Código", Description = "Código do Estado Cívil")]
        public double? Id { get; protected set; }
		#endregion

		#region Atributos

		/// <summary>
		/// Descrição do Estado Cívil
		/// </summary>
		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Estado Cívil", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

		/// <summary>
		/// Requer Cônjuge?
		/// </summary>
		[Column(Name = "RequerConjuge", Header = "Requer Cônjuge", Description = "Requer Cônjuge?")]
		public Boolean IsRequerConjuge { get; set; }
		#endregion

		#region Boas Práticas
		public override string DefaultText
		{
			// Returns null when Descricao has not been set.
			get { return Descricao; }
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// The lambdas capture this local reference, so each expression reads Id and
				// Descricao from this instance at the moment it is evaluated, not when the list is
				// built.
				PessoaFisicaEstadoCivilVO entityInstance = this;
				return ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao);
			}
		}
		#endregion
	}
}
