/*
 * One installment's due date and amount, as GetParcelasGeneric builds it.
 */
using System;

namespace PelnoDex.Business.Operacoes.Financeiro
{
    public class ParcelaGeneric
    {
        public DateTime Vencimento { get; set; }
        public decimal Valor { get; set; }
    }
}
