/*
 * Credit instrument kinds 0 to 4, whereas TipoTituloFiscal places Outros at 99.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoTitulo {
        Duplicata = 0,
        Cheque = 1,
        Promissoria = 2,
        Recibo = 3,
        Outros = 4,
    }
}
