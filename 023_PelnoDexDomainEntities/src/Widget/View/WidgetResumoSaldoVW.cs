/*
 * Declares the VwWidget_ResumoSaldos view: per company, one balance for each type, with its
 * description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.View
{
    [Table(Name = @"VwWidget_ResumoSaldos",
    Description = @"View de Widget Resumo de Saldos",
    IsView = true,
    Resource = "View.VwWidget_ResumoSaldos.sql")]
    public class WidgetResumoSaldoVW: PelnoDexEntity
    {
        /// <summary>
        /// Tipo is an int here, while the other views in this folder that have a Tipo column map it
        /// as a string.
        /// </summary>
        [Column(Name = "Tipo", Header = "Tipo", Description = "Documentos Tipos")]
        public int Tipo { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Movimentação")]
        public string Descricao { get; set; }

        [Column(Name = "Saldo", Header = "Saldo", Description = "Saldo Total")]
        public decimal Saldo { get; set; }

        [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa")]
        public double? Empresa { get; set; }

    }
}
