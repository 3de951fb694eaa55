/*
 * Maps a unit of measure to TbCad_ProdutoUnidade, with a required description of up to 60
 * characters and an indexed abbreviation of up to 10. The display text joins both, and the
 * contract lists all three values it depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
	[Table(Name = "TbCad_ProdutoUnidade", Description = "Tabela de Cadastro de Unidades de Medida de Produto")]
	public class ProdutoUnidadeVO : PelnoDexEntity
	{
		#region Properties

		/// <summary>
		/// Código da Unidade Medida do Produto
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cProdutoUnidade", Header = "Código", Description = "Código da Unidade de Medida do Produto")]
		public double? Id { get; protected set; }
		
		/// <summary>
		/// Descrição da Unidade Medida do Produto
		/// </summary>
		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Unidade de Medida Produto", IsNullable = false, Length = 60)]
		public string Descricao { get; set; }
		
		/// <summary>
		/// Sigla da Unidade Medida do Produto
		/// </summary>
		[Index]
		[Column(Name = "Sigla", Header = "Sigla", Description = "Descrição da Sigla da Unidade do Produto", Length = 10)]
		public string Sigla { get; set; }

		#endregion

		#region Contract

		public override string DefaultText
		{
			// String concatenation treats null as empty, so the result is never null. For example,
			// Descricao "Quilograma" and Sigla "KG" give "Quilograma - KG", and a null Sigla gives
			// "Quilograma - ".
			get { return this.Descricao + " - " + this.Sigla; }
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				ProdutoUnidadeVO entityInstance = this;
				// Sigla is listed alongside Id and Descricao, matching the values that DefaultText
				// combines.
				return ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao, () => entityInstance.Sigla);
			}
		}

		#endregion

	}
}
