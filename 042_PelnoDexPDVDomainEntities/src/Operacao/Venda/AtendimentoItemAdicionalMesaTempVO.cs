/*
 * Stores one add-on chosen for a table-service item: the add-on product and its category entry, an
 * optional base product, and an optional modifier with its own product and package quantity. It
 * also holds the add-on type and its quantity, unit value and total. Three plain ids identify it:
 * the service, the item number and the add-on number. It refers to its item by value rather than
 * through an object link.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_AtendimentoItemAdicTemp", Description = "Tabela de Itens do Atendimento")]
    public class AtendimentoItemAdicionalMesaTempVO : PdvEntity
    {
        [CompositeKeyPart, Column(Name = "cAtendimento", Header = "Atendimento", IsNullable = false)]
        public double AtendimentoId { get; set; }

        /// <summary>
        /// Item is an int, matching the int? Item of AtendimentoItemTempVO, and its column carries
        /// the same item-number name. Together with AtendimentoId it names the line this add-on is
        /// attached to.
        /// </summary>
        [CompositeKeyPart, Column(Name = "cAtendimentoItem", Header = "Código do Item", IsNullable = false)]
        public int Item { get; set; }

        [CompositeKeyPart, Column(Name = "cAtendimentoItemAdicional", Header = "Código do Item Adicional", IsNullable = false)]
        public double AtendimentoItemAdicionalId { get; set; }

        [Column(Name = "cProdutoAdicionalCategoriaItem")]
        public double ProdutoAdicionalCategoriaItemId { get; set; }

        [Column(Name = "cProdutoAdicional")]
        public double ProdutoAdicionalId { get; set; }

        [Column(Name = "ProdutoAdicionalDescricao")]
        public string ProdutoAdicionalDescricao { get; set; }

        [Column(Name = "cProdutoBase", IsNullable = true)]
        public double? ProdutoBaseId { get; set; }

        [Column(Name = "QtdeEmbalagem")]
        public decimal QtdeEmbalagem { get; set; }

        [Column(Name = "cProdutoAdicCatgItemModificador", IsNullable = true)]
        public double? ProdutoAdicionalCategoriaItemModificadorId { get; set; }

        [Column(Name = "cProdutoAdicionalModificador", IsNullable = true)]
        public double? ProdutoAdicionalModificadorId { get; set; }

        [Column(Name = "ProdutoAdicionalModDescricao", IsNullable = true)]
        public string ProdutoAdicionalModificadorDescricao { get; set; }

        [Column(Name = "cProdutoModificador", IsNullable = true)]
        public double? ProdutoModificadorId { get; set; }

        /// <summary>
        /// Unlike the modifier ids, this quantity is not nullable. A row without a modifier still
        /// carries a value, 0 by default.
        /// </summary>
        [Column(Name = "QtdeEmbalagemModificador")]
        public decimal QtdeEmbalagemModificador { get; set; }

        [Column(Name = "ProdutoAdicionalTipo")]
        public int ProdutoAdicionalTipoId { get; set; }

        [Column(Name = "ProdutoAdicionalTipoDescricao", IsNullable = true)]
        public string ProdutoAdicionalTipoDescricao { get; set; }

        [Column(Name = "Quantidade")]
        public decimal Quantidade { get; set; }

        [Column(Name = "Valor")]
        public decimal Valor { get; set; }

        /// <summary>
        /// Nothing here derives ValorTotal from Quantidade and Valor; all three are stored as
        /// given.
        /// </summary>
        [Column(Name = "ValorTotal")]
        public decimal ValorTotal { get; set; }
    }
}
