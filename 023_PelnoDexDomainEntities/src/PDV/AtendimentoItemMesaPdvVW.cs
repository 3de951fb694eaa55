/*
 * Maps rows of a view of sale items for table service onto properties, one per column, keyed by
 * sale, Tipo and item number together. Prices come as unit and total values, each in a gross and a
 * net form, and discounts and surcharges come both as a value and as a percentage. Every figure is
 * read as stored, and this class derives none of them from the others.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using System;
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// Besides the view name, this Table attribute carries a Resource naming a .sql entry for the
    /// view. It is the only mapping in this set with one.
    /// </summary>
    [Table(Name = "VwOpr_AtendimentoItemMesaPDV", Description = "TbOpr_AtendimentoItemTemp", IsView = true, Resource = "View.VwOpr_AtendimentoItemMesaPDV.sql")]
    public class AtendimentoItemMesaPdvVW : PelnoDexEntity
    {
        [Column(Name = "cAtendimento")]
        [CompositeKeyPart]
        public double AtendimentoId { get; set; }

        [Column(Name = "Tipo", Header = "Tipo")]
        [CompositeKeyPart]
        public int Tipo { get; set; }

        /// <summary>
        /// Add-on rows share cAtendimento and cAtendimentoItem with this view, so they match an
        /// item through AtendimentoId and Item. The add-on view has no Tipo column to match on.
        /// </summary>
        [Column(Name = "cAtendimentoItem")]
        [CompositeKeyPart]
        public int Item { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        [Column(Name = "EAN")]
        public string Ean { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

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

        [Column(Name = "IsCancelado")]
        public bool IsCancelado { get; set; }

        [Column(Name = "IsKit")]
        public bool IsKit { get; set; }

        /// <summary>
        /// ProdutoPrincipalId is nullable and maps to null when the view gives no principal product
        /// for a row.
        /// </summary>
        [Column(Name = "cProdutoPrincipal")]
        public double? ProdutoPrincipalId { get; set; }

        /// <summary>
        /// DataHora, the seller, the point of sale and the table order id are all nullable, so any
        /// of them may be absent on a row.
        /// </summary>
        [Column(Name = "DataHora")]
        public DateTime? DataHora { get; set; }

        [Column(Name = "cVendedor")]
        public double? VendedorId { get; set; }

        [Column(Name = "cPontoVenda")]
        public double? PontoVendaId { get; set; }

        [Column(Name = "cAtendimentoMesaPedido")]
        public double? AtendimentoMesaPedidoId { get; set; }

        [Column(Name = "Observacao")]
        public string Observacao { get; set; }

        /// <summary>
        /// HasAdicional is read from the view as a flag. This class does not compute it from add-on
        /// rows.
        /// </summary>
        [Column(Name = "HasAdicional")]
        public bool HasAdicional { get; set; }
    }
}
