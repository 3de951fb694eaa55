/*
 * Represents a Vale payment entry. It adds to the generic payment only its own table and key
 * column name.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Pagamento
{
    [Table(Name = "TbOpr_PagamentoVale", Description = "Tabela de Pagamentos - Vale")]
    public class OperacaoPagamentoValeVO : OperacaoPagamentoGenericVO
    {
        [IncrementalKey, Column(Name = "cPagamentoVale", Header = "Código")]
        public override double? Id { get; protected set; }



    }
}
