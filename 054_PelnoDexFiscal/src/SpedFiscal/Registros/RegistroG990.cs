using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO G990 : Encerramento do Bloco G.
    /// </summary>
    [Registro("ENCERRAMENTO DO BLOCO G")]
    public class RegistroG990 : BlockTotalRecord
    {
        /// <summary>
        /// The constructor is internal, so only this assembly builds the Block G closing record.
        /// </summary>
        internal RegistroG990()
        {
            REG = "G990";
        }
    }
}
