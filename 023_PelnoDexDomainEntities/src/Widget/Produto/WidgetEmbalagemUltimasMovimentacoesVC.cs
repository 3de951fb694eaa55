/*
 * Reads recent movement rows from VwWidget_EmbalagemUltimasMovimentacoes: a type, a string code, a
 * number, a name, a quantity and a date. Every value-typed field is nullable.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    /// <summary>
    /// Uses the same view name as WidgetEmbalagemUltimasMovimentacoesVW but declares none of that
    /// class's columns.
    /// </summary>
    [Table(Name = @"VwWidget_EmbalagemUltimasMovimentacoes", IsNotDefinition = true)]
    public class WidgetEmbalagemUltimasMovimentacoesVC : PelnoDexEntity
    {
        [Column(Name = "Tipo", Header = "Tipo")]
        public string Tipo { get; set; }

        [Column(Name = "Codigo", Header = "Código")]
        public string Codigo { get; set; }

        [Column(Name = "Numero", Header = "Número")]
        public double? Numero { get; set; }

        [Column(Name = "Nome", Header = "Nome")]
        public string Nome { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal? Quantidade { get; set; }

        [Column(Name = "Data", Header = "Data")]
        public DateTime? Data { get; set; }

    }
}
