/*
 * Redispatch freight payer with values 0 to 3, and Nenhum at 4.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoFreteRedespacho {
        SemRedespacho = 0,
        PorContaEmitente = 1,
        PorContaDestinatario = 2,
        Outros = 3,
        Nenhum = 4
    }
}
