/*
 * Job that saves NFe XML to disk for one company, using the shared pass logic with a 5-second
 * pause after each successful pass.
 */
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Integrator;

namespace Veltatec.NFe.Monitor.Contracts
{
    public class TaskGravaXmlNFeDisco : TaskPadraoImpl
    {
        public TaskGravaXmlNFeDisco(Integrator.Integrator integrator, Empresa empresa) : base(integrator, empresa, Tarefa.GravacaoXmlNFe, 5)
        {
        }
    }
}
