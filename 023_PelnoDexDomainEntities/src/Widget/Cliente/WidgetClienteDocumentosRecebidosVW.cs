/*
 * Maps a view defined by an embedded SQL resource that gives the amount received per month and
 * year, tagged with company and client codes.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Cliente
{
  [Table(Name = "VwWidget_ClienteDocumentosRecebidos", Description = "View de Widget Cliente Documentos Recebidos", IsView = true, Resource = "View.VwWidget_ClienteDocumentosRecebidos.sql")]
  public class WidgetClienteDocumentosRecebidosVW : PelnoDexEntity
  {
    /// <summary>
    /// Mes and Ano are plain ints rather than a date, so ordering by period needs both columns, Ano
    /// first.
    /// </summary>
    [Column(Name = "Mes", Header = "Mês", Description = "Mês do recebimetno")]
    public int Mes { get; set; }

    [Column(Name = "Ano", Header = "Ano", Description = "Ano do recebimento")]
    public int Ano { get; set; }

    [Column(Name = "Total", Header = "Total", Description = "Total do recebimento")]
    public decimal Total { get; set; }

    [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa")]
    public double? Empresa { get; set; }

     
    /// <summary>
    /// Both Cliente and Empresa are nullable codes.
    /// </summary>
    [Column(Name = "cCliente", Header = "Cliente", Description = "Cliente")]
    public double? Cliente { get; set; }

    
  }
}
