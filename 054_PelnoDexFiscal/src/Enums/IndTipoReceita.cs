/*
 * Revenue-type indicator with seven contiguous values, 0 to 6, and no descriptions.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndTipoReceita {
        ServicoPrestado = 0,
        CobrancaDebitos = 1,
        VendaMerc = 2,
        ServicoPrePago = 3,
        OutrasProprias = 4,
        TerceiroCoFaturamento = 5,
        TerceiroOutras = 6,
    }
}
