/*
 * Operation kind: fuels and lubricants 0, vehicle leasing 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoOperacaoST {
        CombustiveisLubrificantes = 0,
        LeasingVeiculos = 1,
    }
}
