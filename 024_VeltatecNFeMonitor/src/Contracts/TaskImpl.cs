/*
 * Base for the monitor's recurring background jobs, each bound to one company and one Tarefa.
 * RunWorker marks the job running and invokes OnRunWorker, which a subclass sets to start one
 * pass. TaskCompleted then handles each pass's result and either stops the job or invokes
 * OnRunWorker again, so passes repeat until cancellation or an InvalidOperationException. Passes
 * call the DoWork subscribers through OnDoWork. The helper methods let a pass back off while the
 * next-check time has not arrived, while the database connection is being made, or while the
 * integrator reports another task busy.
 */
using System;
using System.Threading.Tasks;
using Veltatec.Base.Utils;
using Veltatec.NFe.Monitor.Args;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Delegates;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Integrator;

namespace Veltatec.NFe.Monitor.Contracts
{
    public abstract class TaskImpl : ITask
    {
        protected readonly Integrator.Integrator integrator;
        /// <summary>
        /// Set by the subclass constructor to the action that starts one pass; if it is left null,
        /// RunWorker and TaskCompleted only log.
        /// </summary>
        protected Action OnRunWorker;
        
        public event AsyncEventHandler<DoWorkEventArgs> DoWork;

        /// <summary>
        /// Starts at construction time, so the first pass is not held back by
        /// IsAguardouProximaChecagem.
        /// </summary>
        protected DateTime ProximaChecagem { get; private set; } = DateTime.Now;

        internal Empresa Empresa { get; }
        /// <summary>
        /// 0 when there is no company or its id is null.
        /// </summary>
        internal int EmpresaId => Empresa?.EmpresaId ?? 0;
        internal string Database => Empresa?.BancoDados;
        internal Tarefa Tarefa { get; }

        /// <summary>
        /// Set by TaskPadraoImpl only while a pass is running its DoWork step, unlike IsWorking,
        /// which stays true from RunWorker until the job stops.
        /// </summary>
        internal bool IsTaskWorking { get; set; }
        
        public bool IsWorking { get; private set; }
        /// <summary>
        /// Set by Cancelar and checked at the start and end of each pass; a pass that is already
        /// running is not interrupted.
        /// </summary>
        public bool CancellationPending { get; private set; }

        protected TaskImpl(Integrator.Integrator integrator, Empresa empresa, Tarefa tarefa)
        {
            this.integrator = integrator;
            Empresa = empresa;
            Tarefa = tarefa;

            integrator.LogInfoIniciandoTarefa(tarefa: Tarefa, database: Database, empresaId: EmpresaId);
        }

        public void RunWorker()
        {
            IsWorking = true;
            // Clears any earlier cancellation, so a job can be started again after it stopped.
            CancellationPending = false;
            OnRunWorker?.Invoke();
            integrator.LogInfoTarefaIniciada(tarefa: Tarefa, database: Database, empresaId: EmpresaId);
        }

        public void Cancelar()
        {
            CancellationPending = true;
        }

        protected async Task OnDoWork(object sender, DoWorkEventArgs e)
        {
            // With no subscriber the pass does nothing and Total stays 0.
            if (DoWork == null) return;
            // Invoking the event runs every subscriber in order, but only the Task returned by the
            // last one is awaited.
            await DoWork(sender, e);
        }

