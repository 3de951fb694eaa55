/*
 * Maps a receivables summary from a source flagged IsNotDefinition. Each row splits amounts into
 * overdue, due later, due today and settled, plus a total.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Cliente
{
  [Table(Name = "VwWidget_ClienteContasReceberResumo", IsNotDefinition = true)]
  public class WidgetClienteContasReceberResumoVC : PelnoDexEntity
  {
    /// <summary>
    /// Tipo is the only text column and labels each summary row by document type.
    /// </summary>
    [Column(Name = "Tipo", Header = "Tipo", Description = "Documentos Tipos")]
    public string Tipo { get; set; }

    [Column(Name = "Vencidas", Header = "Vencidas", Description = "Documentos Vencidos")]
    public decimal Vencidas { get; set; }

    [Column(Name = "Avencer", Header = "A Vencer", Description = "Documentos a Vencer")]
    public decimal Avencer { get; set; }

    [Column(Name = "VenceHoje", Header = "Vence Hoje", Description = "Documentos Vencidos Hoje")]
    public decimal VenceHoje { get; set; }

    [Column(Name = "Liquidadas", Header = "Liquidadas", Description = "Documentos Liquidados")]
    public decimal Liquidadas { get; set; }

    /// <summary>
    /// Total is read as its own column; this class does not sum it from the other four amounts.
    /// </summary>
    [Column(Name = "Total", Header = "Total", Description = "Documentos Totais")]
    public decimal Total { get; set; }

  }
}
