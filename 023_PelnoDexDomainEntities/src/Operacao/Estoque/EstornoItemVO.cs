/*
 * Declares one persisted line of a reversal (estorno). Each row ties an AtendimentoItemVO to its
 * EstornoVO header and to a ProdutoEmbalagemVO, and keeps its own EAN, description, prices and
 * quantity. The class has no scalar Id; its key is declared on the AtendimentoItem link.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Estoque
{
    [Table(Name = "TbOpr_EstornoItem", Description = "Tabela de Itens de Estorno")]
    public class EstornoItemVO : PelnoDexEntity
    {
        /// <summary>
        /// IncrementalKey sits on this reference rather than on a scalar Id, so the line's identity
        /// comes through the AtendimentoItem link.
        /// </summary>
        [IncrementalKey]
        [BelongsTo(Name = "cEstornoItem", ForeignKey = "cAtendimentoItem")]
        public AtendimentoItemVO AtendimentoItem { get; set; }

        [BelongsTo(Name = "cEstorno", ForeignKey = "cEstorno")]
        public EstornoVO Estorno { get; set; }

        /// <summary>
        /// The packaging link is declared Lazy = true. Ean and Descricao below are plain columns
        /// stored on the row itself.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Lazy = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [Column(Name = "Ean", Header = "Ean", Description = "Ean do Produto", Length = 14)]
        public string Ean { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Produto", Length = 200)]
        public string Descricao { get; set; }

        [Column(Name = "PrecoVenda", Header = "Pr. Venda", Description = "Preço de Estorno da Embalagem do Produto")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitarioBruto")]
        public decimal ValorUnitarioBruto { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido")]
        public decimal ValorTotalLiquido { get; set; }

        /// <summary>
        /// Precision 15 with Scale 4 leaves 11 digits before the decimal point and four after it,
        /// e.g. 2.5000 packages.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Description = "Quantidade de Embalagens do Produto", Precision = 15, Scale = 4)]
        public decimal Quantidade { get; set; }
    }
}
