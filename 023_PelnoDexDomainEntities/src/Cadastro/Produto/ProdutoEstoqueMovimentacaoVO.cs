/*
 * Maps a stored table of individual stock movements, each keyed only by the string Id, the one
 * property marked CompositeKeyPart. Company, product and packaging are held as raw int columns
 * rather than linked entities, and the product description and unit are copied into columns of
 * their own. As a result DefaultText reads a stored value instead of a linked object. Tipo and
 * DataHora carry Index.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoEstoqueMovimentacao", Description = "View de Movimentações de Estoque de Embalagens")]
    public class ProdutoEstoqueMovimentacaoVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "Id")]
        public string Id { get; set; }

        [Index]
        [Column(Name = "cTipo")]
        public int Tipo { get; set; }

        [Column(Name = "TipoDescricao")]
        public string TipoDescricao { get; set; }

        /// <summary>
        /// These are plain int columns, not BelongsTo links, so no related company or product
        /// object comes with the row; each holds 0 in a new instance.
        /// </summary>
        [Column(Name = "cEmpresa")]
        public int IdEmpresa { get; set; }

        [Column(Name = "cProduto")]
        public int IdProduto { get; set; }

        [Column(Name = "cProdutoEmbalagem")]
        public int IdProdutoEmbalagem { get; set; }

        [Column(Name = "DescricaoProduto", Length = 200)]
        public string DescricaoProduto { get; set; }

        [Column(Name = "UN")]
        public string UN { get; set; }

        [Index]
        [Column(Name = "DataHora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "Entradas", Scale = 4)]
        public decimal Entradas { get; set; }

        [Column(Name = "Saidas", Scale = 4)]
        public decimal Saidas { get; set; }

        [Column(Name = "QtdeEmbalagem", Scale = 4)]
        public decimal QtdeEmbalagem { get; set; }

        [Column(Name = "EstoqueFator", Scale = 4)]
        public decimal EstoqueFator { get; set; }

        /// <summary>
        /// Returns the stored description as is; it is null until set, because nothing in this
        /// class assigns it.
        /// </summary>
        public override string DefaultText => DescricaoProduto;

        /// <summary>
        /// The packaging id and the stored description take part in the default text expressions.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Both members belong to this instance, so evaluating these expressions needs no
                // related object to be loaded.
                return new List<Expression<Func<object>>>
                {
                    () => IdProdutoEmbalagem,
                    () => DescricaoProduto
                };
            }
        }
    }
}
