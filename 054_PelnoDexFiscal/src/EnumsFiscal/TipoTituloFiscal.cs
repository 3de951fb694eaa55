/*
 * Credit instrument kinds 0 to 3, with Outros at 99.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum TipoTituloFiscal {
        Duplicata = 0,
        Cheque = 1,
        Promissoria = 2,
        Recibo = 3,
        Outros = 99
    }
}
