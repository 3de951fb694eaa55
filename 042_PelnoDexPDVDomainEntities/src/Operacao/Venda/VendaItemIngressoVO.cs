/*
 * Maps the ticket table. Each ticket belongs to a sale item and is keyed by that item together
 * with its own Id, and the table stores the ticket's barcode and the time it was generated.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_VendaItemIngresso", Description = "Tabela de Ingressos")]
    public class VendaItemIngressoVO: PdvEntity
    {
		/// <summary>
		/// The owning item is one part of the composite key and is declared not nullable and not
		/// lazy.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cVendaItem", ForeignKey = "cVendaItem", IsNullable = false, Lazy = false)]
		public VendaItemVO VendaItem { get; set; }
		[CompositeKeyPart]
		[Column(Name = "cVendaItemIngresso", Header = "Código", IsNullable = false)]
		public Int32 Id { get; set; }
		/// <summary>
		/// The barcode is declared with a length of 60.
		/// </summary>
		[Column(Name = "CodigoBarras", Header = "Código de barras", Length = 60)]
		public String CodigoBarras { get; set; }
		[Column(Name = "DataHora", Header = "Data/Hora da geração", IsOnlyDatePart = false)]
		public DateTime DataHora { get; set; }

		public override string DefaultText
		{
			// Only a null barcode falls back to the base display text.
			get { return this.CodigoBarras ?? base.DefaultText; }
		}
	}
}
