// Stand-in for Topshelf's ServiceConfigurator<T>: how the console host builds, starts and stops
// the service class.
using System;

namespace Topshelf.ServiceConfigurators
{
    public class ServiceConfigurator<T> where T : class
    {
        internal Func<T> Construir { get; private set; }
        internal Func<T, HostControl, bool> Iniciar { get; private set; }
        internal Func<T, HostControl, bool> Parar { get; private set; }

        public void ConstructUsing(Func<T> factory) => Construir = factory;

        public void WhenStarted(Func<T, HostControl, bool> start) => Iniciar = start;

        public void WhenStopped(Func<T, HostControl, bool> stop) => Parar = stop;
    }
}
