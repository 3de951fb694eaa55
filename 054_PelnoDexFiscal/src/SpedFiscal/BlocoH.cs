/*
 * Holds two block H records. The constructor creates both, so neither property starts null, and
 * callers can replace either.
 */
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class BlocoH : Bloco
    {
        public BlocoH()
        {
            RegistroH001 = new RegistroH001();
            RegistroH990 = new RegistroH990();
        }

        public RegistroH001 RegistroH001 { get; set; }
        public RegistroH990 RegistroH990 { get; set; }
    }
}
