/*
 * Marks the end of block D. Its constructor is internal, so only code inside this assembly can
 * create it.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("ENCERRAMENTO DO BLOCO D")]
    public class RegistroD990 : ClosingRecordBase
    {
        internal RegistroD990() : base() => REG = "D990";
    }
}
