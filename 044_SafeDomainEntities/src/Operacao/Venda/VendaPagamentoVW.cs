/*
 * Reads the VwVendasPgto view, flagged IsView, exposing only the sale reference and no key
 * attribute.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwVendasPgto", Description = "View de Pagamentos de Venda", IsView = true)]
    public class VendaPagamentoVW : SafeEntity
    {
        [Column(Name = "Venda", Header = "Venda")]
        public Double Venda { get; set; }

    }
}
