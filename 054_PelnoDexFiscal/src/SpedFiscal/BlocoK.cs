/*
 * Holds two block K records that the internal constructor assigns once; the get-only properties
 * cannot be reassigned afterwards.
 */
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class BlocoK : Bloco
    {
        internal BlocoK()
        {
            RegistroK001 = new RegistroK001();
            RegistroK990 = new RegistroK990();
        }

        public RegistroK001 RegistroK001 { get; }
        public RegistroK990 RegistroK990 { get; }
    }
}
