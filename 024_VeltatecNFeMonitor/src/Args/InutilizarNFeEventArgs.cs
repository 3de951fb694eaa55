/*
 * Event data for the InutilizarNFe events, shaped exactly like GerarNFeEventArgs; both
 * constructors pass every argument straight to the matching base constructor.
 */
using System;

namespace Veltatec.NFe.Monitor.Args
{
    public class InutilizarNFeEventArgs : GerarNFeEventArgs
    {
        public InutilizarNFeEventArgs(String modelo, String serie, String numero, String database, Int32 empresaId) : base(modelo, serie, numero, database, empresaId) { }

        public InutilizarNFeEventArgs(String modelo, String serie, String numero, String database, Int32 empresaId, Int32 cStat, String xMotivo) : base(modelo, serie, numero, database, empresaId, cStat, xMotivo) { }

    }
}
