using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Enums.Produto;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    /// <summary>
    /// Add-on of a sale item (restaurant): an extra, a removal or a modifier picked from the
    /// product's add-on categories, with the package it moves in stock and its value.
    /// </summary>
    [Table(Name = "TbOpr_AtendimentoItemAdicional", Description = "Tabela de Adicionais dos Itens do Atendimento")]
    public class AtendimentoItemAdicionalVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cAtendimentoItemAdicional", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Composite key with the item, so the incremented Id numbers the add-ons within it.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", Description = "Item do Atendimento", IsNullable = false)]
        public AtendimentoItemVO AtendimentoItem { get; set; }

        [BelongsTo(Name = "cProdutoAdicionalCategoriaItem", ForeignKey = "cProdutoAdicionalCategoriaItem", IsNullable = false)]
        public ProdutoAdicionalCategoriaItemVO ProdutoAdicionalCategoriaItem { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagemBase", ForeignKey = "cProdutoEmbalagem", IsNullable = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagemBase { get; set; }

        [Column(Name = "QtdeEmbalagem", Header = "Qtde. Embalagem", Precision = 15, Scale = 4, Default = 0)]
        public decimal QtdeEmbalagem { get; set; }

        /// <summary>
        /// For a modifier: the category item chosen in place of the base one, and its package.
        /// </summary>
        [BelongsTo(Name = "cProdutoAdicCatgItemModificador", ForeignKey = "cProdutoAdicionalCategoriaItem", IsNullable = true)]
        public ProdutoAdicionalCategoriaItemVO ProdutoAdicionalCategoriaItemModificador { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagemModificador", ForeignKey = "cProdutoEmbalagem", IsNullable = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagemModificador { get; set; }

        [Column(Name = "QtdeEmbalagemModificador", Header = "Qtde. Embalagem Modificador", Precision = 15, Scale = 4, Default = 0)]
        public decimal QtdeEmbalagemModificador { get; set; }

        [Column(Name = "ProdutoAdicionalTipo", Header = "Tipo")]
        public ProdutoAdicionalTipoEnum ProdutoAdicionalTipo { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
        public decimal Quantidade { get; set; }

        [Column(Name = "Valor", Header = "Valor", Scale = 4)]
        public decimal Valor { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        public override string DefaultText => ProdutoAdicionalCategoriaItem?.DefaultText ?? base.DefaultText;
    }
}
