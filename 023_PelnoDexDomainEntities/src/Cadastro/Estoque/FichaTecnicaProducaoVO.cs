namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    #region usings

    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    #endregion usings

    /// <summary>
    /// Entidade para Tabela de Fichas Técnicas de Produção
    /// </summary>
    [Table(Name = "TbCad_FichaTecnicaProducao", Description = "Tabela de Fichas Técnicas de Produção")]
    public class FichaTecnicaProducaoVO : PelnoDexEntity
    {
        #region propriedades

        /// <summary>
        /// The key is generated incrementally by the database. It stays null until the entity has
        /// been persisted.
        /// </summary>
        [IncrementalKey, Column(Name = "cFichaTecnicaProducao", Header = "Código")]
        public Nullable<double> Id { get; set; }

        /// <summary>
        /// Busca ou atribui o Produto.
        /// </summary>
        /// <value>
        /// O Produto.
        /// </value>
        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto")]
        public ProdutoVO Produto { get; set; }

        /// <summary>
        /// This defaults to false, so a recipe is treated as unit production unless it is marked as
        /// batch.
        /// </summary>
        [Column(Name = "IsProducaoLote", Header = "Produção em Lote?", Default = false)]
        public bool IsProducaoLote { get; set; }

        #endregion propriedades

        #region propriedades

        /// <summary>
        /// These expressions name the members used to build the default text and lookups: the code
        /// and the product description.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The instance is captured in a local so that the expression trees reference a
                // variable rather than "this".
                FichaTecnicaProducaoVO entity = this;
                return new List<Expression<Func<object>>>
                {
                    () => entity.Id,
                    () => entity.Produto.Descricao
                };
            }
        }

        /// <summary>
        /// Both Produto and Descricao are checked for null. When either the product or its
        /// description is null, it falls back to the base text.
        /// </summary>
        public override string DefaultText => Produto?.Descricao != null ? Produto.Descricao : base.DefaultText;

        #endregion propriedades
    }
}
