/*
 * Maps the VwWidget_ClienteResumoDiario view to two properties: a daily new-customers figure and a
 * count of customers changed that day.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.View
{
    /// <summary>
    /// Clientes maps to a string property while Quantidade is an int count.
    /// </summary>
    [Table(Name = "VwWidget_ClienteResumoDiario",
    Description = @"View de Widget Clientes Resumo Diario",
    IsView = true,
    Resource = "View.VwWidget_ClienteResumoDiario.sql")]
    public class WidgetClienteResumoDiarioVW : PelnoDexEntity
    {
        /// <summary>
        /// The property is named Cliente, while the mapped column is Clientes.
        /// </summary>
        [Column(Name = "Clientes", Header = "Clientes Novos Por Dia", Description = "Numero De Clientes Novos Por Dia")]
        public string Cliente { get; set; }

        [Column(Name = "Quantidade", Header = "Clientes Alterados Do Dia", Description = "Numero De Clientes Alterados Do Dia")]
        public int Quantidade { get; set; }

    }
}
