/*
 * Bundles the inputs of one billing call into a single mutable object with no behaviour of its
 * own. Each member is an auto-property with a public setter, and nothing is validated or
 * defaulted. Reference members stay null and TipoOrigem holds the enum's default until a caller
 * sets them.
 */
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Arguments
{
    public class AtendimentoFaturamentoArgs
    {
        public EmpresaVO Empresa { get; set; }

        public UsuarioVO Usuario { get; set; }

        public VendaVO Venda { get; set; }

        public OperacaoVO Operacao { get; set; }

        public OperacaoRecebimentoVO OperacaoRecebimento { get; set; }

        public FinanceiroRedeCartaoVO RedeCartao { get; set; }

        public FinanceiroBandeiraCartaoVO BandeiraCartao { get; set; }

        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        public AtendimentoFaturamentoVO AtendimentoFaturamento { get; set; }

        /// <summary>
        /// Typed as IList, so any list implementation fits; it starts null, not empty.
        /// </summary>
        public IList<AtendimentoFaturamentoParcelaVO> AtendimentoFaturamentoParcelaList { get; set; }

        public TipoOperacaoFinanceiraEnum TipoOrigem { get; set; }

        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }

        /// <summary>
        /// A second RegistradoraAberturaVO, kept apart from RegistradoraAbertura so two openings
        /// can be passed in the same call.
        /// </summary>
        public RegistradoraAberturaVO RegistradoraAberturaTroco { get; set; }

        public ClienteVW Cliente { get; set; }

        public FinanceiroCedenteVO Cedente { get; set; }

        public FinanceiroContaBancariaVO ContaBancariaPix { get; set; }

        public string ValeControle { get; set; }
    }
}
