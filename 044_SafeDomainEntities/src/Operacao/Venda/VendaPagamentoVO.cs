/*
 * Holds one payment line of the VendasPgto table: the sale it belongs to, which is required, an
 * optional customer and payment plan, and the amount.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VendasPgto", Description = "Tabela de Pagamentos de Venda")]
    public class VendaPagamentoVO : SafeEntity
    {
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Automatic)]
        [Column(Name = "Cod", Header = "Cod")]
        public Double? Id { get; protected set; }

        /// <summary>
        /// Same Venda column name as VendaPagamentoVW, the view of sale payments.
        /// </summary>
        [Column(Name = "Venda", Header = "Venda", IsNullable = false)]
        public Double Venda { get; set; }

        [Column(Name = "Cliente", Header = "Cliente", IsNullable = true)]
        public Double? Cliente { get; set; }

        [Column(Name = "Plano", Header = "Plano", IsNullable = true)]
        public Double? Plano { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public Decimal Valor { get; set; }

    }
}
