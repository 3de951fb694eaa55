using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    /// <summary>
    /// Bloco B: Escrituração e Apuração do ISS
    /// </summary>
    public class BlocoB : Bloco
    {
        /// <summary>
        /// Internal constructor: only this assembly can create a Bloco B.
        /// </summary>
        internal BlocoB()
        {
            RegistroB001 = new RegistroB001();
            RegistroB990 = new RegistroB990();
        }

        public RegistroB001 RegistroB001 { get; set; }
        /// <summary>
        /// The closing record is read-only outside the class, though its opening record can still
        /// be replaced.
        /// </summary>
        public RegistroB990 RegistroB990 { get; private set; }
    }
}
