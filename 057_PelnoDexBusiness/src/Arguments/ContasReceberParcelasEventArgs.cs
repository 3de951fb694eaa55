/*
 * Groups the data for one set of receivable installments in settable properties: company, client,
 * user, cost center, payment form, portador, a total Valor, an installment count, issue and first
 * due dates, an origin operation type, and free text fields. It has no logic and checks nothing,
 * so the code that fills it decides which fields are required. Both dates are nullable and may
 * stay null, and Persisted is a plain flag.
 */
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;

namespace PelnoDex.Business.Arguments
{
    /// <summary>
    /// Fields the caller does not set keep their defaults: reference properties are null, Valor and
    /// QuantidadeParcelas are 0, Persisted is false, and TipoOperacaoFinanceiraOrigem holds the
    /// enum's zero value.
    /// </summary>
    public class ContasReceberParcelasEventArgs
    {
        /// <summary>Empresa</summary>
        public EmpresaVO Empresa { get; set; }

        /// <summary>Cliente</summary>
        public ClienteVW Cliente { get; set; }

        /// <summary>Usuario</summary>
        public UsuarioVO Usuario { get; set; }

        /// <summary>Centro de Custo</summary>
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        /// <summary>Forma de Pagamento</summary>
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        /// <summary>Portador</summary>
        public FinanceiroPortadorVO Portador { get; set; }

        /// <summary>Valor</summary>
        public decimal Valor { get; set; }

        /// <summary>Referencia</summary>
        public string Referencia { get; set; }

        /// <summary>Observacao</summary>
        public string Observacao { get; set; }

        /// <summary>Operacao</summary>
        public OperacaoVO Operacao { get; set; }

        /// <summary>DataEmissao</summary>
        public DateTime? DataEmissao { get; set; }

        /// <summary>PrimeiroVencimento</summary>
        public DateTime? PrimeiroVencimento { get; set; }

        /// <summary>TipoOperacaoFinanceiraOrigem</summary>
        public TipoOperacaoFinanceiraEnum TipoOperacaoFinanceiraOrigem { get; set; }

        /// <summary>QuantidadeParcelas</summary>
        public int QuantidadeParcelas { get; set; }

        /// <summary>Descricao</summary>
        public string Descricao { get; set; }

        /// <summary>Persisted</summary>
        public bool Persisted { get; set; }

    }
}
