/*
 * Holds the data passed with NF-e generation events: which document (model, series, number), in
 * which database and company, plus an optional cStat code and xMotivo text.
 */
using System;

namespace Veltatec.NFe.Monitor.Args
{
    public class GerarNFeEventArgs
    {
        public Int32 EmpresaId { get; set; }

        public String Database { get; set; }

        public String Modelo { get; set; }

        public String Serie { get; set; }

        public String Numero { get; set; }

        public Int32 cStat { get; set; }

        public String xMotivo { get; set; }

        public GerarNFeEventArgs() { }

        public GerarNFeEventArgs(String modelo, String serie, String numero, String database, Int32 empresaId)
        {
            this.Modelo = modelo;
            this.Serie = serie;
            this.Numero = numero;
            this.Database = database;
            this.EmpresaId = empresaId;
        }

        /// <summary>
        /// Chains to the five-argument constructor for the identity fields, then sets cStat and
        /// xMotivo; the other constructors leave them 0 and null.
        /// </summary>
        public GerarNFeEventArgs(String modelo, String serie, String numero, String database, Int32 empresaId, Int32 cStat, String xMotivo) : this(modelo, serie, numero, database, empresaId)
        {
            this.cStat = cStat;
            this.xMotivo = xMotivo;
        }
    }
}
