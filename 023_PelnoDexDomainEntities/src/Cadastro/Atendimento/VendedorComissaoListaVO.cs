/*
 * Lists which sellers belong to a seller commission in TbCad_VendedorComissaoLista. Each row ties
 * one VendedorVO to one VendedorComissaoVO.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System.Linq.Expressions;
namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
	[Table(Name = "TbCad_VendedorComissaoLista", Description = "Tabela de Cadastro de lista de Vendedores da Comissão de Vendedor")]
	public class VendedorComissaoListaVO : PelnoDexEntity
	{
		/// <summary>
		/// The incremental Id together with the commission, declared as a composite part,
		/// identifies the row. The seller is not part of the key.
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cVendedorComissaoLista", Header = "Código", Description = "Código do Lista da Comissão de Vendedor")]
		public double? Id { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cVendedorComissao", ForeignKey = "cVendedorComissao")]
		public VendedorComissaoVO VendedorComissao { get; set; }

		[BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Description = "Vendedor da Lista de Vendedores da Comissão de Vendedor")]
		public VendedorVO Vendedor { get; set; }

		#region VOBase

		public override string DefaultText
		{
			get
			{
				// Defers to the base text and adds no seller or commission detail.
				return base.DefaultText;
			}
		}

		#endregion

	}
}
