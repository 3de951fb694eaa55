/*
 * Bookkeeping mode numbered 1 and 2: consolidated or individualized records.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorEscrituracao {
        RegistroConsolidadoC180C190C490 = 1,
        RegistroIndividualizadoC100C170C400 = 2,
    }
}
