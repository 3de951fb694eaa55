/*
 * Same name and values as Enums.AtividadeFiscal; the namespace decides which one is used.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum AtividadeFiscal {
        Industrial = 0,
        Outros = 1,
    }
}
