/*
 * Maps a recycle-bin table with the same columns as the data log: table name, timestamp, identity,
 * command and data. It uses the same table-based incremental key.
 */
using PelnoDex.Domain.Contracts;
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Sistema
{
  [Table(Name = "TbSys_Lixeira", Description = "Tabela Lixeira")]
  public class LixeiraVO : PelnoDexEntity
  {
    #region Membros

    [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.TableBase)]
    [Column(Name = "cLixeira", Length = 50)]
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
    /// Unlike Dados in the data log, this column carries no IsNullable flag.
    /// </summary>
    [Column(Name = "Dados", IsMax = true)]
    public string Dados { get; set; }

    #endregion
  }
}
