/*
 * Represents a credit payment entry. It adds to the generic payment only its own table and key
 * column name.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Pagamento
{
    [Table(Name = "TbOpr_PagamentoCredito", Description = "Tabela de Pagamentos - Crédito")]
    public class OperacaoPagamentoCreditoVO : OperacaoPagamentoGenericVO
    {
        [IncrementalKey, Column(Name = "cPagamentoCredito", Header = "Código")]
        public override double? Id { get; protected set; }

    }
}
