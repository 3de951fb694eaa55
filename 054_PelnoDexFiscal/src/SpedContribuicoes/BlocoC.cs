/*
 * Groups block C's records C001 and C990, both set once by the internal constructor; neither
 * setter is public.
 */
using Veltatec;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;

namespace PelnoDex.Fiscal.SpedContribuicoes
{
    public class BlocoC : Bloco
    {
        internal BlocoC()
        {
            RegistroC001 = new RegistroC001();
            RegistroC990 = new BlockCClosingRecord();
        }

        public RegistroC001 RegistroC001 { get; private set; }
        public BlockCClosingRecord RegistroC990 { get; private set; }
    }
}
