/*
 * Voltage groups with implicit values in declaration order, starting from Nenhum = 0.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum GrupoTensao {
        Nenhum,
        A1,
        A2,
        A3,
        A3a,
        A4,
        AS,
        B107,
        B108,
        B209,
        B2Rural,
        B2Irrigacao,
        B3,
        B4a,
        B4b
    }
}
