/*
 * Holds two block D records. The constructor creates both, so neither property starts null, and
 * both setters are public.
 */
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class BlocoD : Bloco
    {
        public BlocoD()
        {
            RegistroD001 = new RegistroD001();
            RegistroD990 = new RegistroD990();
        }

        public RegistroD001 RegistroD001 { get; set; }
        public RegistroD990 RegistroD990 { get; set; }
    }
}
