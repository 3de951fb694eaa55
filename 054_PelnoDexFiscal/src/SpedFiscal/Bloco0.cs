/*
 * Holds the three block 0 records, each exposed through a property with a public setter.
 */
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class Bloco0 : Bloco
    {
        /// <summary>
        /// Creates all three records eagerly, so no property starts out null.
        /// </summary>
        public Bloco0()
        {
            Registro0000 = new Registro0000();
            Registro0001 = new Registro0001();
            Registro0990 = new Registro0990();
        }

        public Registro0000 Registro0000 { get; set; }
        public Registro0001 Registro0001 { get; set; }
        public Registro0990 Registro0990 { get; set; }
    }
}
