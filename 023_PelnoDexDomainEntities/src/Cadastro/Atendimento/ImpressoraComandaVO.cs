/*
 * Describes a command printer in TbCad_ImpressoraComanda with its owning company, description,
 * path and whether it is automatic. Descricao doubles as its display text.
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
	[Table(Name = "TbCad_ImpressoraComanda", Description = "Tabela de Impressoras de Comandas")]
	public class ImpressoraComandaVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cImpressoraComanda", Header = "Código")]
		public double? Id { get; set; }

		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Default = 1)]
		public EmpresaVO Empresa { get; set; }

		[Column(Name = "Descricao", Header = "Descrição")]
		public string Descricao { get; set; }

		[Column(Name = "Caminho", Header = "Caminho")]
		public string Caminho { get; set; }

		[Column(Name = "IsAutomatica", Header = "Automática?", Default = false)]
		public bool IsAutomatica { get; set; }

		#region VOBase

		public override string DefaultText
		{
			get
			{
				// Falls back to base.DefaultText only when Descricao is null. An empty Descricao
				// is still returned.
				return this.Descricao ?? base.DefaultText;
			}
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// The lambdas capture this local and name the key and Descricao as the members
				// behind the display text. Building the expression trees evaluates nothing, so a
				// null Descricao causes no error here.
				var entityInstance = this;

				return ExpressionList.New(
					() => entityInstance.Id,
					() => entityInstance.Descricao);
			}
		}

		#endregion
	}
}
