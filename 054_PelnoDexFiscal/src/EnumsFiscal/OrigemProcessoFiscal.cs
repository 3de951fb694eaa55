/*
 * Process origin with values 0 to 2, and Outros at 9.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum OrigemProcessoFiscal {
        Sefaz = 0,
        JusticaFederal = 1,
        JusticaEstadual = 2,
        Outros = 9,
    }
}
