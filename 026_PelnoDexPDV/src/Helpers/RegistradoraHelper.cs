/*
 * Opens and closes the operator's cash register and reports whether an opening exists.
 * EfetuarAbertura and EfetuarEncerramento each write every database change inside one transaction
 * from a PdvEntity entity manager, rolling back and rethrowing on any error. Receipts are printed
 * only after the commit. A print failure never undoes the register operation; it becomes the text
 * of the out mensagem parameter instead. The remaining methods are lookups and guards: message
 * formatting, a null check, checks for an open or not-yet-closed opening, and a query to the
 * management system through DataSyncHelper.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Util.Lib.Windows.Extensions;
using log4net;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Linq.Expressions;
using System.Net;
using System.Text;
using System.Transactions;

#region Helpers

using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Business.Operacoes.Sistema;
using PelnoDex.PDV.Utils;
using System.Windows.Forms;
using System.Data.Sql;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using Veltatec.Base.Utils;

#endregion

namespace PelnoDex.PDV.Helpers
{
    public static class RegistradoraHelper
    {
        #region Constantes

        /// <summary>
        /// Format string where {0} is the register Id and {1} its DefaultText; ContemAbertura uses
        /// it as a returned message rather than throwing it.
        /// </summary>
        public static readonly string REGISTRADORA_SEM_ABERTURA_EXCEPTION = "Registradora '{0}' ({1}) com abertura não efetuada.";

        #endregion

        #region Métodos Público

        /// <summary>
        /// Example: a register with Id 3 and DefaultText "Caixa 1" gives "'3' (Caixa 1)".
        /// </summary>
        public static string GetRegistradoraInfo(FinanceiroRegistradoraVO registradora)
        {
            return string.Format("'{0}' ({1})", registradora.Id, registradora.DefaultText);
        }

        /// <summary>
        /// Guard for callers: a null register raises InvalidOperationException, and any other value
        /// returns without effect.
        /// </summary>
        public static void ChecarSeRegistradoraEstaNula(FinanceiroRegistradoraVO registradora)
        {
            if (registradora is null)
            {
                throw new InvalidOperationException("Registradora não pode ser nula.");
            }
        }

        /// <summary>
        /// Abre registradora no banco de dados.<br/>
        /// Obs.: Em caso de exceção não é retoranda, logo, a abertura efetuada afetará na conferência do supervisor.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO EfetuarAbertura(EfetuaAberturaRegistradoraBusinessArgs args, Action<string> onShowStatus, out string mensagem)
        {
            // A null mensagem on return means no print warning; a database failure throws instead
            // of setting it.
            mensagem = null;

            var saldoInicial = args.SaldoInicial;
            var operador = args.Operador;

            // Efetua abertura no banco de dados.
            FinanceiroRegistradoraAberturaVO abertura = null;
            // The same text is stored as the supply description and later extended with the
            // supervisor line for the printed receipt only.
            var sangriaSuprimentoInformacao = "Abertura Registradora";
            // The opening, the initial meter readings and the supply share the entity manager em,
            // so they are committed or rolled back together.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Abre registradora.
                    abertura = FinanceiroRegistradoraMovimentoBusiness.EfetuarAbertura(em, operador, saldoInicial, SistemaUtils.GetIpAdress(), Dns.GetHostName());

                    // Efetua a leitura dos encerrantes inicial.
                    if (AppConfig.Abastecimento.IsHabilita && args.LeituraEncerranteInicialDict is not null)
                    {
                        // Runs only when fuel dispensing is enabled in configuration and the
                        // caller supplied readings; a null dictionary skips the readings even when
                        // the feature is on.
                        AbastecimentoBusiness.EfetuarLeituraEncerranteInicial(em, args.LeituraEncerranteInicialDict, abertura);
                    }

                    // Efetua o suprimento quando o valor direposto for > 0
                    if (saldoInicial > 0)
                    {
                        // A zero or negative opening balance skips the supply entirely, so no
                        // supply record is written and no supply receipt is printed.
                        var centroCustoSuprimento = FinanceiroCentroCustoBusiness.GetCentroCustoSuprimento();
                        var tesourariaId = AppConfig.Ambiente.TesourariaId;
                        var numeroSerie = AppConfig.Ambiente.NumeroSerie;

                        ComprovanteNaoFiscalBusiness.EfetuarSuprimento(em, abertura, tesourariaId, centroCustoSuprimento,
                                                                       saldoInicial, sangriaSuprimentoInformacao, abertura.Operacao,
                                                                       numeroSerie, args.Supervisor);
                    }

                    // Commit happens before any printing, so from here the opening stands even if
                    // the receipt fails.
                    em.CommitTransaction();
                }
                catch
                {
                    // Rolls back the opening, the readings and the supply as one unit, then
                    // rethrows so the caller sees the original exception.
                    em.RollbackTransaction();
                    throw;
                }
            }

            // Efetua impressão do suprimento.
            try
            {
                // Same condition as the supply above, so a receipt is printed only when a supply
                // was recorded.
                if (saldoInicial > 0)
                {
                    sangriaSuprimentoInformacao += $"{StringUtils.NewLine()}Autorizado por: {args.Supervisor.DefaultText}";
                    onShowStatus?.Invoke("Imprindo suprimento");
                    PrintEngineHelper.ImprimirCupomSuprimento(operador, saldoInicial, sangriaSuprimentoInformacao);
                }
            }
            catch (Exception ex)
            {
                // Print errors are turned into a message and the committed opening is still
                // returned.
                mensagem = $"Abertura efetuada com suscesso, porém houve falha ao imprimir suprimento.{StringUtils.NewLine()}{ex.Message}";
            }

            return abertura;
        }

        /// <summary>
        /// Efeutal encerramento da registradora que esta aberta.
        /// </summary>
        public static FinanceiroRegistradoraAberturaVO EfetuarEncerramento(EfetuaEncerramentoRegistradoraBusinessArgs args, Action<string> onShowStatus, out string mensagem)
        {
            mensagem = null;

            // The supervisor is checked before any database work because it is needed later for
            // the printed "Autorizado por" lines.
            if (args.Supervisor is null)
            {
                throw new InvalidOperationException("Supervisor inválido ou inexistente.");
            }

            FinanceiroRegistradoraAberturaVO abertura = null;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Obtém abertura.
                    abertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, args.Operador);

                    // Efetua encerramento.
                    var argsConferencia = new RegistradoraEfetuaEncerramentoBusinessArgs()
                    {
                        EntityManager = em,
                        Abertura = abertura,
                        ValorInformadoDinheiro = args.ValorInformadoDinheiro,
                        ValorInformadoCartao = args.ValorInformadoCartao,
                        ValorInformadoCrediario = args.ValorInformadoCrediario,
                        ValorInformadoCheque = args.ValorInformadoCheque,
                        ValorInformadoVale = args.ValorInformadoVale,
                        ValorInformadoBoleto = args.ValorInformadoBoleto,
                        ValorInformadoCredito = args.ValorInformadoCredito,
                        ValorInformadoPix = args.ValorInformadoPix,
                        ValorInformadoDeposito = args.ValorInformadoDeposito,
                        ValorInformadoTroca = args.ValorInformadoTroca,
                    };
                    // The ten informed amounts are passed to the count, which returns the closing
                    // record; its Operacao later becomes the origin of each withdrawal operation.
                    var encerramento = FinanceiroRegistradoraMovimentoBusiness.EfetuarConferencia(argsConferencia);

                    // Efetua a leitura dos encerrantes final.
                    if (AppConfig.Abastecimento.IsHabilita && args.LeituraEncerranteFinalDict is not null)
                    {
                        // Final meter readings follow the same rule as the opening: fuel feature
                        // enabled and a non-null dictionary.
                        AbastecimentoBusiness.EfetuarLeituraEncerranteFinal(em, args.LeituraEncerranteFinalDict, abertura);
                    }

                    // Operator and register come from the stored opening, not from args, so the
                    // withdrawal descriptions name the register that was actually opened.
                    var tesourariaId = AppConfig.Ambiente.TesourariaId;
                    var numeroSerie = AppConfig.Ambiente.NumeroSerie;
                    var operador = abertura.Operador;
                    var registradora = abertura.Registradora;

                    // Efetua sangria.
                    EfetuaSangria(CentroCustoEnum.RegistradoraDinheiro, args.ValorInformadoDinheiro, tesourariaId);
                    // From this call on the treasury id is omitted and stays null; only the cash
                    // withdrawal above is tied to AppConfig.Ambiente.TesourariaId.
                    EfetuaSangria(CentroCustoEnum.RegistradoraCartao, args.ValorInformadoCartao);
                    EfetuaSangria(CentroCustoEnum.RegistradoraCrediario, args.ValorInformadoCrediario);
                    EfetuaSangria(CentroCustoEnum.RegistradoraCheque, args.ValorInformadoCheque);
                    EfetuaSangria(CentroCustoEnum.RegistradoraVale, args.ValorInformadoVale);
                    EfetuaSangria(CentroCustoEnum.RegistradoraBoleto, args.ValorInformadoBoleto);
                    EfetuaSangria(CentroCustoEnum.RegistradoraCredito, args.ValorInformadoCredito);
                    EfetuaSangria(CentroCustoEnum.RegistradoraPix, args.ValorInformadoPix);
                    EfetuaSangria(CentroCustoEnum.RegistradoraDeposito, args.ValorInformadoDeposito);
                    EfetuaSangria(CentroCustoEnum.RegistradoraTrocaVales, args.ValorInformadoTroca);

                    // Local function, callable above its declaration, that captures em, abertura,
                    // encerramento, operador, registradora and numeroSerie. Amounts of zero or
                    // less produce nothing. Example: cash 150 and Pix 0 produce one withdrawal, on
                    // the cash cost centre, with the treasury id.
                    void EfetuaSangria(CentroCustoEnum pCentroCusto, decimal pValor, double? pTesourariaId = null)
                    {
                        if (pValor > 0)
                        {
                            // Obtém centro de custo.
                            var centroCustoSangria = FinanceiroCentroCustoBusiness.GetCentroCusto((double)pCentroCusto);

                            // Gera operação.
                            var operacaoSangria = OperacaoBusiness.GerarOperacao(operador, $"Sangria Encerramento Registradora {registradora.Id} ({registradora.DefaultText})");
                            // Links each withdrawal operation to the closing operation; it must be
                            // saved before the receipt record that references it.
                            operacaoSangria.OperacaoOrigemId = encerramento.Operacao.Id;
                            em.Save(operacaoSangria);

                            ComprovanteNaoFiscalBusiness.EfetuarSangriaEncerramento(em, abertura, pTesourariaId, centroCustoSangria,
                                                                                    pValor, OperacaoNaoFiscalEstadoEnum.Concluido,
                                                                                    operacaoSangria, numeroSerie);
                        }
                    }

                    // Confirma Encerramento.
                    FinanceiroRegistradoraMovimentoBusiness.ConfirmarEncerramento(em, encerramento);

                    // The count, the meter readings, every withdrawal and the confirmation are
                    // committed together; a failure in any of them rolls back all of them.
                    em.CommitTransaction();
                }
                catch
                {
                    // Undoes the whole closing and rethrows, so no receipt is printed for a
                    // closing that did not persist.
                    em.RollbackTransaction();
                    throw;
                }
            }

            // Realiza impressões após commit.
            var builder = new StringBuilder();

            // Imprrime movimento da registradora.
            try
            {
                // Each print below runs in its own try block, so one failure does not stop the
                // later prints; failures are collected in builder.
                onShowStatus?.Invoke("Imprimindo movimentação da registradora");

                PrintEngineHelper.ImprimirFinanceiroRegistradoraEncerramento(abertura, args.Supervisor, args.TipoImpressao, args.ShowDialog);
            }
            catch (Exception ex)
            {
                // Environment.NewLine is used as {0} both before and after the exception text, so
                // entries in builder stay separated.
                builder.AppendFormat("Falha ao imprimir a movimentação da registradora:{0}{1}{0}", Environment.NewLine, ex.Message);
            }

            // The per-payment receipts are printed only when args reports an informed value;
            // within that, each type still needs an amount above zero.
            if (args.ContemValorInformado)
            {
                // Prints one receipt for a payment type with a positive amount. The label is the
                // type's Description with special characters removed, plus the supervisor line.
                void ImprimirSangria(TipoLancamentoEnum tipo, decimal valor)
                {
                    try
                    {
                        if (valor > 0)
                        {
                            onShowStatus?.Invoke($"Imprindo sangria ({tipo})");

                            var informacao = $"Encerramento Registradora - {tipo.Description().RemoveSpecials()}";
                            informacao += $"{StringUtils.NewLine()}Autorizado por: {args.Supervisor.DefaultText}";
                            PrintEngineHelper.ImprimirCupomConferenciaRegistradora(args.Operador, valor, informacao);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Records the failed payment type and continues with the next call.
                        builder.AppendFormat("Falha ao imprimir sangria ({0}):{1}{2}{1}", tipo, Environment.NewLine, ex.Message);
                    }
                }

                // Called in the same order as the withdrawals above, so receipts come out in that
                // order.
                ImprimirSangria(TipoLancamentoEnum.Dinheiro,    args.ValorInformadoDinheiro);
                ImprimirSangria(TipoLancamentoEnum.Cartao,      args.ValorInformadoCartao);
                ImprimirSangria(TipoLancamentoEnum.Crediario,   args.ValorInformadoCrediario);
                ImprimirSangria(TipoLancamentoEnum.Cheque,      args.ValorInformadoCheque);
                ImprimirSangria(TipoLancamentoEnum.Vale,        args.ValorInformadoVale);
                ImprimirSangria(TipoLancamentoEnum.Boleto,      args.ValorInformadoBoleto);
                ImprimirSangria(TipoLancamentoEnum.Credito,     args.ValorInformadoCredito);
                ImprimirSangria(TipoLancamentoEnum.Pix,         args.ValorInformadoPix);
                ImprimirSangria(TipoLancamentoEnum.Deposito,    args.ValorInformadoDeposito);
                ImprimirSangria(TipoLancamentoEnum.TrocaVales,  args.ValorInformadoTroca);
            }

            // Example: if only the Pix receipt fails, mensagem becomes "Encerramento concluído,
            // porém:" followed by two new lines and the Pix failure text.
            if (builder.Length > 0)
                mensagem = string.Format("Encerramento concluído, porém:{0}{1}", StringUtils.NewLine(2), builder);

            return abertura;
        }

        public static bool ContemAbertura(out string mensagem)
        {
            mensagem = null;

            // Uses the operator from application configuration rather than a parameter, and that
            // operator's register for the message.
            var operador = AppConfig.Ambiente.Operador;
            var contemAberura = FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(operador);
            // On false, mensagem names the register through REGISTRADORA_SEM_ABERTURA_EXCEPTION;
            // on true it stays null.
            if (contemAberura is false)
                mensagem = string.Format(REGISTRADORA_SEM_ABERTURA_EXCEPTION, operador.Registradora.Id, operador.Registradora.DefaultText);

            return contemAberura;
        }

        public static bool ContemAberturaNaoEncerrada(out FinanceiroRegistradoraAberturaVO aberturaOut)
        {
            // This instance only gives the lambdas below something to refer to; it is replaced by
            // the query result on the same line.
            var abertura = new FinanceiroRegistradoraAberturaVO();
            abertura = FinanceiroRegistradoraMovimentoBusiness.GetQualquerAberturaNaoEncerrada(ExpressionList.New(() => abertura.Registradora.Descricao,
                                                                                                             () => abertura.Operador.Nome,
                                                                                                             () => abertura.DataHoraAbertura));
            aberturaOut = abertura;
            // Returns false with a null out value when no unclosed opening is found for any
            // register.
            return abertura != null;
        }

        public static (bool RegistradoraAberturaIsLiberada, Exception Exception) ChecarSePodeEfetuarAberturaRegistradoraNoSistemaGestor()
        {
            // Delegates to DataSyncHelper.Send with 5000 and a factory for the failure text; the
            // tuple it returns goes back to the caller unchanged.
            return DataSyncHelper.Send(send => send.ChecarSePodeEfetuarAberturaRegistradora(),
                                       5000,
                                       () => "Falha ao checar se pode efetuar abertura no Sistema Gestor");
        }

        #endregion
    }
}
