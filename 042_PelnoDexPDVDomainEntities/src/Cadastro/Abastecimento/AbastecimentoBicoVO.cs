/*
 * Maps table TbCad_AbastecimentoBico to an entity with an Id key part, three optional text columns
 * and a Produto read through the cProduto column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento
{
    [Table(Name = "TbCad_AbastecimentoBico", Description = "Bicos")]
    public class AbastecimentoBicoVO : PdvEntity
    {
        /// <summary>
        /// Id is a non-nullable double, so an entity that was never filled in reads 0.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAbastecimentoBico", Header = "Código")]
        public double Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        [Column(Name = "Bico", Header = "Bico", Length = 10, IsNullable = true)]
        public string Bico { get; set; }

        [Column(Name = "BicoAlternativo", Header = "Bico Alternativo", Length = 10, IsNullable = true)]
        public string BicoAlternativo { get; set; }

        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Header = "Produto", IsNullable = true, Lazy = false)]
        public ProdutoVO Produto { get; set; }

        /// <summary>
        /// Falls back to the base text only when Descricao is null; an empty Descricao is returned
        /// as is.
        /// </summary>
        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
