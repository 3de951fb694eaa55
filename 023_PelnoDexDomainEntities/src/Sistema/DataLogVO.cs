/*
 * Maps one row of a log table that records inserts and updates. The framework attributes on each
 * property give its column name, length and nullability. The key comes from a table-based
 * incremental generator, and the timestamp keeps the time of day as well as the date.
 */
using PelnoDex.Domain.Contracts;
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Domain.Entities.Sistema
{
  [Table(Name = "TbSys_DataLog", Description = "Tabela para Log de Inserts e Updates")]
  public class DataLogVO : PelnoDexEntity
  {
    [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.TableBase)]
    [Column(Name = "cDataLog", Length = 50)]
    public double? Id { get; set; }

    [Column(Name = "Tabela", Length = 500)]
    public string Tabela { get; set; }

    [Column(Name = "DataHora", IsOnlyDatePart = false)]
    public DateTime DataHora { get; set; }

    [Column(Name = "Identidade", Length = 150)]
    public string Identidade { get; set; }

    [Column(Name = "Comando", IsMax = true)]
    public string Comando { get; set; }

    /// <summary>
    /// Dados is the only nullable column here, so a log entry may carry a command with no data
    /// payload.
    /// </summary>
    [Column(Name = "Dados", IsMax = true, IsNullable = true)]
    public string Dados { get; set; }

  }
}
