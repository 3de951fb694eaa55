/*
 * Available-credit use: full value 0 or partial value 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorUtilizacaoCreditoDisponivel : int {
        ValorTotal = 0,
        ValorParcial = 1,
    }
}
