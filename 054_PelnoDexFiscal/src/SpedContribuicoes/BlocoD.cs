/*
 * Groups block D's records D001 and D990, both created by the internal constructor and fixed by
 * private setters.
 */
using Veltatec;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;

namespace PelnoDex.Fiscal.SpedContribuicoes
{
    public class BlocoD : Bloco
    {
        internal BlocoD()
        {
            RegistroD001 = new RegistroD001();
            RegistroD990 = new RegistroD990();
        }

        public RegistroD001 RegistroD001 { get; private set; }
        public RegistroD990 RegistroD990 { get; private set; }
    }
}
