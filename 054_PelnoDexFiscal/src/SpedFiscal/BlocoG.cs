/*
 * Holds two block G records. The constructor creates both, so neither property starts null, and
 * both setters are public.
 */
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class BlocoG : Bloco
    {
        public BlocoG()
        {
            RegistroG001 = new RegistroG001();
            RegistroG990 = new RegistroG990();
        }

        public RegistroG001 RegistroG001 { get; set; }
        public RegistroG990 RegistroG990 { get; set; }
    }
}
