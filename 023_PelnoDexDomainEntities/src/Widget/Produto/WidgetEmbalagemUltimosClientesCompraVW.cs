/*
 * Declares the VwWidget_EmbalagemUltimosClientesCompra view with customer code and name, net unit
 * value, document number and issue date.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    /// <summary>
    /// Declares no company column, unlike most widget views here.
    /// WidgetEmbalagemUltimosClientesCompraVC, over the same view, does add cEmpresa.
    /// </summary>
    [Table(Name = @"VwWidget_EmbalagemUltimosClientesCompra", IsView = true, Resource = "View.VwWidget_EmbalagemUltimosClientesCompra.sql")]
    public class WidgetEmbalagemUltimosClientesCompraVW : PelnoDexEntity
    {
        [Column(Name = "cCliente", Header = "Código", Description = "Código do Cliente")]
        public int Codigo { get; set; }

        [Column(Name = "ClienteApelidoFantasia", Header = "Descricão", Description = "Descrição do Cliente")]
        public string Descricao { get; set; }

        [Column(Name = "ValorUnitarioLiquido", Header = "Valor Unitario Liquido", Description = "Valor Unitario Liquido do produto")]
        public decimal ValorUnitarioLiquido { get; set; }

        [Column(Name = "Numero", Header = "Descricão", Description = "Número do da nota do fornecedor")]
        public string Numero { get; set; }

        /// <summary>
        /// DataEmissao and Codigo are non-nullable value types, unlike the nullable codes and dates
        /// in most sibling views.
        /// </summary>
        [Column(Name = "DataEmissao", Header = "Data de Emissão", Description = "Data de emissão da nota do fornecedor")]
        public DateTime DataEmissao { get; set; }

    }
}
