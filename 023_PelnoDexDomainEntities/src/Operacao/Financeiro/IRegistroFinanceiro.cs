/*
 * Defines a financial record that wraps a RegistroFinanceiroVO and a settable cost center, and
 * exposes read-only Titulo, Valor, an IsRateavel flag and a message for when IsRateavel is false.
 */
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro {
    public interface IRegistroFinanceiro {
        RegistroFinanceiroVO RegistroFinanceiro { get; set; }
        Boolean IsRateavel { get; }
        String Titulo { get; }
        String MensagemIsNotRateavel { get; }
        Decimal Valor { get; }
        Cadastro.Financeiro.FinanceiroCentroCustoVO CentroCusto { get; set; }
    }
}
