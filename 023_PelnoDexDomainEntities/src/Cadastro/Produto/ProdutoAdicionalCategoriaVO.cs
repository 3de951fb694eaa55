/*
 * Maps an add-on product category with an incremental key, an indexed description of up to 200
 * characters and an indexed inactive flag. It uses the description as its text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Class ProdutoAdicionalCategoriaVO
    ///
    /// </summary>
    [Table(Name = "TbCad_ProdutoAdicionalCategoria", Description = "Tabela de Categorias de Produtos Adicionais")]
    public class ProdutoAdicionalCategoriaVO : PelnoDexEntity
    {
        /// <summary>
        /// Código da Categoria de Produto Adicional
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cProdutoAdicionalCategoria", Header = "Código")]
        public double? Id { get; set; }

        [Index]
        [Column(Name = "Descricao", Header = "Descrição", Length = 200)]
        public string Descricao { get; set; }


        [Index]
        [Column(Name = "IsInativo", Header = "Inativo?", Default = false)]
        public bool IsInativo { get; set; }

        /// <summary>
        /// The array goes through ToList, so callers get a List of two expressions, Id then
        /// Descricao, built fresh on each get.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var entity = this;

                return new Expression<Func<object>>[]
                {                    
                    () => entity.Id,
                    () => entity.Descricao
                }.ToList();
            }
        }


        /// <summary>
        /// Only null falls back to base.DefaultText. An empty description is returned as it is,
        /// since ?? tests for null alone.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