        /// <summary>
        /// Decides what follows a pass: an InvalidOperationException stops the job; any other
        /// exception is logged and the job continues unless cancellation is pending; a pending
        /// cancellation stops the job with an info log; otherwise OnRunWorker starts the next pass.
        /// If logging itself throws, that error is logged and the next pass still starts.
        /// </summary>
        protected void TaskCompleted(TaskCompletionResult tcs)
        {
            try
            {
                // Checked before CancellationPending, so this path also clears a pending
                // cancellation.
                if (tcs.Exception is InvalidOperationException ioEx)
                {
                    integrator.LogErrorTarefaParada(tarefa: Tarefa, database: Database, empresaId: EmpresaId, ex: ioEx);
                    IsWorking = false;
                    CancellationPending = false;
                    return;
                }

                if (tcs.Exception != null)
                {
                    integrator.LogErrorExecutarTarefa(tarefa: Tarefa, database: Database, empresaId: EmpresaId, ex: tcs.Exception);
                }

                if (CancellationPending)
                {
                    integrator.LogInfoTarefaParada(tarefa: Tarefa, database: Database, empresaId: EmpresaId);
                    IsWorking = false;
                    CancellationPending = false;
                    return;
                }

                OnRunWorker?.Invoke();
            }
            catch (Exception e)
            {
                integrator.LogErrorExecutarTarefa(tarefa: Tarefa, database: Database, empresaId: EmpresaId, ex: e);
                OnRunWorker?.Invoke();
            }
        }

        protected void LogInfoAguardaOutrasTarefas(string tarefa) => integrator.LogDebug(msg: $"{EnumUtils.Description(Tarefa)} {GetEmpresaInfo()} - Aguardou conclusão da tarefa {tarefa}");

        protected void LogDebugOnDoWork() => integrator.LogDebug(msg: $"{EnumUtils.Description(Tarefa)} {GetEmpresaInfo()}");
        protected void LogDebugTotalProcessado(int totalProcessado) => integrator.LogDebug(msg: $"{EnumUtils.Description(Tarefa)} {GetEmpresaInfo()} - Total Processado: {totalProcessado}");

        protected async Task AguardarOutraTarefa(Tarefa tarefa, int segundos)
        {
            await AguardarOutraTarefa(tarefa: EnumUtils.Description(tarefa), segundos: segundos);
        }

        protected async Task AguardarOutraTarefa(string tarefa, int segundos)
        {
            LogInfoAguardaOutrasTarefas(tarefa);
            // ConfigureAwait(false) lets the rest of the pass resume on any thread instead of a
            // captured context.
            await Task.Delay(TimeSpan.FromSeconds(segundos)).ConfigureAwait(false);
        }

        /// <summary>
        /// The cast truncates, so 2.9 seconds becomes 2.
        /// </summary>
        protected void AvancarProximaChecagem(double segundos = 3) => ProximaChecagem = DateTime.Now.AddSeconds((int)segundos);
        /// <summary>
        /// While the next-check time lies in the future, waits segundos and returns true, so the
        /// caller ends the pass without working; with ProximaChecagem 3 seconds ahead, about three
        /// 1-second waits pass before work runs.
        /// </summary>
        protected async Task<bool> IsAguardouProximaChecagem(int segundos = 1)
        {
            if (DateTime.Now < ProximaChecagem)
            {
                await Task.Delay(TimeSpan.FromSeconds(segundos)).ConfigureAwait(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true after a wait of 3 seconds by default while the integrator reports that a
        /// database connection is in progress.
        /// </summary>
        protected async Task<bool> IsAguardouConexaoBancoDados(int segundos = 3)
        {
            if (integrator.IsConectandoBancoDados)
            {
                await AguardarOutraTarefa(tarefa: "Conexação com o Banco de Dados", segundos: segundos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks the integrator whether another task is busy in relation to this one; if so, logs
        /// which task was awaited, waits 2 seconds by default and returns true.
        /// </summary>
        protected async Task<bool> IsAguardouOutraTarefa(int segundos = 2)
        {
            (bool contemTarefaOcupada, Tarefa? tarefa) = integrator.ContemTarefaOcupada(task: this);
            if (contemTarefaOcupada)
            {
                await AguardarOutraTarefa(tarefa: tarefa.Value, segundos: segundos);
                return true;
            }

            return false;
        }

        private string GetEmpresaInfo() => integrator.GetEmpresaInfo(database: Database, empresaId: EmpresaId);

        public override string ToString() => EnumUtils.Description(Tarefa);
    }
}
