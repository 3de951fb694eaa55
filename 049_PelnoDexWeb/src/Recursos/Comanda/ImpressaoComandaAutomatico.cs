/*
 * Runs the automatic comanda printing service on a background loop. Init reads whether any company
 * has the service active and calls Executar or Parar. Executar replaces the worker thread, and the
 * worker checks on every pass whether it is still the current one. Each pass reads every active
 * company config and prints its pending jobs through ImprimirPendentes, then sleeps for the
 * configured timeout.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Servico.Comanda;
using PelnoDex.Domain.Enums.Atendimento.Comanda;
using PelnoDex.Domain.Enums.Servico;
using PelnoDex.Web.Recursos.Contracts;
using PelnoDex.Web.Relatorios.Operacoes.Comanda;
using System;
using System.Linq;

namespace PelnoDex.Web.Recursos.Comanda
{
    /// <summary>
    /// Thread em segundo plano que imprime nas impressoras de comanda as impressões pendentes
    /// (TbOpr_ImpressaoPendenteComanda) das empresas com o serviço ativo: a cada Timeout segundos, até
    /// NumeroTentativas tentativas por impressão.
    /// </summary>
    public class ImpressaoComandaAutomatico : ServicoAutomatico
    {
        /// <summary>
        /// This field is the only record of the current worker. MetodoImpressao exits as soon as it
        /// no longer points at the running thread.
        /// </summary>
        public ThreadServicoAutomatico Thread;

        public override ServicoCodigoEnum CodigoEnum
        {
            get { return ServicoCodigoEnum.ImpressaoComandaAutomatico; }
        }

        public override string Key
        {
            get { return "ImpressaoComandaAutomatico"; }
        }

        public override void Init()
        {
            try
            {
                var servicoVO = new ImpressaoComandaAutomaticoVO();
                // Only the IsAtivo flag is loaded. One active config in any company is enough to
                // start the thread.
                var ativos = servicoVO.GetAll(ExpressionList.New(() => servicoVO.IsAtivo),
                                              DetachedCriteria.New(() => servicoVO.IsAtivo == true));
                if (ativos.Count > 0)
                {
                    Executar();
                }
                else
                {
                    Parar();
                }
            }
            catch (Exception e)
            {
                // Init errors are logged with the service code but no company, and the thread is
                // neither started nor stopped.
                VeltatecServiceBusiness.SaveErrorLog(CodigoEnum, e.Message);
            }
        }

        public override void Executar()
        {
            // Any live worker is marked to abort, repeating until it is no longer alive, before a
            // new one is assigned.
            while (Thread != null && Thread.Thread.IsAlive)
                Thread.MarkAbort();
            // Once the field points at the new thread, an old loop that is still running fails its
            // identity check and exits.
            Thread = new ThreadServicoAutomatico(MetodoImpressao);
            Thread.Start();
        }

        public override void Parar()
        {
            while (Thread != null && Thread.Thread.IsAlive)
            {
                Thread.MarkAbort();
                Thread = null;
            }
        }

        private void MetodoImpressao()
        {
            while (true)
            {
                // The default wait is 7 seconds and applies when there are no active configs or
                // the query fails.
                int espera = 7;
                EmpresaVO empresa = null;
                try
                {
                    // The loop exits when the service was stopped, replaced by another thread, or
                    // marked to abort.
                    if (Thread == null || Thread.Thread != System.Threading.Thread.CurrentThread || (Thread.IsAbort && Thread.Thread.IsAlive))
                        break;

                    var servicoVO = new ImpressaoComandaAutomaticoVO();
                    var configs = servicoVO.GetAll(ExpressionList.New(() => servicoVO.Empresa.Id,
                                                                      () => servicoVO.NumeroTentativas,
                                                                      () => servicoVO.Timeout),
                                                   DetachedCriteria.New(() => servicoVO.IsAtivo == true));

                    foreach (var config in configs)
                    {
                        empresa = config.Empresa;
                        // The wait is overwritten for each company, so the last config decides it.
                        // Example: timeouts 5 then 0 give a wait of 1 second, because the minimum
                        // is 1.
                        espera = Math.Max(1, config.Timeout);
                        ImprimirPendentes(config);
                    }
                }
                catch (Exception e)
                {
                    // The company is the one being processed when the error occurred, or null if
                    // the config query failed. A failure stops the remaining companies for this
                    // pass only.
                    VeltatecServiceBusiness.SaveErrorLog(empresa, CodigoEnum, e.Message);
                }
                System.Threading.Thread.Sleep(espera * 1000);
            }
        }

        /// <summary>
        /// Os pedidos pendentes de uma empresa: um de comanda imprime o pedido do atendimento inteiro; o
        /// de item cancelado, o aviso do cancelamento; o de conferência, a conferência do atendimento; as
        /// fichas individuais, uma a uma. Impressa, a pendência ganha a data; com erro, conta a tentativa.
        /// </summary>
        private static void ImprimirPendentes(ImpressaoComandaAutomaticoVO config)
        {
            var empresaId = config.Empresa.Id;
            var tentativas = config.NumeroTentativas;
            var pendenteVO = new ImpressaoPendenteComandaVO();
            // Jobs already printed, or whose attempt count has reached NumeroTentativas, are
            // excluded. Example: with 3 attempts, a job failing every time is tried at counts 0, 1
            // and 2, then never again.
            var pendentes = pendenteVO.GetAll(DetachedCriteria.New(() => pendenteVO.Atendimento.Empresa.Id == empresaId,
                                                                   () => pendenteVO.DataImpressao == null,
                                                                   () => pendenteVO.Tentativas < tentativas));

            // Jobs with the same service, order, printer, type and individual-ticket flag are
            // printed as one, so duplicates queued for one order print once.
            foreach (var grupo in pendentes.GroupBy(p => new { Atendimento = p.Atendimento.Id, Pedido = p.AtendimentoMesaPedido?.Id, Impressora = p.ImpressoraComanda.Id, p.Tipo, p.IsFichaIndividual }))
            {
                var pendente = grupo.First();
                // The printer is taken from the group's first job. The grouping key guarantees all
                // jobs in the group share it.
                var impressora = pendente.ImpressoraComanda.FillEntity<Domain.Entities.Cadastro.Atendimento.ImpressoraComandaVO>();
                try
                {
                    if (pendente.IsFichaIndividual)
                    {
                        // Each ticket is dated as soon as it prints. If a later ticket fails, the
                        // printed ones are not reprinted, while the group's jobs still count an
                        // attempt.
                        foreach (var item in grupo)
                        {
                            var fichaVO = new ImpressaoPendenteComandaFichaVO();
                            var itemId = item.Id;
                            foreach (var ficha in fichaVO.GetAll(DetachedCriteria.New(() => fichaVO.ImpressaoPendenteComanda.Id == itemId,
                                                                                      () => fichaVO.DataImpressao == null)))
                            {
                                ComandaReportUtils.ImprimirFichaIndividualPendente(config.Empresa, impressora, ficha);
                                ficha.DataImpressao = DateTime.Now;
                                ficha.SaveSingleOperation(() => ficha.DataImpressao);
                            }
                        }
                    }
                    else if (pendente.Tipo == ImpressaoComandaTipoEnum.ComandaCancelada)
                    {
                        // Cancelled-item notices print one per job, because each job carries its
                        // own item.
                        foreach (var item in grupo)
                            ComandaReportUtils.ImprimirComandaCancelada(config.Empresa, impressora, item);
                    }
                    else if (pendente.Tipo == ImpressaoComandaTipoEnum.ComandaConferencia)
                    {
                        // A conference print depends only on the service, so the group prints it
                        // once.
                        ComandaReportUtils.ImprimirComandaConferencia(config.Empresa, pendente.Atendimento, impressora);
                    }
                    else
                    {
                        ComandaReportUtils.ImprimirComandaPendente(config.Empresa, impressora, pendente.Atendimento, pendente.AtendimentoMesaPedido);
                    }

                    // Every job in the group is marked printed only after the whole group
                    // succeeded.
                    foreach (var item in grupo)
                    {
                        item.DataImpressao = DateTime.Now;
                        item.SaveSingleOperation(() => item.DataImpressao);
                    }
                }
                catch (Exception e)
                {
                    // A failure anywhere in the group counts one attempt for all of its jobs.
                    foreach (var item in grupo)
                    {
                        item.Tentativas++;
                        // The error text is capped at 1000 characters before it is stored.
                        item.MessagemErro = Veltatec.Base.Utils.StringUtils.StrMax(e.Message, 1000);
                        item.SaveSingleOperation(() => item.Tentativas, () => item.MessagemErro);
                    }
                }
            }
        }
    }
}
