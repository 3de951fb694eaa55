/*
 * Declares the VwWidget_DocumentosRecebidos view: one received total per month and year for a
 * company.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.View
{
    [Table(Name = @"VwWidget_DocumentosRecebidos",
    Description = @"View de Widget Documentos Recebidos",
    IsView = true,
    Resource = "View.VwWidget_DocumentosRecebidos.sql")]
    public class WidgetDocumentosRecebidosVW : PelnoDexEntity
    {
        [Column(Name = @"Mes", Header = @"Mês", Description = @"Mês do recebimetno")]
        public int Mes { get; set; }

        [Column(Name = @"Ano", Header = @"Ano", Description = @"Ano do recebimento")]
        public int Ano { get; set; }

        /// <summary>
        /// Total is a non-nullable decimal while Empresa is double?, so only the company value can
        /// be null.
        /// </summary>
        [Column(Name = @"Total", Header = @"Total", Description = @"Total do recebimento")]
        public decimal Total { get; set; }

        [Column(Name = @"cEmpresa", Header = @"Empresa", Description = @"Empresa Bruto do produto")]
        public double? Empresa { get; set; }

    }
}
