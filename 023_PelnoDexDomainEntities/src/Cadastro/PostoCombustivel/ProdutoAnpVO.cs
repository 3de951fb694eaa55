/*
 * Maps a product row of table TbCad_ProdutoAnp that holds only an Id and a description of up to
 * 300 characters, and shows that description as its display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.PostoCombustivel
{
  [Table(Name = "TbCad_ProdutoAnp", Description = "Tabela de Cadastro Produtos da ANP")]
  public class ProdutoAnpVO : PelnoDexEntity
  {
    #region Propriedades da Classe

    [IncrementalKey]
    [Column(Name = "cProdutoAnp", Header = "Código")]
    public virtual double? Id { get; protected set; }

    [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 300)]
    public virtual string Descricao { get; set; }

    #endregion

    #region Interface Implementation

    public override string DefaultText
    {
      get
      {
        // Descricao is returned with no fallback to base.DefaultText, so a null Descricao gives a
        // null display text.
        return Descricao;
      }
    }

    public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
    {
        get
        {
            // The local is named produtoEmbalagem; the lambdas capture it and so read Id and
            // Descricao of this instance.
            var produtoEmbalagem = this;

            return new Expression<Func<object>>[]
                   {
                     () => produtoEmbalagem.Id,
                     () => produtoEmbalagem.Descricao
                   }.ToList();
        }
    }

    #endregion
  }
}
