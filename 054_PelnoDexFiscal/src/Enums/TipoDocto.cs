/*
 * Export declaration kind: normal 0 or simplified 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoDocto {
        DeclaracaoExportacao = 0,
        DeclaracaoSimplesExportacao = 1,
    }
}
