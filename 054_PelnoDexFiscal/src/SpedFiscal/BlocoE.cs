/*
 * Holds two block E records. The constructor creates both, so neither property starts null, and
 * callers can replace either.
 */
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class BlocoE : Bloco
    {
        public BlocoE()
        {
            RegistroE001 = new RegistroE001();
            RegistroE990 = new RegistroE990();
        }

        public RegistroE001 RegistroE001 { get; set; }
        public RegistroE990 RegistroE990 { get; set; }
    }
}
