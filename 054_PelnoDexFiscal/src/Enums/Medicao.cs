/*
 * Meter kind: analog 0 or digital 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum Medicao {
        Analogico = 0,
        Digital = 1,
    }
}
