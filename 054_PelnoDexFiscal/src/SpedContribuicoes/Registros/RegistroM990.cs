/*
 * Block M closing record with REG "M990", built on ClosingRecordBase; its constructor is internal.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros {
    /// <summary>
    /// ENCERRAMENTO DO BLOCO M
    /// </summary>
    [Registro("ENCERRAMENTO DO BLOCO M")]
    public class RegistroM990 : ClosingRecordBase {
        internal RegistroM990() {
            this.REG = "M990";
        }
    }
}
