// Stand-in for Topshelf's HostFactory, HostConfigurator, ServiceControl and HostControl: the
// configured service is built, started in the console, and stopped on Ctrl+C (SIGINT) or SIGTERM.
using System;
using Mono.Unix;
using Mono.Unix.Native;
using Topshelf.ServiceConfigurators;

namespace Topshelf
{
    public interface HostControl
    {
    }

    public interface ServiceControl
    {
        bool Start(HostControl hostControl);

        bool Stop(HostControl hostControl);
    }

    public enum TopshelfExitCode
    {
        Ok = 0,
        ServiceControlRequestFailed = 1067
    }

    public class HostConfigurator
    {
        internal Func<HostControl, bool> Iniciar { get; private set; }
        internal Func<HostControl, bool> Parar { get; private set; }
        internal string ServiceName { get; private set; }
        internal string DisplayName { get; private set; }

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var configurator = new ServiceConfigurator<T>();
            configure(configurator);
            T service = null;
            Iniciar = host => configurator.Iniciar(service = configurator.Construir(), host);
            Parar = host => service == null || configurator.Parar(service, host);
        }

        public void SetServiceName(string name) => ServiceName = name;

        public void SetDisplayName(string name) => DisplayName = name;

        public void SetDescription(string description)
        {
        }

        /// <summary>
        /// The console host runs as the user that started it.
        /// </summary>
        public void RunAsLocalSystem()
        {
        }
    }

    public static class HostFactory
    {
        /// <summary>
        /// Starts the service, waits for Ctrl+C (or SIGTERM) and stops it.
        /// </summary>
        public static TopshelfExitCode Run(Action<HostConfigurator> configure)
        {
            var configurator = new HostConfigurator();
            configure(configurator);
            var host = new ConsoleHost();

            Console.WriteLine($"{configurator.DisplayName ?? configurator.ServiceName}: iniciando (Ctrl+C para parar).");
            if (!configurator.Iniciar(host))
                return TopshelfExitCode.ServiceControlRequestFailed;

            // Mono raises Console.CancelKeyPress only on a terminal: the signals are waited for
            // directly.
            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });

            Console.WriteLine($"{configurator.DisplayName ?? configurator.ServiceName}: parando.");
            configurator.Parar(host);
            return TopshelfExitCode.Ok;
        }

        private sealed class ConsoleHost : HostControl
        {
        }
    }

    public static class Log4NetConfigurationExtensions
    {
        /// <summary>
        /// The host writes to the console; the service's own log4net setup is left as it is.
        /// </summary>
        public static void UseLog4Net(this HostConfigurator configurator)
        {
        }
    }
}
