/*
 * Maps a seal record of a fuel pump to table TbCad_PostoCombustivelBombaLacre, pairing a
 * PostoCombustivelBombaVO with a seal code and its date.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.PostoCombustivel
{
  [Table(Name = "TbCad_PostoCombustivelBombaLacre", Description = "Tabela de Cadastro de Lacres de Bombas de Combustível")]
  public class PostoCombustivelBombaLacreVO : PelnoDexEntity
  {
    #region Propriedades da Classe

    [IncrementalKey]
    [Column(Name = "cPostoBombaLacre", Header = "Código", Description = "Código do Lacre Bomba de Combustivel")]
    public virtual double? Id { get; protected set; }

    /// <summary>
    /// The pump link carries [CompositeKeyPart] alongside the [IncrementalKey] on Id.
    /// </summary>
    [CompositeKeyPart]
    [BelongsTo(Name = "cPostoBomba", ForeignKey = "cPostoBomba", Description = "Código da Bomba de Combustível")]
    public virtual PostoCombustivelBombaVO PostoCombustivelBomba { get; set; }

    [Column(Name = "Lacre", Header = "Lacre", Description = "Lacre da Bomba de Combustível", IsNullable = false, Length = 60)]
    public virtual string Lacre { get; set; }

    /// <summary>
    /// Data is a non-nullable DateTime, so an unset value is DateTime.MinValue.
    /// </summary>
    [Column(Name = "Data", Header = "Data", Description = "Data do Lacre da Bomba de Combustível")]
    public virtual DateTime Data { get; set; }

    #endregion
  }
}
