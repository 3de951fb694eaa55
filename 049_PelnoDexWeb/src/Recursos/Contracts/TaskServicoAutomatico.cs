/*
 * Wraps a Task with status flags for one automatic service run; Wait records whether the task
 * overran its time limit, while the other flags are set by callers.
 */
using System.Threading.Tasks;

namespace PelnoDex.Web.Recursos.Contracts
{
    public class TaskServicoAutomatico
    {
        public Task Task { get; set; }
        public bool IsTimeout { get; set; }
        /// <summary>
        /// Indica que a thread completou todo o processo
        /// </summary>
        public bool IsCompleted { get; set; }
        /// <summary>
        /// Indica que a thread completou todo o processo e ela foi um success
        /// </summary>
        public bool IsSuccess { get; set; }
        public bool IsTimeoutTreated { get; set; }
        /// <summary>
        /// Utilizado para esperar a thread do servico rodar de fato. Se der timeout retorna TRUE, se a thread terminar a tempo retorna FALSE
        /// </summary>
        public bool Wait(int timeoutMilliseconds)
        {
            // Task.Wait(ms) returns false when the time runs out, so IsTimeout becomes true on an
            // overrun; -1 waits without a limit, and a faulted task makes Wait throw instead.
            IsTimeout = !Task.Wait(timeoutMilliseconds);
            return IsTimeout;
        }
    }
}
