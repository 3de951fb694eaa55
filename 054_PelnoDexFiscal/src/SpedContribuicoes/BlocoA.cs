/*
 * Groups block A's records A001 and A990, both created by the internal constructor; only A001 can
 * be replaced by callers.
 */
using Veltatec;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;

namespace PelnoDex.Fiscal.SpedContribuicoes
{
    public class BlocoA : Bloco
    {

        internal BlocoA()
        {
            RegistroA001 = new RegistroA001();
            RegistroA990 = new RegistroA990();
        }
        public RegistroA001 RegistroA001 { get; set; }
        public RegistroA990 RegistroA990 { get; private set; }
    }
}
