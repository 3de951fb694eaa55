using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Cadastro de Kit de Embalagens.
    /// </summary>
    [Table(Name = "TbCad_ProdutoEmbalagemKit", Description = "Tabela de Kit de Embalagens")]
    public class ProdutoEmbalagemKitVO : PelnoDexEntity
    {
        #region Propriedades
        /// <summary>
        /// Id Produto Embalagem Kit.
        /// </summary> 
        [IncrementalKey]
        [Column(Name = "cProdutoEmbalagemKit", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Produto kit.
        /// </summary> 
        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto")]
        public ProdutoVO Produto { get; set; }

        /// <summary>
        /// Produto Embalagem Kit.
        /// </summary> 
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Quantidade do Kit.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Precision = 15, Scale = 4)]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Preço da Venda Unitário.
        /// </summary>
        [Column(Name = "PrecoVendaUnitario", Header = "Pr. Venda Un.", Precision = 15, Scale = 2)]
        public decimal PrecoVendaUnitario { get; set; }
        
        /// <summary>
        /// IsPrecoEmbalagem.
        /// </summary> 
        [Column(Name = "IsPrecoEmbalagem", Header = "IsPrecoEmbalagem", Default = false)]
        public bool IsPrecoEmbalagem { get; set; }
	    #endregion
    }
}
