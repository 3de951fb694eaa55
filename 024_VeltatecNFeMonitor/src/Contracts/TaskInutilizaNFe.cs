using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Integrator;

namespace Veltatec.NFe.Monitor.Contracts
{
    /// <summary>
    /// Number voiding job; after a successful pass it waits 5 seconds before the next check.
    /// </summary>
    public class TaskInutilizaNFe : TaskPadraoImpl
    {
        public TaskInutilizaNFe(Integrator.Integrator integrator, Empresa empresa) : base(integrator, empresa, Tarefa.InutilizacaoNFe, 5)
        {
        }
    }
}
