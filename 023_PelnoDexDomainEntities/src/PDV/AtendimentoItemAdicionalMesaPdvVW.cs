/*
 * Maps rows of a view of add-ons attached to sale items onto properties, one per column. A row is
 * identified by three CompositeKeyPart columns together: the sale, the item number and the add-on
 * id. Each add-on names a base product with its package quantity, and may also carry a modifier
 * product with its own package quantity.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    [Table(Name = "VwOpr_AtendimentoItemAdicionalMesaPDV", Description = "TbOpr_AtendimentoItemAdicTemp", IsView = true)]
    public class AtendimentoItemAdicionalMesaPdvVW : PelnoDexEntity
    {
        [Column(Name = "cAtendimento")]
        [CompositeKeyPart]
        public double AtendimentoId { get; set; }

        /// <summary>
        /// Item is an int while the other key parts are doubles, so a sale item number has to fit
        /// in an int. The item view uses the same cAtendimentoItem column as its key part.
        /// </summary>
        [Column(Name = "cAtendimentoItem")]
        [CompositeKeyPart]
        public int Item { get; set; }

        [Column(Name = "cAtendimentoItemAdicional")]
        [CompositeKeyPart]
        public double AtendimentoItemAdicionalId { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "cProdutoAdicionalCategoriaItem")]
        public double ProdutoAdicionalCategoriaItemId { get; set; }

        [Column(Name = "cProdutoAdicional")]
        public double ProdutoAdicionalId { get; set; }

        [Column(Name = "ProdutoAdicionalDescricao")]
        public string ProdutoAdicionalDescricao { get; set; }

        /// <summary>
        /// The base-product and modifier ids are nullable. A row with no base product or no
        /// modifier maps those properties to null.
        /// </summary>
        [Column(Name = "cProdutoBase", IsNullable = true)]
        public double? ProdutoBaseId { get; set; }

        [Column(Name = "QtdeEmbalagem")]
        public decimal QtdeEmbalagem { get; set; }

        [Column(Name = "cProdutoAdicCatgItemModificador", IsNullable = true)]
        public double? ProdutoAdicionalCategoriaItemModificadorId { get; set; }

        [Column(Name = "cProdutoAdicionalModificador", IsNullable = true)]
        public double? ProdutoAdicionalModificadorId { get; set; }

        [Column(Name = "ProdutoAdicionalModDescricao", IsNullable = false)]
        public string ProdutoAdicionalModificadorDescricao { get; set; }

        [Column(Name = "cProdutoModificador", IsNullable = true)]
        public double? ProdutoModificadorId { get; set; }

        [Column(Name = "QtdeEmbalagemModificador")]
        public decimal QtdeEmbalagemModificador { get; set; }

        [Column(Name = "ProdutoAdicionalTipo")]
        public int ProdutoAdicionalTipo { get; set; }

        [Column(Name = "ProdutoAdicionalTipoDescricao", IsNullable = true)]
        public string ProdutoAdicionalTipoDescricao { get; set; }

        /// <summary>
        /// Quantidade, Valor and ValorTotal are read from the view as they are. Nothing in this
        /// class derives ValorTotal from the other two.
        /// </summary>
        [Column(Name = "Quantidade")]
        public decimal Quantidade { get; set; }

        [Column(Name = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "ValorTotal")]
        public decimal ValorTotal { get; set; }
    }
}
