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
}
