/*
 * Maps a view defined by an embedded SQL resource that gives the quantity of a client's products
 * per month and year, with client and company codes.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Cliente
{
  [Table(Name = "VwWidget_ClienteUltimasVendas", IsView = true, Resource = "View.VwWidget_ClienteUltimasVendas.sql")]
  public class WidgetClienteUltimasVendasVW : PelnoDexEntity
  {
    [Column(Name = "Mes", Header = "Mês", Description = "Mês da venda do produto do cliente")]
    public int Mes { get; set; }

    [Column(Name = "Ano", Header = "Ano", Description = "Ano da venda do produto do cliente")]
    public int Ano { get; set; }

    /// <summary>
    /// Quantidade is an int, unlike the decimal amounts of the other client widgets, so it holds
    /// whole counts only.
    /// </summary>
    [Column(Name = "Quantidade", Header = "Quantidade", Description = "Quantidade Bruto do produto do cliente")]
    public int Quantidade { get; set; }

    [Column(Name = "Cliente", Header = "Cliente", Description = "Codigo do Cliente")]
    public double? Cliente { get; set; }

    [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa")]
    public double? Empresa { get; set; }

  }
}
