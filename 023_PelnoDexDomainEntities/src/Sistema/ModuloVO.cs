/*
 * Maps a system module row with a numeric code and a required description, which also serves as
 * its DefaultText.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Sistema
{
  [Table(Name = "TbSys_Modulo", Description = "Tabela de Módulos do Sistema")]

  public class ModuloVO : PelnoDexEntity
  {

    [IncrementalKey]
    [Column(Name = "cModulo", Header = "Código", Description = "Código do Módulo")]
    public double? Id { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Módulo", IsNullable = false, Length = 60)]
    public string Descricao { get; set; }

    /// <summary>
    /// IsHidden and IsRestritoCalsalio carry no Column attribute, unlike the other mapped
    /// properties here, so this class names no column for them.
    /// </summary>
    public bool IsHidden { get; set; }

    public bool IsRestritoCalsalio { get; set; }

    public override string DefaultText
    {
      get
      {
        return this.Descricao;
      }
    }

  }

}
