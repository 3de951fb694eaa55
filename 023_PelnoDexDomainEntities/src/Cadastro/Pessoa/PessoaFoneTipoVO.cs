/*
 * Maps a phone-type lookup row and exposes its description as display text, along with the key and
 * description expressions that form it. Unlike the sibling lookups, Id has a public setter, so any
 * caller can assign the key.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    [TableAttribute(Name = "TbCad_PessoaFoneTipo", Description = "Tabela de Cadastro de Tipos de Telefone")]
    public class PessoaFoneTipoVO : PelnoDexEntity
    {
		#region Atributos de Chaves

		/// <summary>
		/// Código do tipo do Telefone
		/// </summary>
		[IncrementalKey()]
        [Column(Name = "cFoneTipo", Header = "Código", Description = "Código do tipo do Telefone")]
        public double? Id { get; set; }
        #endregion

		#region Atributos
		/// <summary>
		/// Descrição do Tipo do Telefone
		/// </summary>
		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo do Telefone", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }
		#endregion

		#region override
	
		public override string DefaultText
		{
			get
			{
				// Null when Descricao has not been assigned.
				return Descricao;
			}
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// Capturing the reference in a local lets both lambdas read Id and Descricao from
				// this instance whenever the expressions are compiled and run.
				PessoaFoneTipoVO entityInstance = this;
				return ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao);
			}
		}

		#endregion



	}
}
