/*
 * Maps a fuel pump to table TbCad_PostoCombustivelBomba, with a nullable EmpresaVO link, a
 * description, series, maker, model and an integer TipoMedicao. PostoCombustivelBombaBicoVO and
 * PostoCombustivelBombaLacreVO both reference it. DefaultText shows the description or else the
 * base text, and DefaultTextExpressions lists Id and Descricao.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.PostoCombustivel
{
  [Table(Name = "TbCad_PostoCombustivelBomba", Description = "Tabela de Cadastro de Bombas de Combustivel")]
  public class PostoCombustivelBombaVO : PelnoDexEntity
  {
    #region Propriedades

    [IncrementalKey]
    [Column(Name = "cPostoBomba", Header = "Código", Description = "Código da Bomba de Combustivel")]
    public virtual double? Id { get; protected set; }

    /// <summary>
    /// Empresa is nullable and sets Lazy = false, the same flags the tank entity uses for its
    /// Empresa.
    /// </summary>
    [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", IsNullable = true, Lazy = false)]
    public virtual EmpresaVO Empresa { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Bomba de Combustivel", IsNullable = false, Length = 60)]
    public virtual string Descricao { get; set; }

    [Column(Name = "Serie", Header = "Série", Description = "Série da Bomba de Combustivel", Length = 50)]
    public virtual string Serie { get; set; }

    [Column(Name = "Fabricante", Header = "Fabricante", Description = "Fabricante da Bomba de Combustivel", Length = 50)]
    public virtual string Fabricante { get; set; }

    [Column(Name = "Modelo", Header = "Modelo", Description = "Modelo da Bomba de Combustivel", Length = 50)]
    public virtual string Modelo { get; set; }

    /// <summary>
    /// TipoMedicao is a plain int, so an unset value reads as 0.
    /// </summary>
    [Column(Name = "TipoMedicao", Header = "Tipo de Medição", Description = "Tipo de Medição da Bomba de Combustivel")]
    public virtual int TipoMedicao { get; set; }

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
      // A null Descricao falls back to base.DefaultText, even though the column is declared
      // IsNullable = false.
      get { return Descricao ?? base.DefaultText; }
    }

    #endregion
  }
}
