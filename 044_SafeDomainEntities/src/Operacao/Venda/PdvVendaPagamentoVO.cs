/*
 * Extends VendaPagamentoVO for VendasPgto with only the PDV origin id; unlike the per-form
 * payments it adds no AberturaPDV column.
 */
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VendasPgto", Description = "Tabela de Pagamentos de Venda")]
    public class PdvVendaPagamentoVO : VendaPagamentoVO
    {
        [Column(Name = "IdOrigemPDV", Header = "ID Origem PDV", IsNullable = true)]
        public string IdOrigemPdv { get; set; }
    }
}
