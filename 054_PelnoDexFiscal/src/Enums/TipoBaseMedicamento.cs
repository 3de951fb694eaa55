/*
 * Medicine calculation-base kinds with five values, 0 to 4.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoBaseMedicamento {
        CalcTabeladoSugerido = 0,
        CalMargemAgregado = 1,
        CalListNegativa = 2,
        CalListaPositiva = 3,
        CalListNeutra = 4
    }
}
