/*
 * Maps rows of the VwWidget_EmbalagemProximosVencimentos view: a packaging code with its
 * description and a due date, scoped by company.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    /// <summary>
    /// Flagged IsNotDefinition and given no Resource, unlike the view classes that carry IsView
    /// together with a .sql resource.
    /// </summary>
    [Table(Name = @"VwWidget_EmbalagemProximosVencimentos", IsNotDefinition = true)]
    public class WidgetEmbalagemProximosVencimentosVW : PelnoDexEntity
    {
        [Column(Name = "cProdutoEmbalagem", Header = "Código")]
        public double? Codigo { get; set; }

        [Column(Name = "Descricao", Header = "Descrição")]
        public string Descricao { get; set; }

        [Column(Name = "DataVencimento", Header = "Data")]
        public DateTime? DataVencimento { get; set; }

        [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa")]
        public double? Empresa { get; set; }

    }
}
