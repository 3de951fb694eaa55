/*
 * Represents a cash payment entry. It adds to the generic payment only its own table and key
 * column name.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Pagamento
{
    [Table(Name = "TbOpr_PagamentoDinheiro", Description = "Tabela de Pagamentos - Dinheiro")]
    public class OperacaoPagamentoDinheiroVO : OperacaoPagamentoGenericVO
    {
        [IncrementalKey, Column(Name = "cPagamentoDinheiro", Header = "Código")]
        public override double? Id { get; protected set; }
    }
}
