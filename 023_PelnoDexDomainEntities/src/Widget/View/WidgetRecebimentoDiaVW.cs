/*
 * Declares the VwWidget_RecebimentoDia view: per document type and company, a count of documents
 * and their value.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.View
{
    /// <summary>
    /// Unlike most views in this folder, the Table attribute gives no Description.
    /// </summary>
    [Table(Name = @"VwWidget_RecebimentoDia", IsView = true, Resource = "View.VwWidget_RecebimentoDia.sql")]
    public class WidgetRecebimentoDiaVW : PelnoDexEntity
    {
        [Column(Name = "Tipo", Header = "Tipo", Description = "Tipo do documento")]
        public string Tipo { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade", Description = "Quantidade do documento")]
        public int Quantidade { get; set; }

        /// <summary>
        /// Quantidade is a non-nullable int while Valor is decimal?, so a type can report a count
        /// alongside a null value.
        /// </summary>
        [Column(Name = "Valor", Header = "Valor", Description = "Valor do documento")]
        public decimal? Valor { get; set; }

        [Column(Name = @"cEmpresa", Header = @"Empresa", Description = @"Empresa")]
        public double? Empresa { get; set; }

    }
}
