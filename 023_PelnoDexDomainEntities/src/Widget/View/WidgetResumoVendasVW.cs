/*
 * Declares the VwWidget_ResumoVendas view: a total sales value for each date and company.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Widget.View
{
    [Table(Name = @"VwWidget_ResumoVendas",
    Description = @"View de Widget Resumo de Vendas",
    IsView = true,
    Resource = "View.VwWidget_ResumoVendas.sql")]
    public class WidgetResumoVendasVW: PelnoDexEntity
    {
        /// <summary>
        /// Data and Valor are non-nullable, so each row carries a date and an amount; only Empresa
        /// is nullable.
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data das vendas")]
        public DateTime Data { get; set; }

        [Column(Name = "Valor", Header = "Valor", Description = "Valor Total")]
        public decimal Valor { get; set; }

        [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa das vendas")]
        public double? Empresa { get; set; }

    }
}
