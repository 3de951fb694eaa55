/*
 * Contract for a worker started by RunWorker and cancelled through Cancelar.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Monitor.Args;

namespace Veltatec.NFe.Monitor.Contracts
{
    public interface ITask
    {
        bool IsWorking { get; }

        bool CancellationPending { get; }

        void RunWorker();

        void Cancelar();
    }
}
