/*
 * Maps a client route sequence order entry to TbCad_ClienteRotaSequenciaOrdem, holding only a key
 * and a required description of up to 60 characters.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente
{
	[Table(Name = "TbCad_ClienteRotaSequenciaOrdem", Description = "Tabela de Cadastro de Ordem de Sequência de Rotas de Cliente")]
	public class ClienteRotaSequenciaOrdemVO : PelnoDexEntity
	{
		/// <summary>
		/// The setter is protected, so outside code cannot assign the key. It stays null until a
		/// value is set.
		/// </summary>
		[IncrementalKey()]
		[Column(Name = "cClienteRotaSequenciaOrdem", Header = "Código")]
		public double? Id { get; protected set; }

		[Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length=60)]
		public string Descricao { get; set; }

		/// <summary>
		/// The description itself is the display text, with no fallback, so it is null if unset.
		/// </summary>
		public override string DefaultText => Descricao;

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// The local capture ties the two lambdas to this instance, and the list order is
				// Id then Descricao.
				var entityInstance = this;

				return ExpressionList.New(new Expression<Func<object>>[]
				{
					() => entityInstance.Id,
					() => entityInstance.Descricao
				});
			}
		}

	}
}
