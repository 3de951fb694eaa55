/*
 * Integrator lifecycle states with Portuguese Description labels; Starting is 0, so it is the
 * default value.
 */
namespace Veltatec.NFe.Monitor.Enums
{
    public enum IntegratorStatus
    {
        [System.ComponentModel.Description("Iniciando")]
        Starting,

        [System.ComponentModel.Description("Rodando")]
        Running,

        [System.ComponentModel.Description("Parando")]
        Stopping,

        [System.ComponentModel.Description("Parado")]
        Stopped
    }
}
