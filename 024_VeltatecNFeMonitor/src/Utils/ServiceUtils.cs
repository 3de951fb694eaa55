/*
 * Hosts the monitor as a Windows service through Topshelf. HostFactory.Run creates a Servico and
 * forwards start and stop to it, runs it under LocalSystem, and logs through log4net. The service
 * is registered under the fixed name, display name and description given below.
 */
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Integrator;
using Topshelf;
using Topshelf.ServiceConfigurators;

namespace Veltatec.NFe.Monitor.Utils
{
    internal static class ServiceUtils
    {
        public static void ConfigureService()
        {
            HostFactory.Run(configure =>
            {
                configure.Service<Servico>(s =>
                {
                    s.ConstructUsing(() => new Servico());
                    s.WhenStarted((service, control) => service.Start(control));
                    s.WhenStopped((service, control) => service.Stop(control));
                });
                configure.RunAsLocalSystem();
                configure.UseLog4Net();
                configure.SetServiceName("Veltatec.NFe.Monitor");
                configure.SetDisplayName("Veltatec NF-e Monitor");
                configure.SetDescription("Serviço de NF-e - SEFAZ.");
            });
        }
    }
}
