using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal
{
    public class Registro
    {
        /// <summary>
        /// The record code is padded or cut to exactly four characters.
        /// </summary>
        [CampoSped(Tamanho = 4, PreencherQuantidadeExata = true)]
        public string REG { get; protected set; }
    }

    /// <summary>
    /// Closing record of a block; LineCount holds how many lines the block has.
    /// </summary>
    public class BlockTotalRecord : Registro
    {
        [CampoSped(Tipo = TipoCampo.Numerico)]
        public int LineCount { get; set; }
    }

    /// <summary>
    /// Closing record of a block whose line count is also read and set as QTD_LIN; the count is
    /// written once, as LineCount.
    /// </summary>
    public class ClosingRecordBase : BlockTotalRecord
    {
        public int QTD_LIN
        {
            get { return LineCount; }
            set { LineCount = value; }
        }
    }
}
