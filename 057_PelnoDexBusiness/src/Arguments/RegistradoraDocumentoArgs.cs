/*
 * Settable inputs for a Registradora document that overlap with AtendimentoFaturamentoArgs but
 * carry no sale, installment list or card brand. Nothing is validated, so unset references stay
 * null.
 */
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Arguments
{
    public class RegistradoraDocumentoArgs
    {
        public EmpresaVO Empresa { get; set; }

        public UsuarioVO Usuario { get; set; }

        public OperacaoVO Operacao { get; set; }

        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }

        public FinanceiroRedeCartaoVO RedeCartao { get; set; }

        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        public TipoOperacaoFinanceiraEnum TipoOrigem { get; set; }

        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }

        public ClienteVW Cliente { get; set; }

        /// <summary>
        /// Only an installment count travels here, not the installments themselves; it is 0 when
        /// left unset.
        /// </summary>
        public int QtdParcelas { get; set; }

        public FinanceiroCedenteVO Cedente { get; set; }
    }
}
