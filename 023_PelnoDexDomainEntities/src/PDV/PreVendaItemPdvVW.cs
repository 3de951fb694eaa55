/*
 * Exposes pre-sale items for the point of sale through the VwOpr_PreVendaItemPDV view, whose
 * definition is named by its Resource entry. Each row ties an item number to its sale, company and
 * product, and carries the prices, discounts, surcharges, quantity and totals.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwOpr_PreVendaItemPDV", Description = "TbOpr_AtendimentoItem", IsView = true, Resource = "View.VwOpr_PreVendaItemPDV.sql")]
    public class PreVendaItemPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// AtendimentoId and Item together form the key, so an item number only has to be unique
        /// within one sale.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimento")]
        public double AtendimentoId { get; set; }
        [CompositeKeyPart]
        [Column(Name = "cAtendimentoItem")]
        public int Item { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        [Column(Name = "EAN")]
        public string Ean { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// Every price, discount, surcharge, quantity and total is a non-nullable decimal, so none
        /// of them can hold null here.
        /// </summary>
        [Column(Name = "PrecoVenda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "PrecoUnitarioBruto")]
        public decimal PrecoUnitarioBruto { get; set; }

        [Column(Name = "PrecoUnitarioLiquido")]
        public decimal PrecoUnitarioLiquido { get; set; }

        [Column(Name = "DescontoValor")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "DescontoPercentual")]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "AcrescimoValor")]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "AcrescimoPercentual")]
        public decimal AcrescimoPercentual { get; set; }

        [Column(Name = "Quantidade")]
        public decimal Quantidade { get; set; }

        [Column(Name = "PrecoTotalBruto")]
        public decimal PrecoTotalBruto { get; set; }

        [Column(Name = "PrecoTotalLiquido")]
        public decimal PrecoTotalLiquido { get; set; }

        /// <summary>
        /// VendedorId is nullable, unlike the sale, company and product ids, so an item may have no
        /// seller.
        /// </summary>
        [Column(Name = "cVendedor")]
        public double? VendedorId { get; set; }
    }
}
