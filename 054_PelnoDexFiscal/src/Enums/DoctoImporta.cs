/*
 * Import-document kind with two members, values 0 and 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum DoctoImporta {
        Importacao = 0,
        SimplificadaImport = 1,
    }
}
