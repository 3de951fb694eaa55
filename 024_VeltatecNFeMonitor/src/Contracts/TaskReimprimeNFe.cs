using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Integrator;

namespace Veltatec.NFe.Monitor.Contracts
{
    /// <summary>
    /// DANFE reprint job; after a successful pass it waits 5 seconds before the next check.
    /// </summary>
    public class TaskReimprimeNFe : TaskPadraoImpl
    {
        public TaskReimprimeNFe(Integrator.Integrator integrator, Empresa empresa) : base(integrator, empresa, Tarefa.ReimpressaoDanfeNFe, 5)
        {
        }
    }
}
