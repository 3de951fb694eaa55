/*
 * Runs the NF-e monitor's background work. Iniciar configures the database, then starts
 * TaskAutorizaNFe, TaskCancelaNFe, TaskInutilizaNFe and TaskGravaXmlNFeDisco workers for each
 * company in Preferences whose Ativa flag is null or true, plus a TaskReimprimeNFe worker when
 * Preferences.IsSafeErp is set. Every worker's DoWork event goes through one gate, DoWork. That
 * gate skips the cycle while stopping, while no worker is running or while a connection attempt is
 * under way, connects to the database on first use, and then calls a virtual per-task method whose
 * default returns 0. Parar cancels the workers and polls until they finish, and each status change
 * raises ChangeStatus. The remaining members are helpers for subclasses: event raisers that log
 * handler failures instead of throwing them, naming and writing of process XML and DANFE PDF files
 * under per-CNPJ month folders, transactional save and delete, and log text builders.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Impressao;
using Veltatec.NFe.Impressao.Enums;
using Veltatec.NFe.Impressao.NFCe;
using Veltatec.NFe.Impressao.NFCe.FastReports;
using Veltatec.NFe.Impressao.NFe;
using Veltatec.NFe.Impressao.NFe.FastReports;
using Veltatec.NFe.Impressao.Utils;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Monitor.Args;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Contracts;
using Veltatec.NFe.Monitor.Delegates;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Helpers;
using Veltatec.NFe.Monitor.Utils;
using Veltatec.NFe.Util.Utils;
using Veltatec.NFe.Common.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Xml;
using Tarefa = Veltatec.NFe.Monitor.Enums.Tarefa;
using Empresa_Config = Veltatec.NFe.Monitor.Config.Empresa;
using Log4NetLogger = log4net.ILog;
using System.Text;

namespace Veltatec.NFe.Monitor.Integrator
{
    /// <summary>
    /// One instance serves every configured company. The tasks list, the status field and the two
    /// connection flags are shared by all workers it starts, so a change to any of them affects
    /// every company at once.
    /// </summary>
    public class Integrator : IIntegrator
    {
        /// <summary>
        /// Null until the first log call, when GetLogger creates it and keeps it for the rest of
        /// the instance's life.
        /// </summary>
        private Log4NetLogger _logger;
        /// <summary>
        /// True only while ConectarBancoDados is inside its try block. DoWork reads it and returns
        /// 0 in the meantime, so other workers do not start a second connection attempt in
        /// parallel.
        /// </summary>
        internal bool IsConectandoBancoDados { get; private set; }

        /// <summary>
        /// Starts as Stopped. It is written only through SetStatus, which is what makes
        /// ChangeStatus fire.
        /// </summary>
        private IntegratorStatus status = IntegratorStatus.Stopped;
        public IntegratorStatus Status
        {
            get => status;
            // Assigning the value the status already holds raises no event, because SetStatus
            // compares before it stores.
            internal set => SetStatus(value);
        }

        /// <summary>
        /// Computed on every read by scanning the tasks list. It is true when any worker reports
        /// IsWorking, independent of Status, so it can be true while Status already reads Stopped.
        /// </summary>
        public bool IsRodando => GetRodando();
        /// <summary>
        /// Parar uses this to ignore a call made while a stop is already under way. DoWork uses it
        /// to skip cycles that begin during shutdown.
        /// </summary>
        public bool IsParando => Status == IntegratorStatus.Stopping;

        /// <summary>
        /// Each operation has three events, Init, Error and Sucess, raised by subclasses through
        /// the matching On* helpers below. Handlers run synchronously on the thread of the worker
        /// that raised them.
        /// </summary>
        public event GerarNFeEventHandler GerarNFeInit;
        public event GerarNFeEventHandler GerarNFeError;
        /// <summary>
        /// This one uses GerarNFeFinallyEventHandler rather than GerarNFeEventHandler, but
        /// OnGerarNFeSucess still passes it a GerarNFeEventArgs.
        /// </summary>
        public event GerarNFeFinallyEventHandler GerarNFeSucess;

        public event AutorizarNFeEventHandler AutorizarNFeInit;
        public event AutorizarNFeEventHandler AutorizarNFeError;
        public event AutorizarNFeEventHandler AutorizarNFeSucess;

        public event CancelarNFeEventHandler CancelarNFeInit;
        public event CancelarNFeEventHandler CancelarNFeError;
        public event CancelarNFeEventHandler CancelarNFeSucess;

        public event InutilizarNFeEventHandler InutilizarNFeInit;
        public event InutilizarNFeEventHandler InutilizarNFeError;
        public event InutilizarNFeEventHandler InutilizarNFeSucess;

        public event ImprimirDanfeNFeEventHandler ImprimirDanfeNFeInit;
        public event ImprimirDanfeNFeEventHandler ImprimirDanfeNFeError;
        public event ImprimirDanfeNFeEventHandler ImprimirDanfeNFeSucess;

        /// <summary>
        /// Raised by SetStatus with the new value, and only when the value actually changes.
        /// </summary>
        public event ChangeStatusEventHandler ChangeStatus;

        /// <summary>
        /// Reports whether some other kind of worker is busy, and returns that worker's Tarefa so
        /// the caller can say which one. The second item is null when nothing is found.
        /// </summary>
        internal (bool contem, Tarefa? tarefaOcupada) ContemTarefaOcupada(TaskImpl task)
        {
            // Find returns the first match in list order. Tasks of the same runtime type as the
            // argument are excluded, and that includes the argument itself and its counterparts
            // for other companies.
            var taskOcupada = tasks.Find(t => t.IsTaskWorking && t.GetType() != task.GetType());
            if(taskOcupada != null)
            {
                return (true, taskOcupada.Tarefa);
            }
            return (false, null);
        }

        public void Iniciar()
        {
            try
            {
                // Set before any work so that ChangeStatus subscribers see Starting before the
                // workers begin.
                Status = IntegratorStatus.Starting;

               // Done once, before any worker exists, because every worker later connects through
               // DatabaseHelper inside DoWork.
               DatabaseHelper.ConfigureDatabase();

                // Only Ativa == false skips a company, because null counts as active. For example,
                // companies with Ativa true, null and false produce worker sets for the first two
                // only.
                foreach (var empresa in Preferences.Empresas.Where(e => e.Ativa ?? true))
                {
                    var taskAutorizaNFe = new TaskAutorizaNFe(this, empresa);
                    // The handler is attached before RunWorker so the worker's first cycle already
                    // reaches DoWork. The task is then added to tasks, the list that IsRodando,
                    // Parar and ContemTarefaOcupada scan.
                    taskAutorizaNFe.DoWork += TaskAutorizaNFe_DoWork;
                    taskAutorizaNFe.RunWorker();
                    tasks.Add(taskAutorizaNFe);

                    var taskCancelaNFe = new TaskCancelaNFe(this, empresa);
                    taskCancelaNFe.DoWork += TaskCancelaNFe_DoWork;
                    taskCancelaNFe.RunWorker();
                    tasks.Add(taskCancelaNFe);

                    var taskInutilizaNFe = new TaskInutilizaNFe(this, empresa);
                    taskInutilizaNFe.DoWork += TaskInutilizaNFe_DoWork;
                    taskInutilizaNFe.RunWorker();
                    tasks.Add(taskInutilizaNFe);

                    var taskGravaXmlNFeDisco = new TaskGravaXmlNFeDisco(this, empresa);
                    taskGravaXmlNFeDisco.DoWork += TaskGravaXmlNFeDisco_DoWork;
                    taskGravaXmlNFeDisco.RunWorker();
                    tasks.Add(taskGravaXmlNFeDisco);

                    // With this flag each active company gets five workers, otherwise four. For
                    // example, two active companies give ten workers or eight.
                    if (Preferences.IsSafeErp)
                    {
                        var taskReimprimeNFe = new TaskReimprimeNFe(this, empresa);
                        taskReimprimeNFe.DoWork += TaskReimprimeNFe_DoWork;
                        taskReimprimeNFe.RunWorker();
                        tasks.Add(taskReimprimeNFe);
                    }
                }

                // Reached only when every constructor and RunWorker call above returned without
                // throwing.
                Status = IntegratorStatus.Running;
            }
            catch (Exception ex)
            {
                // Parar cancels whatever workers were already started before the failure. The log
                // that follows keeps only ex.Message, through LogError(string, Exception).
                Parar();
                LogError("Falha ao inicar o serviço", ex);
            }
        }

        public void Parar()
        {
            // A call made while Stopping returns at once, so only one polling loop runs per stop.
            // Once Status is Stopped, a new call starts a new stop.
            if (IsParando)
            {
                return;
            }

            // Stopping is set before the loop starts, so any DoWork cycle beginning from now on
            // returns 0 without touching the database.
            Status = IntegratorStatus.Stopping;

            // The polling is passed as an async delegate, together with a completion callback that
            // receives the finished task and sets the final status.
            TaskUtils.RunContinueWith(async () =>
            {
                // With 100 attempts and a 100 ms delay per pass, the wait gives up after roughly
                // 10000 ms, plus the time each pass itself takes.
                var maxAttempts = 100;
                var attempts = 0;
                
                while (IsRodando && attempts < maxAttempts)
                {
                    // Only workers that are running and not already cancelling are logged and
                    // cancelled. A worker is therefore asked once, not on every 100 ms pass while
                    // it winds down.
                    foreach (var task in tasks.Where(task => IsWorkingNotCancelling(task)))
                    {
                        LogInfoParandoTarefa(task.Tarefa, task.Database, task.EmpresaId);
                        task.Cancelar();
                    }

                    // Wait a bit before checking again
                    await Task.Delay(100).ConfigureAwait(false);
                    attempts++;
                }

                // After the attempt limit the loop exits whether or not workers remain, and only a
                // warning is written.
                if (IsRodando)
                {
                    LogWarn($"Timeout ao parar tarefas após {maxAttempts * 100}ms");
                    // Continue with service shutdown even if some tasks didn't stop gracefully
                }
            },
            (result) => // OnCompleted
            {
                try
                {
                    // A fault in the polling delegate is logged, but the status is still set to
                    // Stopped below.
                    if (result.IsFaulted)
                    {
                        LogError(MethodBase.GetCurrentMethod(), result.Exception);
                    }

                    // Set even when some worker outlived the timeout, so Status can read Stopped
                    // while IsRodando is still true.
                    Status = IntegratorStatus.Stopped;
                }
                catch (Exception ex)
                {
                    LogError(MethodBase.GetCurrentMethod(), ex);
                }
            },
            TaskScheduler.Default);
        }

        /// <summary>
        /// Método chamado automaticamente pela tarefa Autorizar NFe
        /// </summary>
        /// <param name="task"></param>
        protected virtual Task<int> AutorizarNFeAsync(TaskAutorizaNFe task) => Task.FromResult(0);

        /// <summary>
        /// Método chamado automaticamente pela tarefa Cancelar NFe
        /// </summary>
        /// <param name="task"></param>
        protected virtual Task<int> CancelarNFeAsync(TaskCancelaNFe task) => Task.FromResult(0);

        /// <summary>
        /// Método chamado automaticamente pela tarefa Inutilizar NFe
        /// </summary>
        /// <param name="task"></param>
        protected virtual Task<int> InutilizarNFeAsync(TaskInutilizaNFe task) => Task.FromResult(0);

        /// <summary>
        /// Método chamado automaticamente pela tarefa Gravar XML NFe Disco
        /// </summary>
        /// <param name="task"></param>
        protected virtual Task<int> GravarXmlNFeDiscoAsync(TaskGravaXmlNFeDisco task) => Task.FromResult(0);

        /// <summary>
        /// Método chamado automaticamente pela tarefa Reimprimir NFe
        /// </summary>
        /// <param name="task"></param>
        protected virtual Task<int> ReimprimirNFeAsync(TaskReimprimeNFe task) => Task.FromResult(0);

        /// <summary>
        /// Dispara o evento GerarNFeInit
        /// </summary>
        /// <param name="modelo">modelo da NF-e a ser gerada</param>
        /// <param name="serie">serie da NF-e a ser gerada</param>
        /// <param name="numero">número da NF-e a ser gerada</param>
        protected void OnGerarNFeInit(string modelo, string serie, string numero, string database, int empresaId)
        {
            // Builds arguments without a return code or reason and forwards them to the overload
            // that takes GerarNFeEventArgs.
            OnGerarNFeInit(new GerarNFeEventArgs(modelo, serie, numero, database, empresaId));
        }

        /// <summary>
        /// Every On* overload that takes event args follows this pattern. With no subscribers the
        /// null-conditional invoke does nothing, and an exception thrown by a handler is caught and
        /// logged by message only, so the worker that raised the event carries on.
        /// </summary>
        protected void OnGerarNFeInit(GerarNFeEventArgs e)
        {
            try
            {
                GerarNFeInit?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento GerarNFeError, caso haja alguma falha na geração da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e gerada</param>
        /// <param name="serie">serie da NF-e gerada</param>
        /// <param name="numero">número da NF-e gerada</param>
        /// <param name="cStat">código de retorno</param>
        /// <param name="xMotivo">motivo do retorno</param>
        protected void OnGerarNFeError(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
        {
            // The error variant carries the caller's cStat and xMotivo into the event args
            // unchanged.
            OnGerarNFeError(new GerarNFeEventArgs(modelo, serie, numero, database, empresaId, cStat, xMotivo));
        }

        protected void OnGerarNFeError(GerarNFeEventArgs e)
        {
            try
            {
                GerarNFeError?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento GerarNFeSucess, caso haja tenha ocorrido sucesso na geração da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e gerada</param>
        /// <param name="serie">serie da NF-e gerada</param>
        /// <param name="numero">número da NF-e gerada</param>
        protected void OnGerarNFeSucess(string modelo, string serie, string numero, string database, int empresaId)
        {
            // Generation success has no service return code, so cStat is fixed at 0 and the reason
            // is a fixed text.
            OnGerarNFeSucess(new GerarNFeEventArgs(modelo, serie, numero, database, empresaId, 0, "XML gerado com sucesso"));
        }

        protected void OnGerarNFeSucess(GerarNFeEventArgs e)
        {
            try
            {
                GerarNFeSucess?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento AutorizarNFeInit
        /// </summary>
        /// <param name="modelo">modelo da NF-e a ser autorizada</param>
        /// <param name="serie">serie da NF-e a ser autorizada</param>
        /// <param name="numero">número da NF-e a ser autorizada</param>
        protected void OnAutorizarNFeInit(string modelo, string serie, string numero, string database, int empresaId)
        {
            // The init variants for authorization, cancellation, inutilização and printing all
            // omit cStat and xMotivo, like the generation one.
            OnAutorizarNFeInit(new AutorizarNFeEventArgs(modelo, serie, numero, database, empresaId));
        }

        protected void OnAutorizarNFeInit(AutorizarNFeEventArgs e)
        {
            try
            {
                AutorizarNFeInit?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento AutorizarNFeError, caso haja alguma falha na autorização da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e autorizada</param>
        /// <param name="serie">serie da NF-e autorizada</param>
        /// <param name="numero">número da NF-e autorizada</param>
        /// <param name="cStat">código de retorno</param>
        /// <param name="xMotivo">motivo do retorno</param>
        protected void OnAutorizarNFeError(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
        {
            OnAutorizarNFeError(new AutorizarNFeEventArgs(modelo, serie, numero, database, empresaId, cStat, xMotivo));
        }

        protected void OnAutorizarNFeError(AutorizarNFeEventArgs e)
        {
            try
            {
                AutorizarNFeError?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento AutorizarNFeSucess, caso haja tenha ocorrido sucesso na autorização da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e autorizada</param>
        /// <param name="serie">serie da NF-e autorizada</param>
        /// <param name="numero">número da NF-e autorizada</param>
        /// <param name="cStat">código de retorno</param>
        /// <param name="xMotivo">motivo da autorização</param>
        protected void OnAutorizarNFeSucess(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
        {
            // Unlike generation success, authorization success passes through the cStat and
            // xMotivo the caller received.
            OnAutorizarNFeSucess(new AutorizarNFeEventArgs(modelo, serie, numero, database, empresaId, cStat, xMotivo));
        }

        protected void OnAutorizarNFeSucess(AutorizarNFeEventArgs e)
        {
            try
            {
                AutorizarNFeSucess?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento CancelarNFeInit
        /// </summary>
        /// <param name="modelo">modelo da NF-e a ser cancelada</param>
        /// <param name="serie">serie da NF-e a ser cancelada</param>
        /// <param name="numero">número da NF-e a ser cancelada</param>
        protected void OnCancelarNFeInit(string modelo, string serie, string numero, string database, int empresaId)
        {
            // Forwards to the overload that takes CancelarNFeEventArgs, so a handler exception is
            // logged and does not reach the caller.
            OnCancelarNFeInit(new CancelarNFeEventArgs(modelo, serie, numero, database, empresaId));
        }

        protected void OnCancelarNFeInit(CancelarNFeEventArgs e)
        {
            try
            {
                CancelarNFeInit?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento CancelarNFeError, caso haja alguma falha no cancelamento da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e cancelada</param>
        /// <param name="serie">serie da NF-e cancelada</param>
        /// <param name="numero">número da NF-e cancelada</param>
        /// <param name="cStat">código de retorno</param>
        /// <param name="xMotivo">motivo do retorno</param>
        protected void OnCancelarNFeError(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
        {
            OnCancelarNFeError(new CancelarNFeEventArgs(modelo, serie, numero, database, empresaId, cStat, xMotivo));
        }

        protected void OnCancelarNFeError(CancelarNFeEventArgs e)
        {
            try
            {
                CancelarNFeError?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento CancelarNFeSucess, caso haja tenha ocorrido sucesso no cancelamento da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e cancelada</param>
        /// <param name="serie">serie da NF-e cancelada</param>
        /// <param name="numero">número da NF-e cancelada</param>
        /// <param name="cStat">código de retorno</param>
        /// <param name="xMotivo">motivo do cancelamento</param>
        protected void OnCancelarNFeSucess(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
        {
            OnCancelarNFeSucess(new CancelarNFeEventArgs(modelo, serie, numero, database, empresaId, cStat, xMotivo));
        }

        protected void OnCancelarNFeSucess(CancelarNFeEventArgs e)
        {
            try
            {
                CancelarNFeSucess?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento InutilizarNFeInit
        /// </summary>
        /// <param name="modelo">modelo da NF-e a ser inutilizada</param>
        /// <param name="serie">serie da NF-e a ser inutilizada</param>
        /// <param name="numero">número da NF-e a ser inutilizada</param>
        protected void OnInutilizarNFeInit(string modelo, string serie, string numero, string database, int empresaId)
        {
            // Forwards to the overload that takes InutilizarNFeEventArgs, with no return code or
            // reason yet.
            OnInutilizarNFeInit(new InutilizarNFeEventArgs(modelo, serie, numero, database, empresaId));
        }

        protected void OnInutilizarNFeInit(InutilizarNFeEventArgs e)
        {
            try
            {
                InutilizarNFeInit?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento InutilizarNFeError, caso haja alguma falha na inutilização da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e inutilizada</param>
        /// <param name="serie">serie da NF-e inutilizada</param>
        /// <param name="numero">número da NF-e inutilizada</param>
        /// <param name="cStat">código de retorno</param>
        /// <param name="xMotivo">motivo do retorno</param>
        protected void OnInutilizarNFeError(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
        {
            OnInutilizarNFeError(new InutilizarNFeEventArgs(modelo, serie, numero, database, empresaId, cStat, xMotivo));
        }

        protected void OnInutilizarNFeError(InutilizarNFeEventArgs e)
        {
            try
            {
                InutilizarNFeError?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento InutilizarNFeSucess, caso haja tenha ocorrido sucesso na inutilização da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e inutilizada</param>
        /// <param name="serie">serie da NF-e inutilizada</param>
        /// <param name="numero">número da NF-e inutilizada</param>
        /// <param name="cStat">código de retorno</param>
        /// <param name="xMotivo">motivo da inutilização</param>
        protected void OnInutilizarNFeSucess(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
        {
            OnInutilizarNFeSucess(new InutilizarNFeEventArgs(modelo, serie, numero, database, empresaId, cStat, xMotivo));
        }

        protected void OnInutilizarNFeSucess(InutilizarNFeEventArgs e)
        {
            try
            {
                InutilizarNFeSucess?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento ImprimirDanfeNFeInit
        /// </summary>
        /// <param name="modelo">modelo da NF-e a ser impressa</param>
        /// <param name="serie">serie da NF-e a ser impressa</param>
        /// <param name="numero">número da NF-e a ser impressa</param>
        protected void OnImprimirDanfeNFeInit(string modelo, string serie, string numero, string database, int empresaId)
        {
            // Forwards to the overload that takes ImprimirDanfeNFeEventArgs, with no return code
            // or reason yet.
            OnImprimirDanfeNFeInit(new ImprimirDanfeNFeEventArgs(modelo, serie, numero, database, empresaId));
        }

        protected void OnImprimirDanfeNFeInit(ImprimirDanfeNFeEventArgs e)
        {
            try
            {
                ImprimirDanfeNFeInit?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento ImprimirDanfeNFeError, caso haja alguma falha na impressão da DANFE da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e impressa</param>
        /// <param name="serie">serie da NF-e impressa</param>
        /// <param name="numero">número da NF-e impressa</param>
        /// <param name="cStat">código de retorno</param>
        /// <param name="xMotivo">motivo do retorno</param>
        protected void OnImprimirDanfeNFeError(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
        {
            OnImprimirDanfeNFeError(new ImprimirDanfeNFeEventArgs(modelo, serie, numero, database, empresaId, cStat, xMotivo));
        }

        protected void OnImprimirDanfeNFeError(ImprimirDanfeNFeEventArgs e)
        {
            try
            {
                ImprimirDanfeNFeError?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Dispara o evento ImprimirDanfeNFeSucess, caso haja tenha ocorrido sucesso na impressão da DANFE da NF-e
        /// </summary>
        /// <param name="modelo">modelo da NF-e impressa</param>
        /// <param name="serie">serie da NF-e impressa</param>
        /// <param name="numero">número da NF-e impressa</param>
        /// <param name="cStat">código de retorno</param>
        /// <param name="xMotivo">motivo da autorização</param>
        protected void OnImprimirDanfeNFeSucess(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
        {
            // The success variant passes the caller's cStat and xMotivo through, the same as the
            // error variant above.
            OnImprimirDanfeNFeSucess(new ImprimirDanfeNFeEventArgs(modelo, serie, numero, database, empresaId, cStat, xMotivo));
        }

        protected void OnImprimirDanfeNFeSucess(ImprimirDanfeNFeEventArgs e)
        {
            try
            {
                ImprimirDanfeNFeSucess?.Invoke(e);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Keeps only the part after a "Motivo:" line break. For example,
        /// "Rejeicao\nMotivo:\nDuplicidade" gives "Duplicidade": IndexOf finds ":\n" at the end of
        /// "Motivo", and Substring skips those two characters.
        /// </summary>
        protected static string FormatMotivo(string motivo)
        {
            try
            {
                // Text without the marker comes back unchanged. A null argument throws inside the
                // try, and the catch returns null.
                if (!motivo.Contains("Motivo:\n"))
                {
                    return motivo;
                }

                var i = motivo.IndexOf(":\n", StringComparison.Ordinal);
                if (i > 0)
                {
                    return motivo.Substring(i + 2);
                }
                return motivo;
            }
            catch
            {
                return motivo;
            }
        }

        /// <summary>
        /// The nullable overload requires a value, because .Value on null throws
        /// InvalidOperationException. Series are passed to PadLeftZero with width 3.
        /// </summary>
        protected static string FormatSerie(double? serie) => FormatSerie(serie.Value);
        protected static string FormatSerie(double serie) => serie.PadLeftZero(3);
        protected static string FormatSerie(string serie) => serie.PadLeftZero(3);

        /// <summary>
        /// The same rule applies here, with PadLeftZero width 9 for numbers.
        /// </summary>
        protected static string FormatNumero(double? numero) => FormatNumero(numero.Value);
        protected static string FormatNumero(double numero) => numero.PadLeftZero(9);

        /// <summary>
        /// Thin pass-through to IntegratorUtils, kept so subclasses can call it directly.
        /// </summary>
        protected static ISefazServico GetService(PacoteLiberacao pacoteLiberacao, TipoAmbiente ambiente, string uf, bool isGravarNFeLog) => 
            IntegratorUtils.GetService(pacoteLiberacao, ambiente, uf, isGravarNFeLog);

        /// <summary>
        /// Reads the environment name from the XML and converts it to TipoAmbiente.
        /// TipoAmbiente.Nulo and any exception during reading or conversion both give null, so
        /// callers test only for null.
        /// </summary>
        protected static TipoAmbiente? GetAmbiente(string xml)
        {
            try
            {
                var ambiente = EnumUtils.GetEnumByName<TipoAmbiente>(NFeUtils.GetAmbienteFromXml(xml));

                return ambiente == TipoAmbiente.Nulo ? (TipoAmbiente?)null : ambiente;
            }
            catch
            {
                return null;
            }
             
        }

        /// <summary>
        /// Picks between recovering an earlier submission and sending the document afresh, and
        /// returns whichever result comes back.
        /// </summary>
        protected static async Task<NFeAutorizacaoResult> AutorizarNFe(ISefazServico service, EnviarNFeArgs args, X509Certificate2 certificado, NFeEstado estado)
        {
            NFeAutorizacaoResult result;

            // For example, a document in state Gerado or Cancelada, or any args whose NumeroRecibo
            // is non-empty, goes to RecuperarAutorizacaoNFeAsync. Any other state with no receipt
            // number goes to AutorizarNFeAsync.
            if (estado.IsIn(new[] { NFeEstado.Gerado, 
                        NFeEstado.Cancelada }) || 
                !string.IsNullOrEmpty(args.NumeroRecibo))
            {
                result = await NFeAutorizacaoHelper.RecuperarAutorizacaoNFeAsync(service, args, certificado).ConfigureAwait(false);
            }
            else
            {
                result = await NFeAutorizacaoHelper.AutorizarNFeAsync(service, args, certificado).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Every error overload ends in LogError(string). The exception overloads append only
        /// ex.Message, so stack traces and inner exceptions are not written.
        /// </summary>
        protected void LogWarn(string message) => GetLogger().Warn(message);

        protected void LogError(string message) => GetLogger().Error(message);
        /// <summary>
        /// Logs the method's Name followed by ": " and the exception message.
        /// </summary>
        protected void LogError(MethodBase message, Exception ex) => LogError(message.Name, ex);
        protected void LogError(Exception ex) => LogError(ex.Message);
        protected void LogError(string message, Exception ex) => LogError(message + ": " + ex.Message);

        /// <summary>
        /// These builders share one format: the operation, "modelo", "série" and "número", a
        /// location word, and then GetEmpresaInfo, before the exception message is appended.
        /// </summary>
        protected void LogErrorGravarProcessoNFeNoDisco(string modelo, string serie, string numero, string database, int empresaId, Exception ex) =>
            LogError("Falha ao gravar processo da NF-e modelo " + modelo + " série " + serie + " número " + numero + " no disco " + GetEmpresaInfo(database, empresaId), ex);

        protected void LogErrorGravarProcessoCancelamentoNFeNoDisco(string modelo, string serie, string numero, string database, int empresaId, Exception ex) =>
            LogError("Falha ao gravar processo de cancelamento da NF-e modelo " + modelo + " série " + serie + " número " + numero + " no disco " + GetEmpresaInfo(database, empresaId), ex);

        protected void LogErrorGravarProcessoInutilizacaoNFeNoDisco(string modelo, string serie, string numero, string database, int empresaId, Exception ex) =>
            LogError("Falha ao gravar processo de inutilização da NF-e modelo " + modelo + " série " + serie + " número " + numero + " no disco " + GetEmpresaInfo(database, empresaId), ex);

        protected void LogErrorGravarAnexosNFeNoDisco(string modelo, string serie, string numero, string database, int empresaId, Exception ex) =>
            LogError("Falha ao gravar anexos da NF-e modelo " + modelo + " série " + serie + " número " + numero + " no disco " + GetEmpresaInfo(database, empresaId), ex);

        protected void LogErrorGravarProtocoloNFeNoBancoDados(string modelo, string serie, string numero, string database, int empresaId, Exception ex) =>
            LogError("Falha ao gravar protocolo da NF-e modelo " + modelo + " série " + serie + " número " + numero + " no banco de dados " + GetEmpresaInfo(database, empresaId), ex);

        /// <summary>
        /// This is internal and, unlike its siblings, formats the exception through
        /// ExceptionUtils.GetMessages instead of ex.Message.
        /// </summary>
        internal void LogErrorEnviarEmailNFe(string modelo, string serie, string numero, string database, int empresaId, Exception ex) =>
            LogError($"Falha ao enviar e-mail da NF-e modelo {modelo} série {serie} número {numero} para o destinatário/contabilista {GetEmpresaInfo(database, empresaId)}: {ExceptionUtils.GetMessages(ex)}");

        protected void LogErrorImprimirDanfeNFe(string modelo, string serie, string numero, string database, int empresaId, Exception ex) =>
            LogError("Falha ao imprimir DANFE da NF-e modelo " + modelo + " série " + serie + " número " + numero + " no disco " + GetEmpresaInfo(database, empresaId), ex);

        protected void LogErrorEnviarXmlNFeParaDominio(string modelo, string serie, string numero, string database, int empresaId, Exception ex) =>
            LogError("Falha ao enviar MXL da NF-e modelo " + modelo + " série " + serie + " número " + numero + " para o Domínio " + GetEmpresaInfo(database, empresaId), ex);

        /// <summary>
        /// A warning about one document, with a free-text message after the company info.
        /// </summary>
        protected void LogWarnNFe(string modelo, string serie, string numero, string database, int empresaId, string mensagem) =>
            LogWarn("NF-e modelo " + modelo + " série " + serie + " número " + numero + " " + GetEmpresaInfo(database, empresaId) + ": " + mensagem);

        /// <summary>
        /// These three only build the text and return it. Nothing is logged or sent here.
        /// </summary>
        protected string FormatNotificacaoUsuarioAoAutorizarNFe(string modelo, string serie, string numero, string database, int empresaId, string mensagem) =>
            "Falha ao autorizar NF-e modelo " + modelo + " série " + serie + " número " + numero + " " + GetEmpresaInfo(database, empresaId) + ": " + mensagem;

        protected string FormatNotificacaoUsuarioAoCancelarNFe(string modelo, string serie, string numero, string database, int empresaId, string mensagem) =>
            "Falha ao cancelar NF-e modelo " + modelo + " série " + serie + " número " + numero + " " + GetEmpresaInfo(database, empresaId) + ": " + mensagem;

        protected string FormatNotificacaoUsuarioAoInutilizarNFe(string modelo, string serie, string numero, string database, int empresaId, string mensagem) =>
            "Falha ao inutilizar NF-e modelo " + modelo + " série " + serie + " número " + numero + " " + GetEmpresaInfo(database, empresaId) + ": " + mensagem;

        /// <summary>
        /// Thin pass-through to StringUtils.NewLine with the same default of one.
        /// </summary>
        protected static string NewLine(int total = 1) => StringUtils.NewLine(total);

        /// <summary>
        /// Input for GravarAnexosNFeNoDisco. IsGravarPdf defaults to true, and ModeloPapelDanfe is
        /// read only for models other than "55".
        /// </summary>
        protected class GravarAnexosNFeNoDiscoArgs
        {
            public string Modelo { get; set; }
            public string Serie { get; set; }
            public string Numero { get; set; }
            public string Chave { get; set; }
            public DateTime Emissao { get; set; }
            public string Cnpj { get; set; }
            public string XmlProcessoNFe { get; set; }
            public string XmlProcessoFileName { get; set; }
            public string Path { get; set; }
            public bool IsGravarPdf { get; set; } = true;
            public ModeloPapelDanfeNfce ModeloPapelDanfe { get; set; }
        }

        /// <summary>
        /// The two Destinatario names are full paths and the other two are bare file names. Both
        /// PDF entries stay null when no PDF was written.
        /// </summary>
        protected class AnexosNFeResult
        {
            public string XmlNFeDestinatarioFileName { get; set; }
            public string PdfNFeDestinatarioFileName { get; set; }
            public string XmlNFeFileName { get; set; }
            public string PdfNFeFileName { get; set; }
        }

        /// <summary>
        /// Thin pass-through that returns the environment, the receipt text and the parsed receipt
        /// date as a tuple.
        /// </summary>
        protected static (int tpAmb, string dhRecbto, DateTime dataRecebimento) GetAutorizacaoUsoNFeFromXml(string xml) => 
            NFeUtils.GetAutorizacaoUsoNFeFromXml(xml);

        /// <summary>
        /// Replaces the document's signature with a new one made with the given certificate. Only
        /// the first Signature element in document order is removed, and a document without any
        /// throws before the new signature is made.
        /// </summary>
        protected static string AlterarCertificadoVencidoDoXml(string xml, X509Certificate2 certificado)
        {
            var docXml = XmlUtils.LoadXml(xml);

            var nodeListSignature = docXml.GetElementsByTagName("Signature");
            if (nodeListSignature.Count == 0)
            {
                throw new Exception("NF-e não contém assinatura.");
            }
            var nodeSignature = nodeListSignature[0];
            nodeSignature.ParentNode.RemoveChild(nodeSignature);

            return AssinaturaUtils.AssinarXmlNFe(docXml, certificado).OuterXml;
        }

        /// <summary>
        /// Builds the standard file name for a document. For example, modelo "55", cnpj "C", serie
        /// "001", numero "000000123", chave "K" and extensao "XML" give
        /// "NFeC-S001-000000123-K.XML". Any modelo other than "55" gets the "NFCe" prefix instead.
        /// </summary>
        private static string GetNFeFileName(string modelo, string cnpj, string serie, string numero,
            string chave, string extensao)
        {
            var modeloDescr = modelo.Equals("55") ? "NFe" : "NFCe";
            return modeloDescr + cnpj + "-S" + serie.PadLeftZero(3) + "-" + numero.PadLeftZero(9) + "-" +
                chave + "." + extensao;
        }

        /// <summary>
        /// One folder per year and month of the emission date, formatted with "yyyy.MM". The time
        /// of day is dropped first.
        /// </summary>
        private static string GetXmlFolderName(DateTime emissao) => emissao.Date.FormatDate("yyyy.MM");

        /// <summary>
        /// Only works out the full path and makes sure the folder exists. No file is written here.
        /// </summary>
        protected static string GetXmlProcessoFileName(string modelo, string serie, string numero, string chave,
            DateTime emissao, string cnpj, string path)
        {
            // A non-empty path argument wins. Otherwise the folder is the CNPJ's XML destination
            // path plus the month folder of the emission date.
            var pathUtilizar = !path.IsEmpty() ? path :
                Path.Combine(DanfePathUtils.GetXmlDestinatarioPath(cnpj), GetXmlFolderName(emissao));

            FileUtils.CreateDirectoryIfNotExists(pathUtilizar);

            var xmlProcessoNFeFileName = GetNFeFileName(modelo, cnpj, serie, numero, chave, "XML");
            return Path.Combine(pathUtilizar, xmlProcessoNFeFileName);
        }

        /// <summary>
        /// Writes only the DANFE PDF for a document. The XML path it reports is the one the caller
        /// passed in, so the XML itself must be written elsewhere.
        /// </summary>
        protected AnexosNFeResult GravarAnexosNFeNoDisco(GravarAnexosNFeNoDiscoArgs args)
        {
            var modelo = args.Modelo;
            // Series and number are padded the same way GetNFeFileName pads them, so the PDF name
            // matches the XML name apart from the extension.
            var serie = args.Serie.PadLeftZero(3);
            var numero = args.Numero.PadLeftZero(9);
            var chave = args.Chave;
            var emissao = args.Emissao;
            var cnpj = args.Cnpj;
            var xmlProcessoNFe = args.XmlProcessoNFe;
            var xmlProcessoFileName = args.XmlProcessoFileName;
            var isGravarPdf = args.IsGravarPdf;
            var path = args.Path;

            // FileInfo is used here only to split off the file name, and the file does not need to
            // exist yet.
            var fileInfoXml = new FileInfo(xmlProcessoFileName);
            var xmlNFeFileName = fileInfoXml.Name;
            string pdfNFeDestinatarioFileName = null;
            string pdfNFeFileName = null;

            // Model "55" uses the NF-e DANFE generator. Every other model uses the NFC-e generator
            // with the paper layout from the args. Both branches otherwise follow the same steps.
            if (modelo == "55")
            {
                if (isGravarPdf)
                {
                    // Same folder rule as the XML, except that the default root is the CNPJ's
                    // DANFE destination path.
                    var pathUtilizar = !path.IsEmpty() ? path :
                        Path.Combine(DanfePathUtils.GetDanfeDestinatarioPath(cnpj), GetXmlFolderName(emissao));
                    FileUtils.CreateDirectoryIfNotExists(pathUtilizar);

                    pdfNFeFileName = GetNFeFileName(modelo, cnpj, serie, numero, chave, "PDF");
                    pdfNFeDestinatarioFileName = Path.Combine(pathUtilizar, pdfNFeFileName);

                    var configuracaoDanfeNfe = new ConfiguracaoDanfeNfe()
                    {
                        ServerPath = DanfePathUtils.GetDanfePath()
                    };
                    // The PDF is rendered from the process XML text held in memory, not from the
                    // file on disk.
                    var docProcessoNFe = XmlUtils.LoadXml(xmlProcessoNFe);

                    var pdfProcessoNFe = DanfeNfe.GerarPdfDanfeNfe(docProcessoNFe, configuracaoDanfeNfe);
                    FileUtils.SaveFile(Path.Combine(pathUtilizar, pdfNFeDestinatarioFileName), pdfProcessoNFe);
                }
            }
            else
            {
                if (isGravarPdf)
                {
                    var pathUtilizar = !path.IsEmpty() ? path :
                        Path.Combine(DanfePathUtils.GetDanfeDestinatarioPath(cnpj), GetXmlFolderName(emissao));
                    FileUtils.CreateDirectoryIfNotExists(pathUtilizar);

                    pdfNFeFileName = GetNFeFileName(modelo, cnpj, serie, numero, chave, "PDF");
                    pdfNFeDestinatarioFileName = Path.Combine(pathUtilizar, pdfNFeFileName);

                    // Only NFC-e takes a paper layout, which comes from args.ModeloPapelDanfe.
                    var configuracaoDanfeNfce = new ConfiguracaoDanfeNfce
                    {
                        ServerPath = DanfePathUtils.GetDanfePath(),
                        ModeloPapel = args.ModeloPapelDanfe
                    };
                    var docProcessoNFe = XmlUtils.LoadXml(xmlProcessoNFe);

                    var pdfProcessoNFe = DanfeNfce.GerarPdfDanfeNfce(docProcessoNFe, configuracaoDanfeNfce);
                    FileUtils.SaveFile(Path.Combine(pathUtilizar, pdfNFeDestinatarioFileName), pdfProcessoNFe);
                }
            }

            // When isGravarPdf is false the PDF fields come back null, and the XML fields are
            // still filled.
            return new AnexosNFeResult
            {
                XmlNFeDestinatarioFileName = xmlProcessoFileName,
                PdfNFeDestinatarioFileName = pdfNFeDestinatarioFileName,
                XmlNFeFileName = xmlNFeFileName,
                PdfNFeFileName = pdfNFeFileName

            };
        }

        /// <summary>
        /// A null or empty string writes nothing and throws nothing, so callers can pass an empty
        /// cancellation result directly.
        /// </summary>
        protected static void GravarProcessoCancelamentoNFeNoDisco(string modelo, string serie, string numero, string chave,
            DateTime emissao, string cnpj, string processoCancelamentoNFeString)
        {
            if (string.IsNullOrEmpty(processoCancelamentoNFeString))
            {
                return;
            }

            var processoCancelamentoNFe = XmlUtils.LoadXml(processoCancelamentoNFeString);
            GravarProcessoCancelamentoNFeNoDisco(modelo, serie, numero, chave, emissao, cnpj, processoCancelamentoNFe);
        }

        private static void GravarProcessoCancelamentoNFeNoDisco(string modelo, string serie, string numero, string chave,
            DateTime emissao, string cnpj, XmlDocument processoCancelamentoNFe)
        {
            if (processoCancelamentoNFe == null)
            {
                return;
            }

            // Padded here because callers may pass raw series and number values. For example,
            // series "1" is stored as "001".
            serie = serie.PadLeftZero(3);
            numero = numero.PadLeftZero(9);
            var xmlCancelamentoProcessoNFePathFileName = Path.Combine(DanfePathUtils
                .GetXmlDestinatarioPath(cnpj), GetXmlFolderName(emissao));

            FileUtils.CreateDirectoryIfNotExists(xmlCancelamentoProcessoNFePathFileName);
            // For example, model "55" gives "NFe<cnpj>-S001-000000123-<chave>-CancEvento.XML", and
            // any other model gives "NFCe<cnpj>-S001-000000123-<chave>-procEventoNFe-Canc.XML".
            var pattern = modelo.Equals("55") ? "NFe{0}-S{1}-{2}-{3}-CancEvento.{4}" : "NFCe{0}-S{1}-{2}-{3}-procEventoNFe-Canc.{4}";
            var xmlCancelamentoProcessoNFeFileName = string.Format(pattern,
                cnpj, serie, numero, chave, "XML");

            // An existing file with the same name is overwritten. Formatting.None writes the XML
            // without added indentation or line breaks.
            using (var tw = new XmlTextWriter(Path.Combine(xmlCancelamentoProcessoNFePathFileName,
                xmlCancelamentoProcessoNFeFileName), Encoding.UTF8) { Formatting = Formatting.None })
            {
                processoCancelamentoNFe.Save(tw);
            }
        }

        /// <summary>
        /// Parses the string and hands it to the XmlDocument overload, which writes nothing when it
        /// receives null.
        /// </summary>
        protected static void GravarProcessoInutilizacaoNFeNoDisco(string modelo, string serie, string numero, DateTime emissao,
            string cnpj, string processoInutilizacaoNFeString)
        {
            var processoInutilizacaoNFe = XmlUtils.LoadXml(processoInutilizacaoNFeString);
            GravarProcessoInutilizacaoNFeNoDisco(modelo, serie, numero, emissao, cnpj, processoInutilizacaoNFe);
        }

        private static void GravarProcessoInutilizacaoNFeNoDisco(string modelo, string serie, string numero, DateTime emissao,
            string cnpj, XmlDocument processoInutilizacaoNFe)
        {
            if (processoInutilizacaoNFe == null)
            {
                return;
            }

            serie = serie.PadLeftZero(3);
            numero = numero.PadLeftZero(9);
            var xmlInutilizacaoProcessoNFePathFileName = Path.Combine(DanfePathUtils
                .GetXmlDestinatarioPath(cnpj), GetXmlFolderName(emissao));

            FileUtils.CreateDirectoryIfNotExists(xmlInutilizacaoProcessoNFePathFileName);
            // Inutilização names carry no access key, only CNPJ, series and number. For example,
            // model "55" gives "NFe<cnpj>-S001-000000123-InutEvento.XML".
            var pattern = modelo.Equals("55") ? "NFe{0}-S{1}-{2}-InutEvento.{3}" : "NFCe{0}-S{1}-{2}-procInutNFe.{3}";
            var xmlInutilizacaoProcessoNFeFileName = string.Format(pattern, cnpj, serie, numero, "XML");

            using (var tw = new XmlTextWriter(Path.Combine(xmlInutilizacaoProcessoNFePathFileName,
                xmlInutilizacaoProcessoNFeFileName), Encoding.UTF8) { Formatting = Formatting.None })
            {
                processoInutilizacaoNFe.Save(tw);
            }
        }

        /// <summary>
        /// Each call builds a new entity manager for the named database. Callers own it and must
        /// dispose of it.
        /// </summary>
        protected static IEntityManager CreateEntityManager(string database, Type type) => EntityManagerHelper.CreateEntityManager(
                type, DatabaseHelper.MakeConnectionInfo(database));

        /// <summary>
        /// Runs one save in its own transaction on a fresh manager, which is disposed at the end of
        /// the using block.
        /// </summary>
        protected static void Save(string database, Type type, IManagedEntity entity, params Expression<Func<object>>[] expressions)
        {
            using (var em = CreateEntityManager(database, type))
            {
                try
                {
                    em.BeginTransaction();
                    em.Save(entity, expressions);
                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure rolls the transaction back, and the bare throw rethrows the
                    // original exception to the caller.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Same transaction pattern as Save, deleting what the criteria select for the given
        /// entity.
        /// </summary>
        protected static void Delete(string database, Type type, IManagedEntity entity, DetachedCriteria criteria)
        {
            using (var em = CreateEntityManager(database, type))
            {
                try
                {
                    em.BeginTransaction();
                    em.Delete(entity, criteria);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses a manager that the caller owns. Nothing is opened, committed or disposed here.
        /// </summary>
        protected static IList<T> GetAll<T>(IEntityManager em, T entity,
            IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria) where T : IManagedEntity => 
                em.GetAllList(entity, expressionList, criteria);

        /// <summary>
        /// The two document models this class branches on: "55" for NF-e naming and DANFE, anything
        /// else for NF-C-e.
        /// </summary>
        protected readonly IList<string> modelos = new[] { "55", "65" };

        #region Tasks

        /// <summary>
        /// Each handler casts the sender back to its own task type, runs the matching virtual
        /// method through the DoWork gate, and stores the returned count in e.Total.
        /// </summary>
        private async Task TaskAutorizaNFe_DoWork(object sender, DoWorkEventArgs e)
        {
            var task = (TaskAutorizaNFe)sender;
            e.Total = await DoWork(task, () => AutorizarNFeAsync(task));
        }

        private async Task TaskCancelaNFe_DoWork(object sender, DoWorkEventArgs e)
        {
            var task = (TaskCancelaNFe)sender;
            e.Total = await DoWork(task, () => CancelarNFeAsync(task));
        }

        private async Task TaskInutilizaNFe_DoWork(object sender, DoWorkEventArgs e)
        {
            var task = (TaskInutilizaNFe)sender;
            e.Total = await DoWork(task, () => InutilizarNFeAsync(task));
        }

        private async Task TaskGravaXmlNFeDisco_DoWork(object sender, DoWorkEventArgs e)
        {
            var task = (TaskGravaXmlNFeDisco)sender;
            e.Total = await DoWork(task, () => GravarXmlNFeDiscoAsync(task));
        }

        private async Task TaskReimprimeNFe_DoWork(object sender, DoWorkEventArgs e)
        {
            var task = (TaskReimprimeNFe)sender;
            e.Total = await DoWork(task, () => ReimprimirNFeAsync(task));
        }

        #endregion

        /// <summary>
        /// Compares before it stores, so repeated assignments of the same status raise ChangeStatus
        /// only once.
        /// </summary>
        private void SetStatus(IntegratorStatus value)
        {
            if (status != value)
            {
                status = value;
                ChangeStatus?.Invoke(status);
            }
        }

        /// <summary>
        /// An empty list, as before Iniciar, gives false.
        /// </summary>
        private bool GetRodando()
        {
            foreach (var task in tasks)
            {
                if (IsWorking(task)) return true;
            }
            return false;
        }

        /// <summary>
        /// Filled by Iniciar. Entries are not removed anywhere in this class.
        /// </summary>
        private readonly List<TaskImpl> tasks = new List<TaskImpl>();

        /// <summary>
        /// Null-safe: a null task counts as not working.
        /// </summary>
        private static bool IsWorking(ITask task) => task != null ? task.IsWorking : false;

        /// <summary>
        /// Parar uses this so that only workers not yet asked to cancel receive Cancelar.
        /// </summary>
        private static bool IsWorkingNotCancelling(ITask task) => IsWorking(task) && !task.CancellationPending;

        /// <summary>
        /// Common gate for every worker cycle. It returns the count reported by the task's virtual
        /// method, or 0 when the cycle is skipped.
        /// </summary>
        private async Task<int> DoWork(TaskImpl task, Func<Task<int>> func)
        {
            // For example, while Parar is polling, IsParando is true and every cycle returns 0.
            // The same happens while another worker is in the middle of ConectarBancoDados.
            if (IsParando || !IsRodando || IsConectandoBancoDados)
            {
                return 0;
            }

            // One flag covers the whole instance, so after the first successful connection no
            // later worker calls ConectarBancoDados, whatever its Database.
            if (!isConectadoBancoDados)
            {
                if (!ConectarBancoDados(task)) return 0;
            }
            // Only reached once connected. The virtual method's result becomes the cycle's Total.
            return await func();

        }

        /// <summary>
        /// Created on first use and cached in _logger.
        /// </summary>
        private Log4NetLogger GetLogger() => _logger ?? (_logger = LoggerUtils.GetLogger(this));

        /// <summary>
        /// Stays false after a failed attempt, so the next DoWork cycle of any worker tries to
        /// connect again.
        /// </summary>
        private bool isConectadoBancoDados;

        /// <summary>
        /// Returns whether the connection succeeded, and logs the error together with the company
        /// info when it did not.
        /// </summary>
        private bool ConectarBancoDados(TaskImpl task)
        {
            try
            {
                // Raised before the attempt so that concurrent DoWork calls back off. The finally
                // block lowers it again even when ConnectDatabase throws.
                IsConectandoBancoDados = true;
                var (conectado, erro) = DatabaseHelper.ConnectDatabase(task.Database);
                isConectadoBancoDados = conectado;
                if (erro != null)
                {
                    LogError("Falha ao conectar no banco de dados " + GetEmpresaInfo(task.Database, task.EmpresaId) + ": " + erro.Message);
                }

                // An XmlException stops every worker through Parar instead of letting the next
                // cycle retry. Other errors only log and return false.
                if (erro is XmlException)
                {
                    Parar();
                }
            }
            finally { IsConectandoBancoDados = false; }

            return isConectadoBancoDados;
        }

        /// <summary>
        /// For example, database "db1" and empresaId 7 give "(db1 - Empresa: 7)".
        /// </summary>
        internal string GetEmpresaInfo(string database, int empresaId) => $"({database} - Empresa: {empresaId})"; 
        

        /// <summary>
        /// Internal so the task classes in this assembly can log through the same logger.
        /// </summary>
        internal void LogDebug(string msg) => GetLogger().Debug(msg);
        internal void LogInfo(string message) => GetLogger().Info(message);
        /// <summary>
        /// Start and stop messages name the task through Tarefa.Description() and add the company
        /// info.
        /// </summary>
        internal void LogInfoIniciandoTarefa(Tarefa tarefa, string database, int empresaId) => LogInfo("Iniciando tarefa " + tarefa.Description() + " " + GetEmpresaInfo(database, empresaId) + "...");
        internal void LogInfoTarefaIniciada(Tarefa tarefa, string database, int empresaId) => LogInfo("Tarefa " + tarefa.Description() + " iniciada " + GetEmpresaInfo(database, empresaId));
        private void LogInfoParandoTarefa(Tarefa tarefa, string database, int empresaId) => LogInfo("Parando tarefa " + tarefa.Description() + " " + GetEmpresaInfo(database, empresaId) + "...");

        /// <summary>
        /// Shared by the info and error variants below, so both logs use the same wording.
        /// </summary>
        private string GetTarefaParadaMsg(Tarefa tarefa, string database, int empresaId) => "Tarefa " + tarefa.Description() + " parada " + GetEmpresaInfo(database, empresaId);
        internal void LogInfoTarefaParada(Tarefa tarefa, string database, int empresaId) => LogInfo(GetTarefaParadaMsg(tarefa, database, empresaId));
        internal void LogErrorTarefaParada(Tarefa tarefa, string database, int empresaId, Exception ex) => LogError(GetTarefaParadaMsg(tarefa, database, empresaId), ex);
        /// <summary>
        /// The error variants append only the exception message, through LogError(string,
        /// Exception).
        /// </summary>
        internal void LogErrorExecutarTarefa(Tarefa tarefa, string database, int empresaId, Exception ex) => LogError("Falha ao executar tarefa " + tarefa.Description() + " " + GetEmpresaInfo(database, empresaId), ex);
    }
}
