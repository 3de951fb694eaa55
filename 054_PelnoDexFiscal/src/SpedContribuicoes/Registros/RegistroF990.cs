/*
 * Marks the end of block F. The internal constructor keeps creation inside this assembly.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("ENCERRAMENTO DO BLOCO F")]
    public class RegistroF990 : ClosingRecordBase
    {
        internal RegistroF990() : base() => REG = "F990";
    }
}
