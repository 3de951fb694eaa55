/*
 * Gathers the inputs for one call: company, user, operation, sale, person, cost center, a payable
 * record with its installment list, the origin operation type, and the register opening, treasury,
 * bank account and cedente that money may be tied to. It also carries a fee value and a text
 * field. It has no logic, and every reference property starts null, including the installment
 * list. Code that reads it must therefore set or check each one before use.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System.Collections.Generic;

namespace PelnoDex.Business.Arguments
{
    public class OperacaoFaturamentoPagarArgs
    {
        /// <summary>Empresa</summary>
        public EmpresaVO Empresa { get; set; }

        /// <summary>Usuario</summary>
        public UsuarioVO Usuario { get; set; }

        /// <summary>Operacao</summary>
        public OperacaoVO Operacao { get; set; }

        /// <summary>Venda</summary>
        public VendaVO Venda { get; set; }

        /// <summary>Pessoa</summary>
        public PessoaVO Pessoa { get; set; }

        /// <summary>Centro de Custo</summary>
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        /// <summary>OperacaoFaturamentoPagar</summary>
        public OperacaoFaturamentoPagarVO OperacaoFaturamentoPagar { get; set; }

        /// <summary>OperacaoFaturamentoPagarParcelaList</summary>
        public IList<OperacaoFaturamentoPagarParcelaVO> OperacaoFaturamentoPagarParcelaList { get; set; }

        /// <summary>TipoOperacaoFinanceiraOrigem</summary>
        public TipoOperacaoFinanceiraEnum TipoOperacaoFinanceiraOrigem { get; set; }

        /// <summary>Registradora</summary>
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }

        /// <summary>Tesouraria</summary>
        public FinanceiroTesourariaVO Tesouraria { get; set; }

        /// <summary>ContaBancaria</summary>
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }

        /// <summary>Cedente</summary>
        public FinanceiroCedenteVO Cedente { get; set; }

        /// <summary>
        /// A plain decimal with no range check here; it stays 0 when the caller leaves it unset.
        /// </summary>
        public decimal TaxaValor { get; set; }
        /// <summary>
        /// The lower-case name is kept as declared, and the value stays null when not set.
        /// </summary>
        public string observacao { get; set; }
    }
}
