/*
 * Groups block M's records M001 and M990, both created by the internal constructor and fixed by
 * private setters.
 */
using Veltatec;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;

namespace PelnoDex.Fiscal.SpedContribuicoes
{
    public class BlocoM : Bloco
    {
        internal BlocoM()
        {
            RegistroM001 = new RegistroM001();
            RegistroM990 = new RegistroM990();
        }

        public RegistroM001 RegistroM001 { get; private set; }
        public RegistroM990 RegistroM990 { get; private set; }
    }
}
