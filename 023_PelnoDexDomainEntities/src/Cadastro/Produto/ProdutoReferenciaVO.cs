/*
 * Describes a product reference row mapped to TbCad_ProdutoReferencia. Each reference belongs to a
 * product, may also point to a packaging and a person, and carries an optional timestamp and a
 * default flag. The Produto link is marked as part of a composite key. The two contract overrides
 * supply the record's display text and the Id and Descricao expressions behind it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoReferencia", Description = "Tabela de Referências de produtos")]
	public class ProdutoReferenciaVO : PelnoDexEntity
	{
		#region Properties

		/// <summary>
		/// Código do Produto Referencia
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cProdutoReferencia", Header = "Código", Description = "Código da Referência do Produto")]
		public double? Id { get; protected set; }
		
		/// <summary>
		/// Produto do Produto Referencia
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Description = "Código do Produto")]
		public ProdutoVO Produto { get; set; }
		
		/// <summary>
		/// Embalagem do Produto Referencia
		/// </summary>
		[BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", IsNullable = true)]
		public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
		
		/// <summary>
		/// Descrição da Referência do Produto
		/// </summary>
		[Index]
		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Referência do Produto")]
		public string Descricao { get; set; }
		
		/// <summary>
		/// Pessoa do Produto Referencia
		/// </summary>
		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", IsNullable = true)]
		public PessoaVO Pessoa { get; set; }
		
		/// <summary>
		/// Data/Hora do Produto Referencia
		/// </summary>
		[Index]
		[Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataHora { get; set; }
		
		/// <summary>
		/// Padrão(SIM/NÃO) do Produto Referencia
		/// </summary>
		[Index]
		[Column(Name = "Padrao", Header = "Padrão", Description = "Padrão do Produto", Default = false)]
		public bool Padrao { get; set; }
		
		#endregion

		#region Contract

		public override string DefaultText
		{
			get
			{
                // A null Descricao falls back to the base DefaultText. An empty string is not
                // null, so it is returned as is and a blank description gives blank text.
                return this.Descricao ?? base.DefaultText;
			}
		}

		public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// Copying this into a local makes each lambda capture that variable, so every
				// expression body is a property access on the captured entity. ToList builds a new
				// list on each read, so changing one returned list does not affect later reads.
				ProdutoReferenciaVO entity = this;
                return new Expression<Func<object>>[] { () => entity.Id,
                                                        () => entity.Descricao }.ToList();
			}
		}

		#endregion
	}
}
