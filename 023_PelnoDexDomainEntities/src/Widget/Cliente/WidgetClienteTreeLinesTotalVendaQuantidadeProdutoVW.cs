/*
 * Maps a view defined by an embedded SQL resource that gives a client's sale value per month and
 * year, with client and company codes.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Cliente
{
  [Table(Name = "VwWidget_ClienteTreeLinesTotalVendaQuantidadeProduto", IsView = true, Resource = "View.VwWidget_ClienteTreeLinesTotalVendaQuantidadeProduto.sql")]
  public class WidgetClienteTreeLinesTotalVendaQuantidadeProdutoVW : PelnoDexEntity
  {
    [Column(Name = "Mes", Header = "Mês", Description = "Mês da venda do produto do cliente")]
    public int Mes { get; set; }

    [Column(Name = "Ano", Header = "Ano", Description = "Ano da venda do produto do cliente")]
    public int Ano { get; set; }

    [Column(Name = "ValorVenda", Header = "Valor da Venda", Description = "Valor da venda comprada pelo cliente")]
    public decimal ValorVenda { get; set; }

    /// <summary>
    /// The client column here is named Cliente, while the company column keeps the cEmpresa name
    /// used across the widget views.
    /// </summary>
    [Column(Name = "Cliente", Header = "Cliente", Description = "Codigo do Cliente")]
    public double? Cliente { get; set; }

    [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa")]
    public double? Empresa { get; set; }

  }
}
