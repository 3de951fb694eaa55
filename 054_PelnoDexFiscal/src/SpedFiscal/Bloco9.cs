/*
 * Holds three block 9 records that outside code can read but never replace, because every setter
 * is private.
 */
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class Bloco9 : Bloco
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the block.
        /// </summary>
        internal Bloco9()
        {
            Registro9001 = new Registro9001();
            Registro9990 = new Registro9990();
            Registro9999 = new Registro9999();
        }

        public Registro9001 Registro9001 { get; private set; }
        public Registro9990 Registro9990 { get; private set; }
        public Registro9999 Registro9999 { get; private set; }
    }
}
