/*
 * Collection-document kind: EstadualArrecadacao 0 or GNRE 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum DoctoArrecada {
        EstadualArrecadacao = 0,
        GNRE = 1,
    }
}
