/*
 * Stores a location for order pads, per company, in TbCad_LocalizacaoComanda, with a description
 * and a number. Descricao is shown as its text.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
	[Table(Name = "TbCad_LocalizacaoComanda", Description = "Tabela de Cadastro de Comanda")]
	public class LocalizacaoComandaVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cLocalizacaoComanda", Header = "Código")]
		public double? Id { get; set; }

		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
		public EmpresaVO Empresa { get; set; }

		[Column(Name = "Descricao", Header = "Descrição")]
		public string Descricao { get; set; }

		/// <summary>
		/// Numero is a string, so leading zeros and letters are kept and values compare as text.
		/// </summary>
		[Column(Name = "Numero", Header = "Número")]
		public string Numero { get; set; }

		#region Métodos

		public override string DefaultText
		{
			get
			{
				// Uses base.DefaultText only when Descricao is null.
				return this.Descricao ?? base.DefaultText;
			}
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// Names the key and Descricao as the display-text members. They are read through a
				// captured local, so each expression refers to this instance.
				var entityInstance = this;

				return ExpressionList.New(
					() => entityInstance.Id,
					() => entityInstance.Descricao);
			}
		}

		#endregion

	}
}
