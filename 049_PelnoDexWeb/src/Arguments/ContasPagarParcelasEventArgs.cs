/*
 * Groups the inputs for creating payable instalments: the parties and financial classifications
 * involved, the amount, descriptive text, the instalment count and the dates. Unlike the other
 * argument types here, it does not derive from EventArgs. Unset values keep the CLR defaults: zero
 * for Valor and QuantidadeParcelas, false for Persisted, and null for the two nullable dates.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Web.Arguments
{
    public class ContasPagarParcelasEventArgs
    {
        public EmpresaVO Empresa { get; set; }

        public PessoaVO Pessoa  { get; set; }

        public UsuarioVO Usuario { get; set; }

        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        public FinanceiroPortadorVO Portador { get; set; }

        public decimal Valor { get; set; }

        public string Referencia { get; set; }

        public string Observacao { get; set; }

        public OperacaoVO Operacao { get; set; }

        public int QuantidadeParcelas { get; set; }

        public bool Persisted { get; set; }

        public DateTime? DataEmissao { get; set; }

        public DateTime? PrimeiroVencimento { get; set; }
    }
}
