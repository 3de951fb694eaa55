/*
 * Maps the VwWidget_ClienteUltimasCompras view, built from an embedded SQL resource, with a
 * product code, description, EAN and price on each row.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Cliente
{
  [Table(Name = "VwWidget_ClienteUltimasCompras", IsView = true, Resource = "View.VwWidget_ClienteUltimasCompras.sql")]
  public class WidgetClienteUltimasComprasVW : PelnoDexEntity
  {
    [Column(Name = "Produto", Header = "Produto", Description = "Codigo do Produto")]
    public double? Produto { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do produto")]
    public string Descricao { get; set; }

    [Column(Name = "Ean", Header = "Ean", Description = "Ean do produto")]
    public string Ean { get; set; }

    /// <summary>
    /// VwWidgetClienteUltimasComprasVC maps the same source name but reads PrecoVenda and cEmpresa;
    /// this class reads PrecoCompra and has no company column.
    /// </summary>
    [Column(Name = "PrecoCompra", Header = "Preço Venda", Description = "Preco de venda do produto")]
    public decimal PrecoCompra { get; set; }

  }
}
