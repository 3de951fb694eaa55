/*
 * Runs an NF-e integrator as a Topshelf service and writes its activity to a log4net logger. Start
 * builds the integrator through a factory, subscribes logging handlers to its events, raises
 * OnStart with the new instance, and starts it unless it is already running. Stop asks it to stop
 * and then polls once a second until it no longer reports running. Each event handler turns the
 * event args (model, series, number, company info and reason) into a Portuguese log line. Start
 * and Stop catch every exception and log it; Start then returns false, while Stop still returns
 * true.
 */
using System;
using System.Threading;
using log4net;
using Topshelf;
using Veltatec.Base.Utils;
using Veltatec.NFe.Monitor.Args;
using Veltatec.NFe.Monitor.Integrator;
using Veltatec.NFe.Monitor.Delegates;
using Veltatec.NFe.Monitor.Utils;

namespace Veltatec.NFe.Monitor.Integrator
{
    internal class Servico : ServiceControl
    {
        /// <summary>
        /// Assigned only by CreateIntegrator, so it stays null until Start runs, and each Start
        /// call replaces it with a new instance.
        /// </summary>
        private IIntegrator integrator;
        /// <summary>
        /// Filled lazily by GetLogger on first use and reused after that.
        /// </summary>
        private ILog _logger;

        public IIntegrator Integrator
        {
            get
            {
                return integrator;
            }
        }

        /// <summary>
        /// Raised after the handlers are wired but before Iniciar, so subscribers receive the
        /// integrator before it begins running.
        /// </summary>
        public event EventHandler<ServicoStartEventArgs> OnStart;

        internal static string FormatStartMessage(string message)
        {
            return "[Start] - " + message;
        }

        /// <summary>
        /// Both parameterless overloads pass a null HostControl, and neither overload reads the
        /// host control.
        /// </summary>
        public bool Start()
        {
            return this.Start((HostControl)null);
        }

        /// <summary>
        /// Any exception from the factory, an OnStart subscriber or Iniciar is logged with the
        /// "[Start] - " prefix, and false is returned instead of letting it propagate.
        /// </summary>
        public bool Start(HostControl hostControl)
        {
            try
            {
                CreateIntegrator();

                OnStart?.Invoke(this, new ServicoStartEventArgs(this.integrator));

                // Skipped when the integrator already reports running, for example if an OnStart
                // subscriber started it.
                if (!this.integrator.IsRodando)
                {
                    this.integrator.Iniciar();
                }

                return true;
            }
            catch (Exception exception)
            {
                this.LogError(Servico.FormatStartMessage(exception.Message));
                return false;
            }
        }

        internal static string FormatStopMessage(string message)
        {
            return "[Stop] - " + message;
        }

        public bool Stop()
        {
            return this.Stop((HostControl)null);
        }

        public bool Stop(HostControl hostControl)
        {
            try
            {

                // Parar is called only while the integrator is running but not yet stopping. Once
                // it reports stopping, the loop just sleeps and checks again. For example, a stop
                // that takes about three seconds gives one Parar call and about three one-second
                // sleeps.
                while (this.integrator.IsRodando)
                {
                    if (!this.integrator.IsParando)
                    {
                        this.integrator.Parar();
                    }
                    else
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
                }
            }
            catch (Exception exception)
            {
                // The error is logged with the "[Stop] - " prefix, and the method still reports a
                // successful stop.
                this.LogError(Servico.FormatStopMessage(exception.Message));
            }

            return true;
        }

        /// <summary>
        /// Must run before OnStart and Iniciar so that events raised during startup are already
        /// logged. Note that GerarNFeSucess is wired to the handler named
        /// Integrator_GerarNFeFinally.
        /// </summary>
        private void CreateIntegrator()
        {
            integrator = IntegratorFactory.CreateIntegrator();

            this.integrator.GerarNFeInit += this.Integrator_GerarNFeInit;
            this.integrator.GerarNFeError += this.Integrator_GerarNFeError;
            this.integrator.GerarNFeSucess += this.Integrator_GerarNFeFinally;

            this.integrator.AutorizarNFeInit += this.Integrator_AutorizarNFeInit;
            this.integrator.AutorizarNFeError += this.Integrator_AutorizarError;
            this.integrator.AutorizarNFeSucess += this.Integrator_AutorizarNFeSucess;

            this.integrator.CancelarNFeInit += this.Integrator_CancelarNFeInit;
            this.integrator.CancelarNFeError += this.Integrator_CancelarNFeError;
            this.integrator.CancelarNFeSucess += this.Integrator_CancelarNFeSucess;

            this.integrator.InutilizarNFeInit += this.Integrator_InutilizarNFeInit;
            this.integrator.InutilizarNFeError += this.Integrator_InutilizarNFeError;
            this.integrator.InutilizarNFeSucess += this.Integrator_InutilizarNFeSucess;

            this.integrator.ImprimirDanfeNFeInit += this.Integrator_ImprimirDanfeNFeInit;
            this.integrator.ImprimirDanfeNFeError += this.Integrator_ImprimirDanfeNFeError;
            this.integrator.ImprimirDanfeNFeSucess += this.Integrator_ImprimirDanfeNFeSucess;

            this.integrator.ChangeStatus += this.Integrator_ChangeStatus;
        }

        private void Integrator_GerarNFeInit(GerarNFeEventArgs e)
        {
            this.LogDebug("Gerando XML da NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero + 
				" " + this.GetEmpresaInfo(e) + "...");
        }

