/*
 * Groups block 9's records 9001, 9990 and 9999, one of each created by the internal constructor.
 */
using Veltatec;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;

namespace PelnoDex.Fiscal.SpedContribuicoes
{
    public class Bloco9 : Bloco
    {
        internal Bloco9()
        {
            Registro9001 = new Registro9001();
            Registro9990 = new Registro9990();
            Registro9999 = new Registro9999();
        }

        /// <summary>
        /// All setters are private, so the instances can't be swapped.
        /// </summary>
        public Registro9001 Registro9001 { get; private set; }
        public Registro9990 Registro9990 { get; private set; }
        public Registro9999 Registro9999 { get; private set; }
    }
}
