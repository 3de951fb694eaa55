/*
 * Holds two block 1 records. The constructor creates both, so neither starts null, and callers can
 * replace either through its public setter.
 */
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class Bloco1 : Bloco
    {
        public Bloco1()
        {
            Registro1001 = new Registro1001();
            Registro1990 = new Registro1990();
        }

        public Registro1001 Registro1001 { get; set; }
        public Registro1990 Registro1990 { get; set; }
    }
}
