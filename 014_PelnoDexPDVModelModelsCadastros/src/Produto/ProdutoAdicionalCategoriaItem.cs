/*
 * Links an add-on product to an add-on category. It holds price and quantity fields for three
 * roles (add-on, remover and modifier), each with its own flag and amount, plus switches that
 * allow multiple add-ons or removers. ToString prefers ProdutoAdicionalDescricao over the base
 * text.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    public class ProdutoAdicionalCategoriaItem : Entity
    {
        [Column("cProdutoAdicionalCategoriaItem")]
        public double Id { get; set; }
        [Column("cProdutoAdicional")]
        public double ProdutoAdicionalId { get; set; }
        public string ProdutoAdicionalDescricao { get; set; }
        [Column("cProdutoAdicionalCategoria")]
        public double ProdutoAdicionalCategoriaId { get; set; }
        [Column("cProdutoEmbalagemBase")]
        public double? ProdutoEmbalagemBaseId { get; set; }
        /// <summary>
        /// This is a non-nullable decimal, even though the packaging base link beside it may be
        /// null.
        /// </summary>
        public decimal QtdeEmbalagem { get; set; }
        public bool IsAdicional { get; set; }
        public decimal PrecoAdicional { get; set; }
        public bool IsAceitaMultiplosAdicionais { get; set; }
        public bool IsRemovedor { get; set; }
        public decimal DescontoRemovedor { get; set; }
        public bool IsAceitaMultiplosRemovedores { get; set; }
        public bool IsModificador { get; set; }
        public decimal PrecoModificador { get; set; }
        /// <summary>
        /// This nullable link to another category, tagged cProdutoAdicionalCategoriaModificador,
        /// sits beside the required cProdutoAdicionalCategoria link above.
        /// ProdutoAdicionalCategoriaModificadorItem reuses this whole shape by inheritance.
        /// </summary>
        [Column("cProdutoAdicionalCategoriaModificador")]
        public double? ProdutoAdicionalCategoriaModificadorId { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.ProdutoAdicionalDescricao ?? base.ToString();
    }
}
