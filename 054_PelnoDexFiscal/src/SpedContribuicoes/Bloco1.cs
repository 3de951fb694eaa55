/*
 * Groups block 1's records 1001 and 1990, both created by the internal constructor; only 1001 can
 * be replaced by callers.
 */
using Veltatec;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;

namespace PelnoDex.Fiscal.SpedContribuicoes
{
    public class Bloco1 : Bloco
    {
        internal Bloco1()
        {
            Registro1001 = new Registro1001();
            Registro1990 = new Registro1990();
        }

        public Registro1001 Registro1001 { get; set; }
        public Registro1990 Registro1990 { get; private set; }
    }
}
