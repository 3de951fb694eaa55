/*
 * Runs the shared pass logic for the concrete per-company tasks, which differ only in their Tarefa
 * and the pause after a successful pass. Each pass, started through OnRunWorker, skips work when
 * cancellation is pending or when a wait check delays it. Otherwise it raises DoWork, logs the
 * total and sets the next check. TaskCompleted, passed as the continuation, then starts the
 * following pass or stops the job.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.NFe.Monitor.Args;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Integrator;

namespace Veltatec.NFe.Monitor.Contracts
{
    public abstract class TaskPadraoImpl : TaskImpl
    {
        private readonly int proximaEtapaSegundos;

        protected TaskPadraoImpl(
            Integrator.Integrator integrator,
            Empresa empresa,
            Tarefa tarefa,
            int proximaEtapaSegundos)
            : base(integrator, empresa, tarefa)
        {
            this.proximaEtapaSegundos = proximaEtapaSegundos;
            // Installed here so that RunWorker and TaskCompleted can start passes.
            OnRunWorker = RunWorkerAction;
        }

        private void RunWorkerAction()
        {
            TaskUtils.RunContinueWith(
                @this: async () =>
                {
                    if (CancellationPending)
                        return;

                    // Each wait check delays and returns, which ends the pass without work; the
                    // continuation then starts a new pass that checks again from the top.
                    if (await IsAguardouProximaChecagem())
                        return;

                    if (await IsAguardouConexaoBancoDados())
                        return;

                    if (await IsAguardouOutraTarefa())
                        return;

                    try
                    {
                        IsTaskWorking = true;

                        DoWorkEventArgs args = new DoWorkEventArgs();
                        LogDebugOnDoWork();
                        await OnDoWork(sender: this, e: args);
                        LogDebugTotalProcessado(totalProcessado: args.Total);

                        AvancarProximaChecagem(segundos: proximaEtapaSegundos);
                    }
                    catch (InvalidOperationException)
                    {
                        // Rethrown so that TaskCompleted receives it and stops the job.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other error pushes the next check 5 seconds ahead instead of
                        // proximaEtapaSegundos and is logged, and the job keeps running.
                        AvancarProximaChecagem(5);
                        integrator.LogErrorExecutarTarefa(tarefa: Tarefa, database: Database, empresaId: EmpresaId, ex: ex);
                    }
                    finally
                    {
                        IsTaskWorking = false;
                    }
                },
                continuationAction: TaskCompleted
            );
        }
    }
}
