/*
 * Maps a product subgroup to TbCad_ProdutoSubgrupo. Each subgroup links to its parent group
 * through the cProdutoGrupo foreign key and has a required description of up to 60 characters. The
 * contract overrides use only the subgroup's own code and description for its display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoSubgrupo", Description = "Tabela de Subgrupos de Produto")]
	public class ProdutoSubGrupoVO : PelnoDexEntity   
	{
		#region Properties

		/// <summary>
		/// Código do Produto Subgrupo
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cProdutoSubgrupo", Header = "Código", Description = "Código do Subgrupo do Produto")]
		public double? Id { get; protected set; }

        /// <summary>
        /// Grupo do Subgrupo do Produto
        /// </summary>
        [BelongsTo(Name = "cProdutoGrupo", ForeignKey = "cProdutoGrupo", Description = "Código do Grupo do Produto")]
        public ProdutoGrupoVO Grupo { get; set; }

        /// <summary>
        /// Descrição do Produto Subgrupo
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Subgrupo do Produto", IsNullable = false, Length = 60)]
		public string Descricao { get; set; }

		#endregion

		#region Contract

		public override string DefaultText
		{
			get
			{
				// Returns Descricao directly, with no base fallback, so a null description gives
				// null text rather than a default.
				return this.Descricao;
			}
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// The local copy gives each expression a captured variable to read from. The
				// parent Grupo is not among the expressions, so its data plays no part in the
				// displayed text.
				ProdutoSubGrupoVO entity = this;
				return new Expression<Func<object>>[] { () => entity.Id,
                                                        () => entity.Descricao }.ToList();
			}
		}

		#endregion
	}
}
