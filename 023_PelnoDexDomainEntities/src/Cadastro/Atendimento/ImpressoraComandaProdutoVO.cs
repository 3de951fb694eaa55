/*
 * Links a command printer to a product packaging in TbCad_ImpressoraComandaProduto. Both links are
 * declared composite key parts, so the pair identifies the row and there is no separate Id.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
	[Table(Name = "TbCad_ImpressoraComandaProduto", Description = "Tabela de Produtos por Impressoras de Comandas")]
	public class ImpressoraComandaProdutoVO : PelnoDexEntity
	{

		[CompositeKeyPart]
		[BelongsTo(Name = "cImpressoraComanda", ForeignKey = "cImpressoraComanda")]
		public ImpressoraComandaVO ImpressoraComanda { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
		public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

		/// <summary>
		/// Defaults to false. Its Header is left empty.
		/// </summary>
		[Column(Name = "IsRespeitarPontoVenda", Header = "", Default = false)]
		public bool IsRespeitarPontoVenda { get; set; }
    }
}
