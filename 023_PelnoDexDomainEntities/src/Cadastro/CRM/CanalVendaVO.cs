/*
 * Maps a sales channel to TbCad_CanalVenda with a numeric key and a required description of up to
 * 250 characters, which also serves as its display text.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.CRM
{
	[Table(Name = "TbCad_CanalVenda", Description = "Canais de Venda")]
	public class CanalVendaVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cCanalVenda", Header = "Código", Description = "Código do Canal de Venda")]
		public double? Id { get; set; }

		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Canal de Venda", IsNullable = false, Length = 250)]
		public string Descricao { get; set; }

		/// <summary>
		/// Falls back to the base class text when Descricao is null, so an instance without a
		/// description still yields some text.
		/// </summary>
		public override string DefaultText => Descricao ?? base.DefaultText;

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// Copying this into a local lets each lambda capture it, so the expression trees
				// read Id and Descricao from this instance, in that order.
				var entityInstance = this;

				return ExpressionList.New(new Expression<Func<object>>[] { () => entityInstance.Id, () => entityInstance.Descricao });
			}
		}
	}
}
