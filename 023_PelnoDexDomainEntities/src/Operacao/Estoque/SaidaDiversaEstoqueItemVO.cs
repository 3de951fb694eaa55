/*
 * Declares one line of a miscellaneous stock exit. The line belongs to a SaidaDiversaEstoqueVO
 * header, points to a ProdutoEmbalagemVO, and stores EAN, description, quantity, unit cost and
 * line total on the row. DefaultText reports the line by its description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Estoque
{
    [Table(Name = "TbOpr_SaidaDiversaEstoqueItem", Description = "Saida Diversa Estoque Item")]
    public class SaidaDiversaEstoqueItemVO : PelnoDexEntity
    {
        /// <summary>
        /// Unlike the estorno item, this line has its own incremental Id. The protected setter
        /// keeps callers from assigning it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cSaidaDiversaEstoqueItem", Header = "Código", Description = "Código de Saida")]
        public Double? Id { get; protected set; }

        /// <summary>
        /// The parent link is declared non-nullable and not lazy, so every line is declared to
        /// carry its header.
        /// </summary>
        [BelongsTo(Name = "cSaidaDiversaEstoque", ForeignKey = "cSaidaDiversaEstoque", Description = "Código da Saida Diversa Estoque", IsNullable = false, Lazy = false)]
        public SaidaDiversaEstoqueVO SaidaDiversaEstoque { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Lazy = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [Column(Name = "Ean", Header = "Ean", Description = "Ean do Produto", Length = 14)]
        public string Ean { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Produto", Length = 200)]
        public string Descricao { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade", Description = "Quantidade de Embalagens do Produto", Precision = 15, Scale = 4)]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Precision 20 with Scale 4 gives 16 integer digits. IsNullable = false with Default = 0
        /// means a line written without a cost stores zero rather than null.
        /// </summary>
        [Column(Name = "PrecoCusto", Header = "Pr. Custo", Description = "Preço Custo da Embalagem do Produto", Precision = 20, Scale = 4, IsNullable = false, Default = 0)]
        public decimal PrecoCusto { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total", Description = "Valor Total do item da Saida Diversa de Estoque", Default = 0)]
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// Returns Descricao unchanged, so a line whose description was never set reports null.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return Descricao;
            }
        }
    }
}
