/*
 * Event data for DANFE printing events, adding nothing to GerarNFeEventArgs; it only forwards the
 * base constructors and, unlike the base, has no parameterless one.
 */
using System;

namespace Veltatec.NFe.Monitor.Args
{
    public class ImprimirDanfeNFeEventArgs : GerarNFeEventArgs
    {
        public ImprimirDanfeNFeEventArgs(String modelo, String serie, String numero, String database, Int32 empresaId) : base(modelo, serie, numero, database, empresaId) { }

        public ImprimirDanfeNFeEventArgs(String modelo, String serie, String numero, String database, Int32 empresaId, Int32 cStat, String xMotivo) : base(modelo, serie, numero, database, empresaId, cStat, xMotivo) { }
    }
}
