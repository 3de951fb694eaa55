/*
 * Maps a client region to TbCad_ClienteRegiao with a key, a required description of up to 60
 * characters used as display text, and a commission percentage.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente
{
	[Table(Name = "TbCad_ClienteRegiao", Description = "Tabela de Cadastro de Regiões de Cliente")]
	public class ClienteRegiaoVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cClienteRegiao", Header = "Código", Description = "Código da Região do Cliente")]
		public double? Id { get; protected set; }

		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Região do Cliente", IsNullable = false, Length = 60)]
		public string Descricao { get; set; }

		/// <summary>
		/// The header marks the value as a percentage, and the declared default is 0. Unlike
		/// decimal columns elsewhere, no precision or scale is set.
		/// </summary>
		[Column(Name = "PercentualComissao", Header = "Comissão(%)", Description = "Percentual de Comissão", Default = 0)]
		public decimal PercentualComissao { get; set; }

		public override string DefaultText
		{
			get
			{
				// There is no fallback, so a region with a null Descricao shows null.
				return Descricao;
			}
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// Offers Id and then Descricao as display expressions, both read from the captured
				// instance.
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
