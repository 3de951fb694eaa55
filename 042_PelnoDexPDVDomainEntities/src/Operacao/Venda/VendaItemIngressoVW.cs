/*
 * Maps the ticket view, which flattens each ticket together with its sale, item, product, price
 * and point of sale. Sale id, item number and ticket Id together form the composite key. Unlike
 * the ticket table entity, the item here is a plain int column rather than a linked object.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItemIngresso", Description = "Tabela de Ingressos")]
    public class VendaItemIngressoVW : PdvEntity
	{
		/// <summary>
		/// All three key parts are needed to pick out one ticket, since Id is marked as only one
		/// part of the key.
		/// </summary>
		[CompositeKeyPart]
        [Column(Name = "cVenda", Header = "Venda")]
        public double VendaId { get; set; }
        [CompositeKeyPart]
        [Column(Name = "cVendaItem", Header = "Item")]
        public int VendaItem { get; set; }
        [CompositeKeyPart]
        [Column(Name = "cVendaItemIngresso", Header = "Código")]
		public Int32 Id { get; set; }
        [Column(Name = "cProduto", Header = "Produto")]
        public double ProdutoId { get; set; }
        [Column(Name = "Ean", Header = "EAN")]
        public string Ean { get; set; }
        [Column(Name = "Descricao", Header = "Descrição do Produto")]
        public string Descricao { get; set; }
        [Column(Name = "CodigoBarras", Header = "Código de barras")]
		public String CodigoBarras { get; set; }
		[Column(Name = "DataHora", Header = "Data/Hora da geração", IsOnlyDatePart = false)]
		public DateTime DataHora { get; set; }
        /// <summary>
        /// The price, the point of sale id and the point of sale description come from the view
        /// alongside the ticket's own columns.
        /// </summary>
        [Column(Name = "Preco", Header = "Preço")]
        public decimal Preco { get; set; }
        [Column(Name = "cPontoVenda", Header = "Ponto de Venda")]
        public double PontoVendaId { get; set; }
        [Column(Name = "PontoVendaDescricao", Header = "Descrição do Ponto de Venda")]
        public string PontoVendaDescricao { get; set; }

		public override string DefaultText
		{
			// Shows the barcode. For example, a ticket with barcode "789100" displays as "789100".
			// A null barcode uses the base text instead.
			get { return this.CodigoBarras ?? base.DefaultText; }
		}
	}
}
