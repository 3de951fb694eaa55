/*
 * Freight payer with values 0 to 3, and Nenhum at 4.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoFrete {
        PorContaTerceiros = 0,
        PorContaEmitente = 1,
        PorContaDestinatario = 2,
        SemCobrancaFrete = 3,
        Nenhum = 4
    }
}
