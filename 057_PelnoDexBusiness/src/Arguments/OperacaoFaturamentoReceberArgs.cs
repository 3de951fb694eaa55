/*
 * Carries the inputs for billing an OperacaoFaturamentoReceberVO and its installments as plain
 * settable properties, with no validation or defaults. Reference members start null, IsDevolucao
 * starts false and the origin enum starts at its default.
 */
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Arguments
{
    public class OperacaoFaturamentoReceberArgs
    {
        public EmpresaVO Empresa { get; set; } 

        public UsuarioVO Usuario { get; set; }

        public OperacaoVO Operacao { get; set; }

        public ClienteVW Cliente { get; set; }

        /// <summary>
        /// Holds a PessoaVW alongside the ClienteVW; they are separate members and nothing here
        /// ties one to the other.
        /// </summary>
        public PessoaVW Pessoa { get; set; }

        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        public OperacaoFaturamentoReceberVO OperacaoFaturamentoReceber { get; set; }

        public IList<OperacaoFaturamentoReceberParcelaVO> OperacaoFaturamentoReceberParcelaList { get; set; }

        /// <summary>
        /// Named TipoOperacaoFinanceiraOrigem here, while the other argument classes call the same
        /// enum type TipoOrigem.
        /// </summary>
        public TipoOperacaoFinanceiraEnum TipoOperacaoFinanceiraOrigem { get; set; }

        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }

        public FinanceiroCedenteVO Cedente { get; set; }

        public FinanceiroTesourariaVO Tesouraria { get; set; }

        public bool IsDevolucao { get; set; }

        public string Observacao { get; set; }
    }
}
