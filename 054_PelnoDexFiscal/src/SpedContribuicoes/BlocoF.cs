/*
 * Groups block F's records F001 and F990, both created by the internal constructor; only F001 can
 * be replaced by callers.
 */
using Veltatec;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;

namespace PelnoDex.Fiscal.SpedContribuicoes
{
    public class BlocoF : Bloco
    {
        internal BlocoF()
        {
            RegistroF001 = new RegistroF001();
            RegistroF990 = new RegistroF990();


        }

        public RegistroF001 RegistroF001 { get; set; }
        public RegistroF990 RegistroF990 { get; private set; }


    }
}
