using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Adicional de Embalagens.
    /// </summary>
    [Table(Name = "TbCad_ProdutoAdicional", Description = "Tabela de Adicionais de Embalagens de Produto")]
    public class ProdutoAdicionalVO : PelnoDexEntity
    {
        /// <summary>
        /// Id do Adicional de Embalagens.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cProdutoAdicional", Header = "Código")]
        public Nullable<double> Id { get; set; }

        /// <summary>
        /// Descrição.
        /// </summary>
        [Index]
        [Column(Name = "Descricao", Header = "Descrição", Length = 200)]
        public string Descricao { get; set; }

        /// <summary>
        /// Descrição da Embalagem Base.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagemBase", ForeignKey = "cProdutoEmbalagem", IsNullable = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagemBase { get; set; }

        /// <summary>
        /// Quantidade de Embalagem.
        /// </summary>
        [Column(Name = "QtdeEmbalagem", Header = "Qtde. Embalagem", Precision = 15, Scale = 4)]
        public decimal QtdeEmbalagem { get; set; }

        /// <summary>
        /// Adicional?
        /// </summary>
        [Index]
        [Column(Name = "IsAdicional", Header = "Adicional?")]
        public bool IsAdicional { get; set; }

        /// <summary>
        /// Preco do Adicional. Quando tiver mais de uma embalagem escolhida, e o adicional for Aceita Multiplos serão somados entre os selecionados.
        /// </summary>
        [Column(Name = "PrecoAdicional", Header = "Preço Adicional", Default = 0, Precision = 15, Scale = 4)]
        public decimal PrecoAdicional { get; set; }

        /// <summary>
        /// Aceita múltiplos adicionais.
        /// </summary>
        [Column(Name = "IsAceitaMultiplosAdicionais", Header = "IsAceitaMultiplosAdicionais", Default = false)]
        public bool IsAceitaMultiplosAdicionais { get; set; }

        /// <summary>
        /// Removedor?
        /// </summary>
        [Index]
        [Column(Name = "IsRemovedor", Header = "Removedor?")]
        public bool IsRemovedor { get; set; }

        /// <summary>
        /// Desconto Removedor. Quando tiver mais de uma embalagem escolhida, e o removedor for Aceita Multiplos serão somados entre os selecionados.
        /// </summary>
        [Column(Name = "DescontoRemovedor", Header = "Desconto Removedor", Default = 0, Precision = 15, Scale = 4)]
        public decimal DescontoRemovedor { get; set; }
        
        /// <summary>
        /// Aceita múltiplos removedores.
        /// </summary>
        [Column(Name = "IsAceitaMultiplosRemovedores", Header = "IsAceitaMultiplosRemovedores", Default = false)]
        public bool IsAceitaMultiplosRemovedores { get; set; }

        /// <summary>
        /// Modificador?
        /// </summary>
        [Index]
        [Column(Name = "IsModificador", Header = "Modificador?")]
        public bool IsModificador { get; set; }

        /// <summary>
        /// Categoria Modificador.
        /// </summary>
        [BelongsTo(Name = "cProdutoAdicionalCategoriaModificador", ForeignKey = "cProdutoAdicionalCategoria", IsNullable = true)]
        public ProdutoAdicionalCategoriaVO ProdutoAdicionalCategoriaModificador { get; set; }

        /// <summary>
        /// Preco do Modificador. Para 1/2 Pizza ficaria assim: Embalagem Pizza Broto (Tabela de preço do adicional = Qtd 1, IsRemovedor = 1). 
        /// Após isso, adiciona um Adicional com quantidade 1, IsModificador = 1, Categoria Modificador = Tabela do preço do adicional, PrecoModificador = valor da metade da pizza, IsAceitaMultiplosAdicionais = Yes.
        /// ===Baseado na descrição
        /// </summary>
        [Column(Name = "PrecoModificador", Header = "Preço Modificador", Default = 0, Precision = 15, Scale = 4)]
        public decimal PrecoModificador { get; set; }

        /// <summary>
        /// Adicional está inativo.
        /// </summary>
        [Index]
        [Column(Name = "IsInativo", Header = "Inativo?", Default = false)]
        public bool IsInativo { get; set; }

        #region "Propriedades Próprias"
        /// <summary>
        /// Visualizar por:
        /// Descrição do adicional,
        /// ou descrição da embalagem base.
        /// </summary>
        public override string DefaultText { get { return !Descricao.IsEmpty() ? Descricao : ProdutoEmbalagemBase?.DefaultText ?? base.DefaultText; } }
        /// <summary>
        /// Buscar por:
        /// Id do Adicional,
        /// Descrição do Adicional,
        /// e na Embalagem Base.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            // Each entry is a lambda whose member path names something to search on. The paths are
            // captured as expression trees, so nothing runs here. ProdutoEmbalagemBase.Descricao
            // may be read even when ProdutoEmbalagemBase is null, because the expression is only
            // inspected, not run.
            get
            {
                // A local copy of this is captured so each lambda closes over a variable, and the
                // expression reads as entity.Member. The search keys are Id, Descricao and the
                // base packaging's Descricao.
                var entity = this; // An expression can't use a 'this', nem na Propriedade Id que é da classe Base.

                // A new list is built on every get, so callers may change it without affecting
                // later reads.
                return new List<Expression<Func<object>>> {
                    () => entity.Id,
                    () => entity.Descricao,
                    () => entity.ProdutoEmbalagemBase.Descricao
                };
            }
        }
        /// <summary>
        /// Delegates to DefaultText. Like DefaultText, this falls back from Descricao to the base
        /// packaging text and then to base.DefaultText, so it can still return something when
        /// Descricao is empty and ProdutoEmbalagemBase is null.
        /// </summary>
        public override String ToString() { return this.DefaultText; }
        #endregion
    }
}
