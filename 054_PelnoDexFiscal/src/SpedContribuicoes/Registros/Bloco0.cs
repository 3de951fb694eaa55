/*
 * Holds three records created in the constructor and forwards the period dates to Registro0000, so
 * replacing that record also changes what DT_INI and DT_FIN read and write.
 */
using System;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    public class Bloco0
    {
        internal Bloco0()
        {
            Registro0000 = new Registro0000();
            Registro0001 = new Registro0001();
            Registro0990 = new Registro0990();
        }

        public DateTime DT_INI { get { return Registro0000.DT_INI; } set { Registro0000.DT_INI = value; } }

        public DateTime DT_FIN { get { return Registro0000.DT_FIN; } set { Registro0000.DT_FIN = value; } }

        /// <summary>
        /// Constant: always true, whatever the records hold.
        /// </summary>
        public bool Gravado { get { return true; } }

        public Registro0000 Registro0000 { get; set; }

        public Registro0001 Registro0001 { get; set; }

        public Registro0990 Registro0990 { get; private set; }
    }
}
