using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Tabela de Equivalência de produto embalagem.
    /// </summary>
    [Table(Name = "TbCad_ProdutoEmbalagemEquivalencia", Description = "Tabela de Equivalência de produto embalagem")]
    public class ProdutoEmbalagemEquivalenciaVO : PelnoDexEntity
    {
        #region Propriedades
        /// <summary>
        /// Id do Grupo de Equivalência do Produto.
        /// </summary> 
        [IncrementalKey]
        [Column(Name = "cProdutoEmbalagemEquivalencia", Header = "Código", Description = "Código do Grupo de Equivalência do Produto")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Descrição do Grupo do Produto.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Grupo do Produto", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Código do Produto Embalagem.
        /// </summary> 
        [BelongsTo(Name = "cProdutoEmbalagemBase", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagemBase { get; set; }

        /// <summary>
        /// Data da Alteração do Cadastro.
        /// </summary>
        [Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = false, IsOnlyDatePart = false)]
        public DateTime DataAlteracao { get; set; }

        /// <summary>
        /// Código do Usuario da Alteração do Cadastro.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Description = "Usuário da Alteração do Cadastro", IsNullable = false)]
        public UsuarioVO UsuarioAlteracao { get; set; }
        #endregion

        /// <summary>
        /// The text is the group Descricao, which is mapped as non-nullable with a length of 60. Id
        /// and the base packaging are not part of the displayed text.
        /// </summary>
        public override string DefaultText => Descricao;

        /// <summary>
        /// The search keys are group Id and Descricao only. Searching by ProdutoEmbalagemBase is
        /// not possible here, unlike in ProdutoAdicionalVO.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // A new list is built on every get, so it can be modified without changing later
                // results.
                var entity = this;  // An expression can't use a 'this', nem na Propriedade Id que é da classe Base.

                return new List<Expression<Func<object>>> {
                    () => entity.Id,
                    () => entity.Descricao
                };
            }
        }
    }
}
