/*
 * Maps a product section to TbCad_ProdutoSecao: a code, a required description of up to 60
 * characters and an optional change date. The contract overrides expose the description as display
 * text, along with the expressions it comes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
	[Table(Name = "TbCad_ProdutoSecao", Description = "Tabela de Cadastro de Secoes de Produto")]
	public class ProdutoSecaoVO : PelnoDexEntity
	{
		#region Properties

		/// <summary>
		/// Código da Seção do Produto
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cProdutoSecao", Header = "Código", Description = "Código da Seção do Produto")]
		public double? Id { get; protected set; }
		
		/// <summary>
		/// Descrição da Seção do Produto
		/// </summary>
		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Seção do Produto", IsNullable = false, Length = 60)]
		public string Descricao { get; set; }

		/// <summary>
		/// Data da ultima Alteração
		/// </summary>
		[Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = true)]
		public DateTime? DataAlteracao { get; set; }

		#endregion

		#region Contract

		public override string DefaultText
		{
			get
			{
				// There is no fallback to the base text here, unlike the product reference entity,
				// so a section with a null Descricao gives null display text.
				return this.Descricao;
			}
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// The lambdas capture this local, so Id and Descricao appear as member-access
				// expressions on it. ToList returns a fresh list on every read.
				ProdutoSecaoVO entity = this;
				return new Expression<Func<object>>[] { () => entity.Id,
                                                        () => entity.Descricao }.ToList();
			}
		}

		#endregion
	}
}
