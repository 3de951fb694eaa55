using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// Registro A990 – ENCERRAMENTO DO BLOCO A 
    /// 
    /// Este registro tem por objetivo encerrar o bloco A
    /// </summary>
    [Registro("ENCERRAMENTO DO BLOCO A")]
    public class RegistroA990 : ClosingRecordBase
    {
        /// <summary>
        /// The internal constructor means only code in this assembly can build the closing record,
        /// so callers outside it cannot add a second A990 of their own to the block.
        /// </summary>
        internal RegistroA990()
        {
            // ClosingRecordBase holds the closing fields; this constructor only sets which block
            // the record closes.
            this.REG = "A990";
        }
    }
}
