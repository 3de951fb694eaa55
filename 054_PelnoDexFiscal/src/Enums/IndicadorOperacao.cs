/*
 * Operation direction: entry 0, exit 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorOperacao {
        Entrada = 0,
        Saida = 1,
    }
}
