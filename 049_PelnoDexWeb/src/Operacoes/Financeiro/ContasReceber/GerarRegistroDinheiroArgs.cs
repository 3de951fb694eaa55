/*
 * Bundles a receipt document, one of its installments, a register, a treasury, a bank account, a
 * cost center, an amount and a person as settable properties, so they travel together as one
 * argument; it has no behaviour of its own.
 */
using System.Data.Common;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    public class GerarRegistroDinheiroArgs
    {
        public DocumentoRecebimentoVO RecebimentoOperacao { get; set; }

        public DocumentoRecebimentoParcelaVO RecebimentoOperacaoParcela { get; set; }

        public FinanceiroRegistradoraVO Registradora { get; set; }

        public FinanceiroTesourariaVO Tesouraria { get; set; }

        public FinanceiroContaBancariaVO ContaBancaria { get; set; }

        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        /// <summary>
        /// Defaults to zero, and nothing in this class checks its sign or range.
        /// </summary>
        public decimal Valor { get; set; }

        public PessoaVO Pessoa { get; set; }
    }
}
