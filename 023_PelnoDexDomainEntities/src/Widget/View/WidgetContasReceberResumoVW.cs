/*
 * Declares the accounts-receivable summary view VwWidget_ContasReceberResumo. For each company and
 * document type it gives the overdue, upcoming, due-today and total amounts, mirroring
 * WidgetContasPagarResumoVW.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.View
{
    [Table(Name = @"VwWidget_ContasReceberResumo",
    Description = @"View de Widget Contas Receber",
    IsView = true,
    Resource = "View.VwWidget_ContasReceberResumo.sql")]
    public class WidgetContasReceberResumoVW: PelnoDexEntity
    {
        /// <summary>
        /// Empresa is a nullable key part; together with Tipo it identifies a row.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = @"cEmpresa", Header = @"Empresa", Description = @"Empresa")]
        public double? Empresa { get; set; }

        [CompositeKeyPart]
        [Column(Name = @"Tipo", Header = @"Tipo", Description = @"Documentos Tipos")]
        public string Tipo { get; set; }

        [Column(Name = @"Vencidas", Header = @"Vencidas", Description = @"Documentos Vencidos")]
        public decimal Vencidas { get; set; }

        [Column(Name = @"Avencer", Header = @"A Vencer", Description = @"Documentos a Vencer")]
        public decimal Avencer { get; set; }

        [Column(Name = @"VenceHoje", Header = @"Vence Hoje", Description = @"Documentos Vencidos Hoje")]
        public decimal VenceHoje { get; set; }

        /// <summary>
        /// Total is read from the view column of the same name rather than added up from Vencidas,
        /// Avencer and VenceHoje in this class.
        /// </summary>
        [Column(Name = @"Total", Header = @"Total", Description = @"Documentos Totais")]
        public decimal Total { get; set; }

    }
}
