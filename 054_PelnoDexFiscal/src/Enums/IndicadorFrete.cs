/*
 * Freight indicator with values 0 to 2, and SemFrete at 9.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorFrete {
        Emitente = 0,
        DestinatarioRemetente = 1,
        Terceiros = 2,
        SemFrete = 9,
    }
}
