/*
 * Reads add-on category items for the point of sale from the
 * VwCad_ProdutoAdicionalCategoriaItemPDV view, whose definition is named by Resource. Each row
 * links one item to its add-on product and its category. It carries three flags (add-on, remover,
 * modifier), each with its own price or discount, plus a flag for whether several can be picked.
 * ProdutoAdicionalCategoriaItemModificadorPdvVW inherits all of these members and changes only the
 * view name.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwCad_ProdutoAdicionalCategoriaItemPDV", IsView = true, Resource = "View.VwCad_ProdutoAdicionalCategoriaItemPDV.sql")]
    public class ProdutoAdicionalCategoriaItemPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// Id is the only key part, so the add-on product and category ids are plain columns and
        /// can repeat across rows.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProdutoAdicionalCategoriaItem")]
        public double Id { get; set; }

        [Column(Name = "cProdutoAdicional")]
        public double ProdutoAdicionalId { get; set; }

        [Column(Name = "ProdutoAdicionalDescricao")]
        public string ProdutoAdicionalDescricao { get; set; }

        [Column(Name = "cProdutoAdicionalCategoria")]
        public double ProdutoAdicionalCategoriaId { get; set; }

        [Column(Name = "ProdutoAdicionalCategoriaDescricao")]
        public string ProdutoAdicionalCategoriaDescricao { get; set; }

        /// <summary>
        /// Nullable, so an item need not name a base packaging, while QtdeEmbalagem beside it is a
        /// non-nullable decimal.
        /// </summary>
        [Column(Name = "cProdutoEmbalagemBase")]
        public double? ProdutoEmbalagemBaseId { get; set; }

        [Column(Name = "QtdeEmbalagem")]
        public decimal QtdeEmbalagem { get; set; }

        [Column(Name = "IsAdicional")]
        public bool IsAdicional { get; set; }

        [Column(Name = "PrecoAdicional")]
        public decimal PrecoAdicional { get; set; }

        [Column(Name = "IsAceitaMultiplosAdicionais")]
        public bool IsAceitaMultiplosAdicionais { get; set; }

        /// <summary>
        /// Removers carry a DescontoRemovedor discount, where add-ons and modifiers carry a price.
        /// </summary>
        [Column(Name = "IsRemovedor")]
        public bool IsRemovedor { get; set; }

        [Column(Name = "DescontoRemovedor")]
        public decimal DescontoRemovedor { get; set; }

        [Column(Name = "IsAceitaMultiplosRemovedores")]
        public bool IsAceitaMultiplosRemovedores { get; set; }

        [Column(Name = "IsModificador")]
        public bool IsModificador { get; set; }

        [Column(Name = "PrecoModificador")]
        public decimal PrecoModificador { get; set; }

        /// <summary>
        /// Nullable, unlike ProdutoAdicionalCategoriaId, so an item may have no modifier category.
        /// The description column next to it is read from the same view.
        /// </summary>
        [Column(Name = "cProdutoAdicionalCategoriaModificador")]
        public double? ProdutoAdicionalCategoriaModificadorId { get; set; }

        [Column(Name = "ProdutoAdicionalCategoriaModificadorDescricao")]
        public string ProdutoAdicionalCategoriaModificadorDescricao { get; set; }

        [Column(Name = "IsInativo")]
        public bool IsInativo { get; set; }
    }
}
