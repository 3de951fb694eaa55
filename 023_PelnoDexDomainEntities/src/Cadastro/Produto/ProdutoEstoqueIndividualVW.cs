/*
 * Describes one row of a database view, flagged IsView with a Resource naming its SQL script, that
 * holds per-product, per-company stock totals as decimal columns. Product and company are the two
 * properties marked CompositeKeyPart, and each is linked through its own foreign key column. The
 * class only carries data and takes its display text from the linked product.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "VwCad_ProdutoEstoqueIndividual", Description = "View de Estoque Individual de Embalagens", IsView = true, Resource = "View.VwCad_ProdutoEstoqueIndividual.sql")]
    public class ProdutoEstoqueIndividualVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cProduto", Description = "Código do Produto", ForeignKey = "cProduto")]
        public ProdutoVO Produto { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", Description = "Código da Empresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [Column(Name = "EntradasNFe")]
        public decimal EntradasNFe { get; set; }

        [Column(Name = "SaidasNFe")]
        public decimal SaidasNFe { get; set; }

        [Column(Name = "SaidasECF")]
        public decimal SaidasECF { get; set; }

        [Column(Name = "Venda")]
        public decimal Venda { get; set; }

        [Column(Name = "EstoqueInicial")]
        public decimal EstoqueInicial { get; set; }

        [Column(Name = "EntradaEstoque")]
        public decimal EntradaEstoque { get; set; }

        [Column(Name = "SaidasEstoque")]
        public decimal SaidasEstoque { get; set; }

        /// <summary>
        /// Only CompraNaoFiscal, Condicional and Estorno declare Default = 0; the other decimal
        /// columns of this view give no default.
        /// </summary>
        [Column(Name = "CompraNaoFiscal", Default = 0)]
        public decimal CompraNaoFiscal { get; set; }

        [Column(Name = "Condicional", Default = 0)]
        public decimal Condicional { get; set; }

        [Column(Name = "Estorno", Default = 0)]
        public decimal Estorno { get; set; }

        [Column(Name = "EstoqueAtual")]
        public decimal EstoqueAtual { get; set; }

        /// <summary>
        /// Reads through the linked product, so Produto must be set before this is read; a null
        /// Produto makes this throw NullReferenceException.
        /// </summary>
        public override string DefaultText => Produto.DefaultText;

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Builds a new list of expression trees on every read; Produto is not dereferenced
                // here, only when a consumer compiles or evaluates the expressions.
                return new List<Expression<Func<object>>>
                {
                    () => Produto.Id,
                    () => Produto.Descricao
                };
            }
        }
    }
}
