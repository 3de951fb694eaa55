/*
 * Maps a fuel tank to table TbCad_PostoCombustivelTanque, linking a nullable EmpresaVO and a
 * ProdutoVO and holding a description and a capacity. PostoCombustivelBombaBicoVO references it
 * through Tanque. Its display logic matches the pump entity: Descricao or else the base text, with
 * expressions for Id and Descricao.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Cadastro.PostoCombustivel
{
  [Table(Name = "TbCad_PostoCombustivelTanque", Description = "Tabela de Cadastro de Tanques de Combustivel")]
  public class PostoCombustivelTanqueVO : PelnoDexEntity
  {
    #region Propriedades
    [IncrementalKey]
    [Column(Name = "cPostoTanque", Header = "Código", Description = "Código do tanque de Combustivel")]
    public virtual double? Id { get; protected set; }

    [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", IsNullable = true, Lazy = false)]
    public virtual EmpresaVO Empresa { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tanque de Combustivel", IsNullable = false, Length = 60)]
    public virtual string Descricao { get; set; }

    /// <summary>
    /// Produto sets no IsNullable flag, unlike Empresa above.
    /// </summary>
    [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Description = "Código do Produto da Bomba de Combustível")]
    public virtual ProdutoVO Produto { get; set; }

    /// <summary>
    /// Capacidade is a non-nullable double, 0 when unset, declared with Precision 15 and Scale 4.
    /// In the usual sense this allows up to 11 digits before the decimal point and 4 after, such as
    /// 15000.2500.
    /// </summary>
    [Column(Name = "Capacidade", Header = "Capacidade", Description = "Descrição da Capacidade do Tanque de Combustivel", Precision = 15, Scale = 4)]
    public virtual double Capacidade { get; set; }

    #endregion

    #region Sobrescritas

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

    public override string DefaultText
    {
      get { return Descricao ?? base.DefaultText; }
    }

    #endregion
  }
}
