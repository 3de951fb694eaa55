/*
 * Reads the latest customers buying a packaging from VwWidget_EmbalagemUltimosClientesCompra:
 * customer code and trade name, net unit value, document number and issue date, plus the company.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    /// <summary>
    /// Same view name as WidgetEmbalagemUltimosClientesCompraVW, which lacks the cEmpresa column
    /// this class adds.
    /// </summary>
    [Table(Name = @"VwWidget_EmbalagemUltimosClientesCompra", IsNotDefinition = true)]
    public class WidgetEmbalagemUltimosClientesCompraVC : PelnoDexEntity
    {
        /// <summary>
        /// The customer code is an int, while company codes across these widgets are doubles.
        /// </summary>
        [Column(Name = "cCliente", Header = "Código", Description = "Código do Cliente")]
        public int Codigo { get; set; }

        [Column(Name = "ClienteApelidoFantasia", Header = "Descricão", Description = "Descrição do Cliente")]
        public string Descricao { get; set; }

        [Column(Name = "ValorUnitarioLiquido", Header = "Valor Unitario Liquido", Description = "Valor Unitario Liquido do produto")]
        public decimal ValorUnitarioLiquido { get; set; }

        [Column(Name = "Numero", Header = "Descricão", Description = "Número do da nota do fornecedor")]
        public string Numero { get; set; }

        [Column(Name = "DataEmissao", Header = "Data de Emissão", Description = "Data de emissão da nota do fornecedor")]
        public DateTime DataEmissao { get; set; }

        [Column(Name = @"cEmpresa", Header = @"Empresa", Description = @"Empresa")]
        public double? Empresa { get; set; }

    }
}
