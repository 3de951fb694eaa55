/*
 * Maps a price-formation item onto TbOpr_OperacaoFormacaoPrecoItem. It extends FormacaoPrecoBaseVO
 * and overrides its package and price-table references to mark them as key parts, so an item is
 * keyed by parent formation, package and price table. It also stores the purchase, effective
 * purchase, cost and sale prices that held before the formation. Its DefaultText shows the
 * product's description.
 */
#region Usings
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
#endregion

namespace PelnoDex.Domain.Entities.Operacao.Compra {
	[Table(Name = "TbOpr_OperacaoFormacaoPrecoItem", Description = "Tabela de Items de Formação de Preço de Notas Fiscais de Fornecedores")]
	public class OperacaoFormacaoPrecoItemVO : FormacaoPrecoBaseVO {

		#region Composite

		/// <summary>
		/// Points at the parent OperacaoFormacaoPrecoVO through cOperacaoOrigem, the column that is
		/// also the parent's key.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cOperacaoOrigem", ForeignKey = "cOperacaoOrigem")]
		public virtual OperacaoFormacaoPrecoVO OperacaoFormacaoPreco { get; set; }

		#endregion

		#region Properties
		
		/// <summary>
		/// Overridden only to add key and mapping attributes to the base property; the same applies
		/// to TabelaPreco.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
		public override ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco")]
		public override TabelaPrecoVO TabelaPreco { get; set; }		

		/// <summary>
		/// The previous purchase, effective and cost prices default to 0, while PrecoVendaAnterior
		/// declares no default.
		/// </summary>
		[Column(Name = "PrecoCompraAnterior", Header = "Pr. Compra Anterior", Default = 0)]
		public decimal PrecoCompraAnterior { get; set; }
		
		[Column(Name = "PrecoEfetivoDeCompraAnterior", Header = "Pr. Compra Efetivo Anterior", Default = 0)]
		public decimal PrecoEfetivoDeCompraAnterior { get; set; }

		[Column(Name = "PrecoCustoAnterior", Header = "Pr. Custo Anterior", Default = 0)]
		public decimal PrecoCustoAnterior { get; set; }

		[Column(Name = "PrecoVendaAnterior", Header = "Pr. Venda Anterior")]
		public decimal PrecoVendaAnterior { get; set; }

		[Index]
		[Column(Name = "ItemPrimaryKey")]
		public string ItemPrimaryKey { get; set; }

		#endregion

		#region Overriden Methods

		/// <summary>
		/// Reads ProdutoEmbalagem.Produto.Descricao directly, so both references must be loaded and
		/// non-null or this throws NullReferenceException.
		/// </summary>
		public override string DefaultText {
			get {
				return this.ProdutoEmbalagem.Produto.Descricao;
			}
		}
		#endregion

		
	}
}
