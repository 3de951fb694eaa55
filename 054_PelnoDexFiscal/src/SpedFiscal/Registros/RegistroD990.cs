using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO D990 : Encerramento do Bloco D
    /// </summary>
    [Registro("ENCERRAMENTO DO BLOCO D")]
    public class RegistroD990 : BlockTotalRecord
    {
        /// <summary>
        /// The constructor is internal, so only this assembly creates the closing record, and
        /// callers cannot add a second D990 on their own.
        /// </summary>
        internal RegistroD990()
        {
            // The block total comes from BlockTotalRecord and is not set here.
            REG = "D990";
        }
    }
}
