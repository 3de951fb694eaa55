/*
 * Decides whether a supervisor may authorise an action identified by a SupervisorCredencialEnum
 * value and builds the matching denial text. The extension overload wraps the credential in
 * AutenticaSupervisorBusinessArgs and defers to the main check. The main check maps each listed
 * credential to a boolean permission on SupervisorVO. Discount and overdue-duplicate credentials
 * also compare a limit on the supervisor with a value carried in the args.
 */
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Enums;

#region Helpers

using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Shared.Helpers;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Financeiro;

#endregion

namespace PelnoDex.PDV.Helpers
{
    public static class SegurancaHelper
    {
        public const string AUTENTICACAO_INVALIDA    = "Autenticação inválida";
        public const string SUPERVISOR_SEM_CREDENCIAL = "Supervisor não possui credencial necessária";

        /// <summary>
        /// Appends the credential's numeric value in parentheses unless the credential is null or
        /// Nenhuma. Example: a credential whose int value is 7 gives "Supervisor não possui
        /// credencial necessária (7)".
        /// </summary>
        public static string GetMsgSupervisorSemCredencial(SupervisorCredencialEnum? credencial)
        {
            var msg = SUPERVISOR_SEM_CREDENCIAL;
            if (credencial is not null and not SupervisorCredencialEnum.Nenhuma)
            {
                msg += $" ({(int)credencial.Value})";
            }
            return msg;
        }

        /// <summary>
        /// Extension form for callers that hold only the credential; it builds the args object from
        /// it.
        /// </summary>
        public static bool ChecarCredencialSupervisor(this SupervisorVO supervisor, SupervisorCredencialEnum credencial)
        {
            return ChecarCredencialSupervisor(supervisor, new AutenticaSupervisorBusinessArgs(credencial));
        }

        public static bool ChecarCredencialSupervisor(SupervisorVO supervisor, AutenticaSupervisorBusinessArgs autenticaSupervisorArgs)
        {
            // A missing supervisor is always denied, whatever the credential.
            if (supervisor is null)
            {
                return false;
            }
            else if (autenticaSupervisorArgs is null)
            {
                // With no args there is nothing to check, so any non-null supervisor passes.
                return true;
            }

            switch (autenticaSupervisorArgs.Credencial)
            {
                // Needs the flag and enough days of allowance. Example:
                // QtdeDiasLiberarClienteComDplEmAtraso 30 allows 30 days overdue but not 31.
                case SupervisorCredencialEnum.LiberarClienteComDplEmAtraso:     return supervisor.LiberarClienteComDplEmAtraso && supervisor.QtdeDiasLiberarClienteComDplEmAtraso >= autenticaSupervisorArgs.QuantidadeDiasDplEmAtraso;
                case SupervisorCredencialEnum.LiberarClienteComLimiteInsuf:    return supervisor.LiberarClienteComLimiteInsuficiente;
                case SupervisorCredencialEnum.LiberarClienteBloqueado:         return supervisor.LiberarClienteBloqueado;
                case SupervisorCredencialEnum.LiberarProdutoEstoqueInsuf:      return supervisor.LiberarProdutoComEstoqueInsuficiente;
                case SupervisorCredencialEnum.LiberarCancelamentoVenda:        return supervisor.LiberarCancelamentoVenda;
                case SupervisorCredencialEnum.LiberarCancelamentoItem:         return supervisor.LiberarCancelamentoItem;
                case SupervisorCredencialEnum.LiberarImpressaoSaldoRegistrad:  return supervisor.LiberarImpressaoSaldoRegistradora;
                case SupervisorCredencialEnum.LiberarAberturaRegistradora:     return supervisor.LiberarAberturaRegistradora;
                case SupervisorCredencialEnum.LiberarFechamentoRegistradora:   return supervisor.LiberarFechamentoRegistradora;
                case SupervisorCredencialEnum.LiberarSangriaRegistradora:      return supervisor.LiberarSangriaRegistradora;
                case SupervisorCredencialEnum.LiberarSuprimentoRegistradora:   return supervisor.LiberarSuprimentoRegistradora;
                case SupervisorCredencialEnum.LiberarAberturaGaveta:           return supervisor.LiberarAberturaGaveta;
                // Pure limit check with no separate flag. Example: DescontoMaximoGeral 10 allows a
                // 10 percent discount but not 10.5.
                case SupervisorCredencialEnum.LiberarDescontoVenda:            return supervisor.DescontoMaximoGeral >= autenticaSupervisorArgs.PercentualDescontoConcedido;
                case SupervisorCredencialEnum.LiberarReimpressaoVenda:         return supervisor.LiberarReimpressaoVenda;
                case SupervisorCredencialEnum.LiberarBaixaDpl:                 return supervisor.LiberarBaixaDpl;
                // Both duplicate-discount credentials also require LiberarBaixaDpl, so a
                // supervisor who cannot settle duplicates cannot discount them.
                case SupervisorCredencialEnum.LiberarDescontoBaixaDpl:         return supervisor.LiberarBaixaDpl && supervisor.DescontoBaixa >= autenticaSupervisorArgs.PercentualDescontoConcedido;
                case SupervisorCredencialEnum.LiberarDescontoBaixaDplValorCapital: return supervisor.LiberarBaixaDpl && supervisor.DescontoBaixaValorCapital >= autenticaSupervisorArgs.PercentualDescontoConcedido;
                case SupervisorCredencialEnum.LiberarRetornoVendaBalcao:       return supervisor.LiberarRetornoVendaBalcao;
                case SupervisorCredencialEnum.LiberarAlterarEncerrantes:       return supervisor.LiberarAlterarEncerrantes;
                case SupervisorCredencialEnum.LiberarAfericao:                 return supervisor.LiberarAfericao;
                case SupervisorCredencialEnum.LiberarVendaCheque:              return supervisor.LiberarVendaChequeClienteSemCadastro;
            }

            // Any credential not listed in the switch, Nenhuma included, is granted.
            return true;
        }
    }
}
