/*
 * Maps a table of database version rows, keyed by an incremental numeric code, with Version stored
 * as a plain string column.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Sistema
{
  [Table(Name = "TbSys_DbInfo")]
  public class DbInfoVO : PelnoDexEntity
  {
    #region Properties

    [IncrementalKey]
    [Column(Name = "cDbInfo", Header = "Código")]
    public double? Id { get; set; }

    [Column(Name = "Version", Header = "Version")]
    public string Version { get; set; }   

    #endregion
  }
}
