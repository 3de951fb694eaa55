/*
 * Links one add-on product to an add-on category, with its own incremental key and an indexed
 * inactive flag. It builds its text from the add-on's description or, failing that, from its base
 * package.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Class ProdutoAdicionalCategoriaItemVO
    /// </summary>
    [Table(Name = "TbCad_ProdutoAdicionalCategoriaItem", Description = "Tabela de Adicionais de Embalagens de Produto")]
    public class ProdutoAdicionalCategoriaItemVO : PelnoDexEntity
    {
        /// <summary>
        /// Código do Item da Categoria de Produto Adicional
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cProdutoAdicionalCategoriaItem", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cProdutoAdicionalCategoria", ForeignKey = "cProdutoAdicionalCategoria")]
        public ProdutoAdicionalCategoriaVO ProdutoAdicionalCategoria { get; set; }

        [BelongsTo(Name = "cProdutoAdicional", ForeignKey = "cProdutoAdicional")]
        public ProdutoAdicionalVO ProdutoAdicional { get; set; }

        #region [ Custom Code - Hand Written 3.x ]

        [Index]
        [Column(Name = "IsInativo", Header = "Inativo?", Default = false)]
        public bool IsInativo { get; set; }

        #endregion

        #region [ Custom Code - Hand Written 3.x ]

        /// <summary>
        /// Three expressions in order: the add-on Id, the add-on description and the base package
        /// description. None of them is evaluated here.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var entity = this;

                return new Expression<Func<object>>[]
                {
                    () => entity.ProdutoAdicional.Id
                    , () => entity.ProdutoAdicional.Descricao
                    , () => entity.ProdutoAdicional.ProdutoEmbalagemBase.Descricao
                };
            }
        }

        /// <summary>
        /// When IsEmpty reports the add-on description empty, this falls back to the base package
        /// description, and to base.DefaultText if that package or its description is null.
        /// Otherwise it returns the add-on description. ProdutoAdicional itself must be set.
        /// </summary>
        public override string DefaultText => ProdutoAdicional.Descricao.IsEmpty() ? ProdutoAdicional.ProdutoEmbalagemBase?.Descricao ?? base.DefaultText :  ProdutoAdicional.Descricao;

        /// <summary>
        /// Gives the same text as DefaultText, so the same fallbacks and the same need for
        /// ProdutoAdicional apply.
        /// </summary>
        public override string ToString()
        {
            return DefaultText;
        }

        #endregion
    }
}
