/*
 * Declares the accounts-payable summary view VwWidget_ContasPagarResumo. For each company and
 * document type it gives amounts overdue, not yet due, due today and a total. Its layout matches
 * WidgetContasReceberResumoVW field for field.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.View
{
    [Table(Name = @"VwWidget_ContasPagarResumo",
    Description = @"View de Widget Contas pagar",
    IsView = true,
    Resource = "View.VwWidget_ContasPagarResumo.sql")]
    public class WidgetContasPagarResumoVW: PelnoDexEntity
    {
        /// <summary>
        /// Empresa and Tipo are both CompositeKeyPart, so one row stands for one company and
        /// document type pair.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = @"cEmpresa", Header = @"Empresa", Description = @"Empresa")]
        public double? Empresa { get; set; }

        [CompositeKeyPart]
        [Column(Name = @"Tipo", Header = @"Tipo", Description = @"Documentos Tipos")]
        public string Tipo { get; set; }

        /// <summary>
        /// The four amounts are non-nullable decimals read as the view returns them; Total is a
        /// column, not a sum computed here.
        /// </summary>
        [Column(Name = @"Vencidas", Header = @"Vencidas", Description = @"Documentos Vencidos")]
        public decimal Vencidas { get; set; }

        [Column(Name = @"Avencer", Header = @"A Vencer", Description = @"Documentos a Vencer")]
        public decimal Avencer { get; set; }

        [Column(Name = @"VenceHoje", Header = @"Vence Hoje", Description = @"Documentos Vencidos Hoje")]
        public decimal VenceHoje { get; set; }

        [Column(Name = @"Total", Header = @"Total", Description = @"Documentos Totais")]
        public decimal Total { get; set; }

    }
}
