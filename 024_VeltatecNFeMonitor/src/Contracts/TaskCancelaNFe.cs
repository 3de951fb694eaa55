/*
 * Cancellation job for one company, using the shared pass logic with a 3-second pause after each
 * successful pass.
 */
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Integrator;

namespace Veltatec.NFe.Monitor.Contracts
{
    public class TaskCancelaNFe : TaskPadraoImpl
    {
        public TaskCancelaNFe(Integrator.Integrator integrator, Empresa empresa) : base(integrator, empresa, Tarefa.CancelamentoNFe, 3)
        {
        }
    }
}
