/*
 * Extends the inherited sale payment arguments with a bank account, for deposit payments.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class IncluiVendaPagamentoDepositoBusinessArgs : IncluiVendaPagamentoBusinessArgs
    {
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }
    }
}
