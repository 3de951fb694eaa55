/*
 * Maps a client route sequence to TbCad_ClienteRotaSequencia, with a protected-set key and a
 * required description of at most 60 characters.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente
{
	[Table(Name = "TbCad_ClienteRotaSequencia", Description = "Tabela de Cadastro de Sequência de Rotas de Cliente")]
	public class ClienteRotaSequenciaVO : PelnoDexEntity
	{
		[IncrementalKey()]
		[Column(Name = "cClienteRotaSequencia", Header = "Código")]
		public double? Id { get; protected set; }

		[Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
		public string Descricao { get; set; }

		public override string DefaultText
		{
			get
			{
				// Returns the raw description, so a missing Descricao gives null display text.
				return Descricao;
			}
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// Because this is captured through a local, each expression tree refers to this
				// instance. Id comes first and Descricao second in the list handed to
				// ExpressionList.New.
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
