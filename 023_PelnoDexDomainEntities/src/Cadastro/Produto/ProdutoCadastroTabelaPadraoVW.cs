/*
 * Maps the view VwCad_ProdutoCadastroTabelaPadrao, loaded from a SQL resource, to an entity keyed
 * by its stock entry's package link. It has optional links to price formation, product reference
 * and preferred package, plus flags for an active promotion and for an image.
 * PesquisarTrechoFiltro is marked as app-computed instead of plain view data. DefaultText and
 * DefaultTextExpressions follow the same ProdutoEstoque.ProdutoEmbalagem chain as the Tabela Dois
 * view.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// View de Consulta de Produtos Da Tabela Padrao Com Estoque.
    /// </summary>
    [Table(Name = "VwCad_ProdutoCadastroTabelaPadrao", Description = "View de Consulta de Produtos Da Tabela Padrao Com Estoque", IsView = true, Resource = "VwCad_ProdutoCadastroTabelaPadrao.sql")]
    public class ProdutoCadastroTabelaPadraoVW : PelnoDexEntity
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
        /// Produto Referencia.
        /// </summary>
        [BelongsTo(Name = "cProdutoReferencia", ForeignKey = "cProdutoReferencia", IsNullable = true)]
        public ProdutoReferenciaVO ProdutoReferencia { get; set; }

        /// <summary>
        /// Produto Embalagem Preferencia.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagemPreferencia", ForeignKey = "cProdutoEmbalagemPreferencia", IsNullable = true)]
        public ProdutoEmbalagemPreferenciaVO ProdutoEmbalagemPreferencia { get; set; }

        /// <summary>
        /// Promoção Ativa?
        /// </summary>
        [Column(Name = "IsPromocaoAtiva", Header = "Promoção Ativa?", Default = false)]
        public bool IsPromocaoAtiva { get; set; }

        /// <summary>
        /// Contém Imagem?
        /// </summary>
        [Column(Name = "HasImagem", Header = "Contém Imagem", Default = false)]
        public bool HasImagem { get; set; }

        /// <summary>
        /// Pesquisar Trecho Filtro.        
        /// </summary>
        [Column(Name = "PesquisarTrechoFiltro", Header = "PesquisarTrechoFiltro", IsAppComputed = true)]
        public bool PesquisarTrechoFiltro { get; set; }


        /// <summary>
        /// Delegates straight to the package's DefaultText with no check on Produto, unlike the
        /// Tabela Dois view, which falls back to the package Id. ProdutoEstoque and
        /// ProdutoEmbalagem must be loaded, or reading it throws NullReferenceException.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return this.ProdutoEstoque.ProdutoEmbalagem.DefaultText;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The local copy lets the lambdas capture the entity as a variable, so each
                // expression tree keeps the whole navigation path from the stock entry down to the
                // member.
                var entity = this;
                // Returns a fixed three-element array instead of a list. It still satisfies
                // IEnumerable and names the same package Id, description and unit abbreviation
                // paths as the Tabela Dois view.
                return new Expression<Func<object>>[]
                        {
                            () => entity.ProdutoEstoque.ProdutoEmbalagem.Id,
                            () => entity.ProdutoEstoque.ProdutoEmbalagem.Descricao,
                            () => entity.ProdutoEstoque.ProdutoEmbalagem.ProdutoUnidade.Sigla
                        };
            }
        }

    }
}
