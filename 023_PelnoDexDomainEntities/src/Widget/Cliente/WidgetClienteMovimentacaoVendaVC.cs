/*
 * Maps sales movement rows for a client widget from a source flagged IsNotDefinition. Each row has
 * a title, a period label, a value and a total.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Cliente
{
  [Table(Name = "VwWidget_ClienteMovimentacaoVenda", IsNotDefinition = true)]
  public class WidgetClienteMovimentacaoVendaVC : PelnoDexEntity
  {
    [Column(Name = "Titulo", Header = "Titulo", Description = "Titulo")]
    public string Titulo { get; set; }

    /// <summary>
    /// The Data column is mapped to a string property named DataQuantidade, so its text is kept as
    /// read and is not parsed as a date here.
    /// </summary>
    [Column(Name = "Data", Header = "Data", Description = "Data da venda")]
    public string DataQuantidade { get; set; }

    [Column(Name = "Valor", Header = "Valor", Description = "Valor da venda")]
    public decimal? Valor { get; set; }

    [Column(Name = "Total", Header = "Total", Description = "Valor Total da venda")]
    public decimal? Total { get; set; }

  }
}
