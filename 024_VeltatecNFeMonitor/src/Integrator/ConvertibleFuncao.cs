namespace Veltatec.NFe.Monitor.Integrator
{
    /// <summary>
    /// Function (menu) recorded with the e-mails the monitor schedules: none, as they come from no
    /// screen of the ERP.
    /// </summary>
    internal static class ConvertibleFuncao
    {
        public const int Padrao = 0;
    }
}
