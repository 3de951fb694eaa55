/*
 * Credit origin market: domestic 0, import 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorOrigemCredito : int {
        MercadoInterno = 0,
        Importacao = 1,
    }
}
