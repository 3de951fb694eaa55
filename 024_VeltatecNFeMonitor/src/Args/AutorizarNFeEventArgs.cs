/*
 * Event data for an NFe authorization, identified by model, series, number, database and company
 * id, optionally with a cStat code and xMotivo text.
 */
namespace Veltatec.NFe.Monitor.Args
{
    public class AutorizarNFeEventArgs : GerarNFeEventArgs
    {
        public AutorizarNFeEventArgs(string modelo, string serie, string numero, string database, int empresaId) 
            : base(modelo, serie, numero, database, empresaId) { }

        public AutorizarNFeEventArgs(string modelo, string serie, string numero, string database, int empresaId, int cStat, string xMotivo)
            : base(modelo, serie, numero, database, empresaId, cStat, xMotivo) { }
    }
}
