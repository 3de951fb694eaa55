/*
 * Maps a loyalty card to TbCad_CartaoFidelidade, linking it lazily to a client view and holding a
 * unique number, a due day and an active flag. Both the display text and the display expressions
 * reach through Cliente to the person's name.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.CRM
{
	[Table(Name = "TbCad_CartaoFidelidade", Description = "Tabela de Cadastro de Cartão Fidelidade")]
	public class CartaoFidelidadeVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cCartaoFidelidade", Header = "Código", Description = "Código do Cartão Fidelidade")]
		public double? Id { get; protected set; }

		[BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", Lazy = true)]
		public ClienteVW Cliente { get; set; }

		/// <summary>
		/// Declared unique and limited to 60 characters, so two cards cannot share a number.
		/// </summary>
		[Column(Name = "Numero", Header = "Número", Description = "Número do Cartão", Length = 60, IsUnique = true)]
		public string Numero { get; set; }

		/// <summary>
		/// The declared column default is 1. The property is a plain int with no range check here,
		/// so values outside 1 to 31 are not rejected by this class.
		/// </summary>
		[Column(Name = "DiaVencimento", Header = "Dia Vencimento", Description = "Dia do Cartão Fidelidade", Default = 1)]
		public int DiaVencimento { get; set; }

		[Column(Name = "Ativo", Header = "Ativo?", Description = "Cartão Ativo?", Default = false)]
		public bool Ativo { get; set; }

		/// <summary>
		/// Reads Cliente.Pessoa.NomeRazao directly, so a null Cliente or Pessoa throws
		/// NullReferenceException.
		/// </summary>
		public override string DefaultText => Cliente.Pessoa.NomeRazao;

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// Five expressions are offered: the card Id, Numero, the client Id, the holder's
				// name and DiaVencimento. The last two are reached through the captured instance.
				var entityInstance = this;

				return ExpressionList.New(new Expression<Func<object>>[]
				{
					() => entityInstance.Id,
					() => entityInstance.Numero,
					() => entityInstance.Cliente.Id,
					() => entityInstance.Cliente.Pessoa.NomeRazao,
					() => entityInstance.DiaVencimento
				});
			}
		}
	}
}
