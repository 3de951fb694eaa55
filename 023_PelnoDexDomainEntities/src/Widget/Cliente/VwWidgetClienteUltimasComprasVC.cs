/*
 * Maps rows of the VwWidget_ClienteUltimasCompras source, which is flagged IsNotDefinition and has
 * no key attribute. Each row gives a product code, description, EAN, a sale price and a company
 * code.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Cliente
{
  [Table(Name = "VwWidget_ClienteUltimasCompras", IsNotDefinition = true)]
  public class VwWidgetClienteUltimasComprasVC : PelnoDexEntity
  {
    [Column(Name = "Produto", Header = "Produto", Description = "Codigo do Produto")]
    public double? Produto { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do produto")]
    public string Descricao { get; set; }

    [Column(Name = "Ean", Header = "Ean", Description = "Ean do produto")]
    public string Ean { get; set; }

    [Column(Name = "PrecoVenda", Header = "Preço COmpra", Description = "Preco compra do produto")]
    public decimal PrecoVenda { get; set; }

    /// <summary>
    /// WidgetClienteUltimasComprasVW maps the same source name with PrecoCompra and no company
    /// column; this class reads PrecoVenda and adds cEmpresa.
    /// </summary>
    [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa")]
    public double? Empresa { get; set; }

  }
}
