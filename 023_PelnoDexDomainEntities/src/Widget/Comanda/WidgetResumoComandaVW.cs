/*
 * Maps a view from an embedded SQL resource that summarises comandas by situation. Each row gives
 * a count, the total consumed, an average and a company code.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Comanda
{
  [Table(Name = "VwWidget_ResumoComanda", IsView = true, Resource = "View.VwWidget_ResumoComanda.sql")]
  public class WidgetResumoComandaVW : PelnoDexEntity
  {
    [Column(Name = "Situacao", Header = "Situação", Description = "Situação da Comanda")]
    public string Situacao { get; set; }

    /// <summary>
    /// Quantidade and Media are nullable decimals while TotalConsumo is not, so only those two can
    /// hold null here.
    /// </summary>
    [Column(Name = "Quantidade", Header = "Quantidade", Description = "Quantidade de Comandas")]
    public decimal? Quantidade { get; set; }

    [Column(Name = "TotalConsumo", Header = "Total Consumido", Description = "Total Consumido")]
    public decimal TotalConsumo { get; set; }

    [Column(Name = "Media", Header = "Média", Description = "Média")]
    public decimal? Media { get; set; }

    [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa")]
    public double? Empresa { get; set; }

  }
}
