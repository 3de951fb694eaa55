/*
 * Maps a nozzle of a fuel pump to table TbCad_PostoCombustivelBombaBico, tying it to a
 * PostoCombustivelBombaVO and a PostoCombustivelTanqueVO. It holds the Bico code, whose column
 * header is Automação, plus a description. DefaultText joins Bico and Descricao with " - ", and
 * DefaultTextExpressions lists Id, Bico and Descricao.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.PostoCombustivel
{
  [Table(Name = "TbCad_PostoCombustivelBombaBico", Description = "Tabela de Cadastro de Bicos de Bombas de Combustível")]
  public class PostoCombustivelBombaBicoVO : PelnoDexEntity
  {
    #region Propriedades da Classe

    [IncrementalKey]
    [Column(Name = "cPostoBombaBico", Header = "Código", Description = "Código do Bico da Bomba de Combustível")]
    public virtual double? Id { get; protected set; }

    [BelongsTo(Name = "cPostoTanque", ForeignKey = "cPostoTanque", Description = "Código do Tanque de Combustível")]
    public virtual PostoCombustivelTanqueVO Tanque { get; set; }

    [BelongsTo(Name = "cPostoBomba", ForeignKey = "cPostoBomba", Description = "Código da Bomba de Combustível")]
    public virtual PostoCombustivelBombaVO Bomba { get; set; }

    /// <summary>
    /// [Obsolete] flags every use of this property with a warning at build time, and its column
    /// also sets IsDeprecated = true.
    /// </summary>
    [Column(Name = "CodigoConcentrador", Header = "Código Concentrador", Length = 5, IsNullable = true, IsDeprecated = true)]
    [Obsolete]
    public virtual string CodigoConcentrador { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Bico", Length = 200, IsNullable = true)]
    public virtual string Descricao { get; set; }

    [Column(Name = "Bico", Header = "Automação", Description = "Código lógigo do Bico na Automação de Bombas", Length = 50)]
    public virtual string Bico { get; set; }

    #endregion

    #region Sobrescritas

    public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
    {
        get
        {
            // ToList builds a new list on each call, holding three expressions bound to this
            // instance.
            var entity = this;

            return new Expression<Func<object>>[]
                   {
                     () => entity.Id,
                     () => entity.Bico,
                     () => entity.Descricao
                   }.ToList();
        }
    }

    public override string DefaultText
    {
      get
      {
        // Null parts become empty text: Bico "01" with no Descricao gives "01 - ", and both null
        // give " - ".
        return Bico + " - " + Descricao;
      }
    }

    #endregion
  }
}
