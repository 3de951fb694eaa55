/*
 * Meter kind in EnumsFiscal: analog 0 or digital 1.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum MedicaoFiscal {
        Analogico = 0,
        Digital = 1,
    }
}
