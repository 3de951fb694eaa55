/*
 * Maps the view VwCad_ProdutoCadastroTabelaDois, loaded from a SQL resource, to an entity keyed by
 * its stock entry's package link. Each row pairs that stock entry with an optional price formation
 * and an optional preferred package. It adds the second price table's sale price, stored with 20
 * digits and 4 decimals. Both DefaultText and DefaultTextExpressions reach the product through
 * ProdutoEstoque.ProdutoEmbalagem.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// View de Consulta de Produtos Da Tabela Dois Com Estoque.
    /// </summary>
    [Table(Name = "VwCad_ProdutoCadastroTabelaDois", Description = "View de Consulta de Produtos Da Tabela Dois Com Estoque", IsView = true, Resource = "VwCad_ProdutoCadastroTabelaDois.sql")]
    public class ProdutoCadastroTabelaDoisVW : PelnoDexEntity
    {
        /// <summary>
        /// Produtos do Estoque.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEstoqueVO ProdutoEstoque { get; set; }

        /// <summary>
        /// Formação do Preço.
        /// </summary>
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", IsNullable = true)]
        public FormacaoPrecoVO FormacaoPreco { get; set; }

        /// <summary>
        /// Produto Embalagem Preferencia.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagemPreferencia", ForeignKey = "cProdutoEmbalagemPreferencia", IsNullable = true)]
        public ProdutoEmbalagemPreferenciaVO ProdutoEmbalagemPreferencia { get; set; }

        /// <summary>
        /// Preço de Venda da Tabela Dois.
        /// </summary>
        [Column(Name = "PrecoVendaTabelaDois", Header = "Pr. Venda Tabela 2", Precision = 20, Scale = 4)]
        public decimal PrecoVendaTabelaDois { get; set; }

        /// <summary>
        /// Needs ProdutoEstoque and its ProdutoEmbalagem loaded; reading it while either is null
        /// throws NullReferenceException.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                // When the package's Produto was not loaded, the text of the package Id is used
                // instead of the package's DefaultText, so a package with Id 12 and no Produto
                // shows as 12.
                return this.ProdutoEstoque.ProdutoEmbalagem.Produto == null ? this.ProdutoEstoque.ProdutoEmbalagem.Id.ToString() : this.ProdutoEstoque.ProdutoEmbalagem.DefaultText;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Copying the entity into a local lets the lambdas below capture it as a variable,
                // so each expression tree records the full member chain, for example
                // ProdutoEstoque, ProdutoEmbalagem, ProdutoUnidade, Sigla.
                var entity = this;
                // Lists three paths tied to this row's text: the package Id, the package
                // description and the unit abbreviation.
                return new List<Expression<Func<object>>> {
                    () => entity.ProdutoEstoque.ProdutoEmbalagem.Id,
                    () => entity.ProdutoEstoque.ProdutoEmbalagem.Descricao,
                    () => entity.ProdutoEstoque.ProdutoEmbalagem.ProdutoUnidade.Sigla
                };
            }
        }
    }
}
