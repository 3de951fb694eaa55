using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO E990 : Encerramento do Bloco E.
    /// </summary>
    [Registro("ENCERRAMENTO DO BLOCO E")]
    public class RegistroE990 : BlockTotalRecord
    {
        /// <summary>
        /// The constructor is internal, so only this assembly creates the Block E closing record.
        /// Its count fields come from BlockTotalRecord.
        /// </summary>
        internal RegistroE990()
        {
            REG = "E990";
        }
    }
}
