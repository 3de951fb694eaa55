/*
 * Carries an IIntegrator instance to start-up handlers; the parameterless constructor leaves
 * Integrator null until it is set.
 */
using Veltatec.NFe.Monitor.Integrator;
using PelnoDex.Domain;

namespace Veltatec.NFe.Monitor.Args
{
    public class ServicoStartEventArgs
    {
        public IIntegrator Integrator { get; set; }
               
        public ServicoStartEventArgs() { }

        public ServicoStartEventArgs(IIntegrator integrator)
        {
            this.Integrator = integrator;
        }
    }
}
