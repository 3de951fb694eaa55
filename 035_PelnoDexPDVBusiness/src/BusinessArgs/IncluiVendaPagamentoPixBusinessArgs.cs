/*
 * Pix payment arguments: the deposit arguments, bank account included, plus a payer description
 * string.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class IncluiVendaPagamentoPixBusinessArgs : IncluiVendaPagamentoDepositoBusinessArgs
    {
        public string DescricaoPagador { get; set; }
    }
}