        private void Integrator_GerarNFeError(GerarNFeEventArgs e)
        {
            this.LogError("Erro ao gerar XML da NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero 
				+ " " + this.GetEmpresaInfo(e) + ": " + e.xMotivo);
        }

        private void Integrator_GerarNFeFinally(GerarNFeEventArgs e)
        {
            this.LogDebug("XML da NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero 
				+ " gerado com sucesso " + this.GetEmpresaInfo(e) + ".");
        }

        /// <summary>
        /// The authorize, cancel and void handlers pass their own args types to helpers whose
        /// parameter is GerarNFeEventArgs, so those types must remain usable as GerarNFeEventArgs.
        /// </summary>
        private void Integrator_AutorizarNFeInit(AutorizarNFeEventArgs e)
        {
			this.LogDebugServicoSefaz("Autorizando", e);
        }

        private void Integrator_AutorizarError(AutorizarNFeEventArgs e)
        {
			this.LogErrorRetornoSefaz("autorizar", e);
        }

        private void Integrator_AutorizarNFeSucess(AutorizarNFeEventArgs e)
        {
			this.LogDebugRetornoSefaz(e);
        }

        private void Integrator_CancelarNFeInit(CancelarNFeEventArgs e)
        {
			this.LogDebugServicoSefaz("Cancelando", e);
        }

        private void Integrator_CancelarNFeError(CancelarNFeEventArgs e)
        {
			this.LogErrorRetornoSefaz("cancelar", e);
        }

        private void Integrator_CancelarNFeSucess(CancelarNFeEventArgs e)
        {
			this.LogDebugRetornoSefaz(e);
        }

        private void Integrator_InutilizarNFeInit(InutilizarNFeEventArgs e)
        {
			this.LogDebugServicoSefaz("Inutilizando", e);
        }

        private void Integrator_InutilizarNFeError(InutilizarNFeEventArgs e)
        {
			this.LogErrorRetornoSefaz("inutilizar", e);
        }

        private void Integrator_InutilizarNFeSucess(InutilizarNFeEventArgs e)
        {
			this.LogDebugRetornoSefaz(e);
        }

        private void Integrator_ImprimirDanfeNFeInit(ImprimirDanfeNFeEventArgs e)
        {
			this.LogDebug("Reimprimindo DANFE da NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero + 
	 			" " + this.GetEmpresaInfo(e) + "...");
        }

        private void Integrator_ImprimirDanfeNFeError(ImprimirDanfeNFeEventArgs e)
        {
			this.LogError("Erro ao reimprimir DANFE da NF-e modelo " + e.Modelo + " série " + e.Serie + " número " 
				+ e.Numero + " " + this.GetEmpresaInfo(e) + ": " + e.xMotivo);
        }

        /// <summary>
        /// Success is logged through the same helper used for SEFAZ returns, so the line ends with
        /// e.xMotivo.
        /// </summary>
        private void Integrator_ImprimirDanfeNFeSucess(ImprimirDanfeNFeEventArgs e)
        {
			this.LogDebugRetornoSefaz(e);
        }

        /// <summary>
        /// Starting and Stopping get "..." appended to their Description() text, marking them as in
        /// progress; every other status is logged with its description unchanged, at info level.
        /// </summary>
        private void Integrator_ChangeStatus(Enums.IntegratorStatus status)
        {
            string message = null;

            switch (status)
            {
                case Enums.IntegratorStatus.Starting:
                case Enums.IntegratorStatus.Stopping:
                    message = status.Description() + "...";
                    break;
                default:
                    message = status.Description();
                    break;
            }

            this.LogInfo(message);
        }

        private ILog GetLogger()
        {
            // The first call creates the logger for Servico and stores it in _logger, and later
            // calls return the stored instance.
            return this._logger ?? (this._logger = this.GetLogger<Servico>());
        }

		/// <summary>
		/// acao is placed at the start of the line, as in "Cancelando NF-e modelo … na SEFAZ …...",
		/// so callers pass a present-participle verb.
		/// </summary>
		private void LogDebugServicoSefaz(string acao, GerarNFeEventArgs e)
		{
			this.LogDebug(acao + " NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero 
				+ " na SEFAZ " + this.GetEmpresaInfo(e) + "...");
		}

		private void LogDebugRetornoSefaz(GerarNFeEventArgs e)
		{
			this.LogDebug("NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero
				+ " " + this.GetEmpresaInfo(e) + ": " + e.xMotivo);
		}

		private void LogInfo(string message)
        {
			this.GetLogger().Info(message);
        }

        private void LogDebug(string message)
        {
			this.GetLogger().Debug(message);
        }

		/// <summary>
		/// acao goes after "Erro ao", so callers pass an infinitive such as "autorizar", and the
		/// SEFAZ reason e.xMotivo ends the message.
		/// </summary>
		private void LogErrorRetornoSefaz(string acao, GerarNFeEventArgs e)
		{
			this.LogError("Erro ao " + acao + " NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero
				+ " na SEFAZ " + this.GetEmpresaInfo(e) + ": " + e.xMotivo);
		}

		private void LogError(string message)
        {
			this.GetLogger().Error(message);
        }

		/// <summary>
		/// Casts the interface to the concrete Integrator, going through object first. If the
		/// factory returns any other IIntegrator implementation, this throws InvalidCastException,
		/// and so does every log call that includes company info.
		/// </summary>
		private string GetEmpresaInfo(GerarNFeEventArgs e)
		{
			return ((Integrator)(object)this.integrator).GetEmpresaInfo(e.Database, e.EmpresaId);
		}
    }
}
